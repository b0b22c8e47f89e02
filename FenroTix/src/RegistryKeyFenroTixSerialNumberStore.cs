using Microsoft.Win32;

namespace FenroTix
{
	/// <summary>
	/// FenroTixSerialNumberStore which saves the
	/// serial number to a registry key.
	/// </summary>
	public class RegistryKeyFenroTixSerialNumberStore : IFenroTixSerialNumberStore
	{
		private string softwareKey;

		/// <summary>
		/// Constructs a RegistryKeyFenroTixSerialNumberStore object.
		/// </summary>
		/// <param name="softwareKey">(App-unique) registry key name in which to store the serial number.</param>
		public RegistryKeyFenroTixSerialNumberStore(string softwareKey)
		{
			this.softwareKey = softwareKey;
		}

		/// <summary>
		/// Serial number ownership.
		/// </summary>
		public string SerialNumber
		{
			// HKCU is tried first, and HKLM only when HKCU holds no string value. A missing key
			// makes OpenSubKey return null; the resulting exception is swallowed and res stays
			// null.
			get
			{
				string res = null;
				
				try
				{
					using (RegistryKey key = Registry.CurrentUser.OpenSubKey(
						       @"Software\" + this.softwareKey))
					{
						// "as string" turns a value of any other registry type into null.
						res = key.GetValue("serial") as string;
						key.Close();
					}
				}
				catch
				{
				}

				if (res != null)
					return res;

				try
				{
					using (RegistryKey key = Registry.LocalMachine.OpenSubKey(
						       @"Software\" + this.softwareKey))
					{
						res = key.GetValue("serial") as string;
						key.Close();
					}
				}
				catch
				{
				}

				return res;
			}

			// Writes to both hives. A failure in one, such as lacking rights to HKLM, does not
			// stop the other and is never reported.
			set
			{
				try
				{
					using (RegistryKey key = Registry.CurrentUser.CreateSubKey(
						       @"Software\" + this.softwareKey))
					{
						// SetValue throws on null, which is caught, so assigning null leaves the
						// stored serial unchanged.
						key.SetValue("serial", value);
						key.Close();
					}
				}
				catch
				{
				}

				try
				{
					using (RegistryKey key = Registry.LocalMachine.CreateSubKey(
						       @"Software\" + this.softwareKey))
					{
						key.SetValue("serial", value);
						key.Close();
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Gets the preview certificate.
		/// </summary>
		public string PreviewCertificate
		{
			// Only HKCU is read, and nothing in this class writes previewCert.
			get
			{
				string res = null;

				try
				{
					using (RegistryKey key = Registry.CurrentUser.OpenSubKey(
						       @"Software\" + this.softwareKey))
					{
						res = key.GetValue("previewCert") as string;
						key.Close();
					}
				}
				catch
				{
				}

				return res;
			}
		}
	}
}
