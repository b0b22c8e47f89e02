using System;
using System.Text;
using System.Security.Cryptography;

namespace FenroTix
{
	/// <summary>
	/// Custom keys are derived from the application ID and this machine's fingerprint, so a key
	/// issued for one machine does not validate on another.
	/// </summary>
	public class CustomLicense
	{
		/// <summary>Creates a computer fingerprint.</summary>
		/// <returns>A computer fingerprint. This fingerprint is guaranteed to change
		/// less than other fingerprinting methods. The format of this fingerprint's
		/// string representation is not guaranteed.</returns>
		public static string GetMachineFingerprint()
		{
			StringBuilder sb = new StringBuilder();

			// GetHardDriveID throws if the volume query fails, and that exception leaves this
			// method because it sits outside the try below.
			int driveID = HardDriveID.GetHardDriveID();
			sb.Append(driveID.ToString());

			// Registry failures are swallowed, so the fingerprint keeps whatever was appended
			// before the failure, at least the drive serial.
			try
			{
				using (Microsoft.Win32.RegistryKey processorKey =
					     Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
						     @"Hardware\Description\System\CentralProcessor\0"))
				{
					string cpuName = System.Convert.ToString(
						processorKey.GetValue("ProcessorNameString"));
					if (cpuName != null)
						cpuName = cpuName.Trim();
					// The labels keep each field apart, so values shifting between fields change
					// the hashed text.
					string cpuNameString = "CPU_NAME=" + cpuName;
					sb.Append(cpuNameString);

					string cpuID = System.Convert.ToString(
						processorKey.GetValue("Identifier"));
					string cpuIDString = "CPU_ID=" + cpuID;
					sb.Append(cpuIDString);

					string cpuVendor = System.Convert.ToString(
						processorKey.GetValue("VendorIdentifier"));
					string cpuVendorString = "CPU_VENDOR=" + cpuVendor;
					sb.Append(cpuVendorString);					
				}
			}
			catch {}

			string result = HashString(sb.ToString());
			return result;
		}


		/// <summary>Validates a license key.</summary>
		/// <param name="applicationID">A unique, application-specific identifier.</param>
		/// <param name="licenseKey">The license key to validate.</param>
		/// <returns>True if the license key is valid for this machine, false otherwise.</returns>
		public static bool ValidateCustomLicense(string applicationID, string licenseKey)
		{
			string machineFingerprint = GetMachineFingerprint();
			// Key = Hash(Hash(applicationID) + fingerprint), so the same machine gets a different
			// key for each application.
			string validationKeyBase = HashString(applicationID) + machineFingerprint;
			string validationKey = HashString(validationKeyBase);
			// Exact comparison: the key must be supplied in the uppercase form HashString
			// produces.
			if (validationKey == licenseKey)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>One-way hashes a string.</summary>
		/// <param name="str">String to hash.</param>
		/// <returns>The hash of the input string.</returns>
		private static string HashString(string str)
		{
			// hash it
			byte[] data = Encoding.UTF8.GetBytes(str);
			HashAlgorithm hashAlgorithm = new MD5CryptoServiceProvider();
			byte[] hash = hashAlgorithm.ComputeHash(data);

			// convert it to base 64 format
			string resultBase64 = Convert.ToBase64String(hash);
			// MD5 gives 16 bytes, which is 24 base64 characters ending in "=="; dropping two
			// leaves 22.
			resultBase64 = resultBase64.Substring(0, resultBase64.Length - 2);

			// only support alpha-numeric, all uppercase (keys are case-insensitive)
			StringBuilder converted = new StringBuilder(resultBase64.Length);
			foreach (char c in resultBase64)
			{
				// Base64 '+' and '/' become 'X' and letters are uppercased, so the result is 22
				// characters of A-Z and 0-9.
				if (Char.IsLetterOrDigit(c))
					converted.Append(Char.ToUpper(c));
				else
					converted.Append("X");
			}
			return converted.ToString();
		}
	}

	internal class HardDriveID
	{
		[System.Runtime.InteropServices.DllImport("kernel32.dll",
			CharSet = System.Runtime.InteropServices.CharSet.Auto,
			SetLastError = true)]
		private static extern bool GetVolumeInformation(
			[System.Runtime.InteropServices.In]
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)]
			string lpRootPathName, // root directory
			IntPtr lpVolumeNameBuffer, // pointer to volume name buffer
			UInt32 nVolumeNameSize, // length of volume name buffer
			out UInt32 lpVolumeSerialNumber, // pointer to volume serial number
			out UInt32 lpMaximumComponentLength, // pointer to maximum file name length
			out UInt32 lpFileSystemFlags, // pointer to file system flags
			IntPtr lpFileSystemNameBuffer, // pointer to file system name buffer
			UInt32 nFileSystemNameSize // length of file system name buffer
		);

		/// <summary>
		/// Serial number of the volume holding the system directory. The uint is cast to int, so
		/// 0xFFFFFFFF comes out as -1.
		/// </summary>
		internal static int GetHardDriveID()
		{
			String sDrive = Environment.SystemDirectory;
			// Mono names no system directory: there the system drive is the file system's root
			if (sDrive.Length == 0)
				sDrive = "/";
			String pathRoot = System.IO.Path.GetPathRoot(sDrive);

			uint serNumber, maxCompLen, volFlags;

			bool success = GetVolumeInformation(pathRoot, IntPtr.Zero, 0, out serNumber, out maxCompLen, out volFlags, IntPtr.Zero, 0);
			if (!success)
			{
				int errorCode = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
				throw new Exception("Unable to retrieve hard drive ID.");
			}

			return (int)serNumber;
		}
	}
}
