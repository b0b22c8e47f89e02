using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace FenroTix
{
	/// <summary>
	/// Wraps the eLink.dll purchase and validation calls. Serial numbers with the "CSTK:" prefix
	/// are checked locally through CustomLicense instead.
	/// </summary>
	public class FenroTixManager
	{
		#region Imports
		[DllImport("eLink.dll")]
		static extern bool eSellerInstall();

		/// <summary>
		/// The serial number comes back as a BSTR, which the marshaler copies into a managed string
		/// and frees.
		/// </summary>
		[DllImport("eLink.dll")]
		static unsafe extern bool eSellerPurchase(
			[MarshalAs(UnmanagedType.LPStr)] string embeddedWebstoreRefNum,
			[MarshalAs(UnmanagedType.LPStr)] string skuID,
			[MarshalAs(UnmanagedType.LPStr)] string previewCertificate,
			[MarshalAs(UnmanagedType.BStr)] out string serialNumber);

		[DllImport("eLink.dll")]
		static extern bool eSellerValidate(
			[MarshalAs(UnmanagedType.LPStr)] string publisherID,
			[MarshalAs(UnmanagedType.LPStr)] string activationSetID,
			[MarshalAs(UnmanagedType.LPStr)] string serialNumber);

		[DllImport("eLink.dll")]
		static extern void eSellerCheckForUpdate(
			[MarshalAs(UnmanagedType.LPStr)] string embeddedWebstoreRefNum,
			[MarshalAs(UnmanagedType.LPStr)] string skuID,
			[MarshalAs(UnmanagedType.LPStr)] string previewCertificate);

		[DllImport("eLink.dll")]
		static extern bool eSellerManualActivate(
			[MarshalAs(UnmanagedType.LPStr)] string publisherID,
			[MarshalAs(UnmanagedType.LPStr)] string activationSetID,
			[MarshalAs(UnmanagedType.LPStr)] string serialNumber,
			[MarshalAs(UnmanagedType.LPStr)] string titlePreface);

		/// <summary>
		/// Called with a null buffer, this returns the size needed; GetBuyNowImage relies on that
		/// two-call pattern.
		/// </summary>
		[DllImport("eLink.dll")]
		static unsafe extern int LoadBuyNowImage(byte* buffer, int bufferLength);
		#endregion



		private IFenroTixSerialNumberStore serialNumberStore;
		private string publisherID;
		private string webstoreRefNum;
		private string skuID;
		private string previewCertificate;
		private string activationSetID;
		private string companyName;
		private string applicationUniqueID;

		/// <summary>
		/// Constructs an FenroTixManager object.
		/// </summary>
		/// <param name="serialNumberStore">IFenroTixSerialNumberStore that fenroTix will
		/// use for loading and saving the serial number.</param>
		public FenroTixManager(IFenroTixSerialNumberStore serialNumberStore)
		{
			this.serialNumberStore = serialNumberStore;
			// The preview certificate is read from the store only once, here. Later changes in the
			// store are not seen unless PreviewCertificate is set.
			this.previewCertificate = serialNumberStore.PreviewCertificate;
		}

		/// <summary>
		/// The loaded/saved serial number.
		/// </summary>
		public string SerialNumber
		{
			get
			{
				return serialNumberStore.SerialNumber;
			}
			set
			{
				serialNumberStore.SerialNumber = value;
			}
		}

		/// <summary>
		/// Publisher ID.
		/// </summary>
		public string PublisherID
		{
			get
			{
				return publisherID;
			}
			set
			{
				publisherID = value;
			}
		}

		/// <summary>
		/// The fenroTix Webstore Ref Number.
		/// </summary>
		public string WebstoreRefNum
		{
			get
			{
				return webstoreRefNum;
			}
			set
			{
				webstoreRefNum = value;
			}
		}

		/// <summary>
		/// The fenroTix SKU ID.
		/// </summary>
		public string SkuID
		{
			get
			{
				return skuID;
			}
			set
			{
				skuID = value;
			}
		}

		/// <summary>
		/// The fenroTix Preview Serial Number.
		/// </summary>
		public string PreviewCertificate
		{
			get
			{
				return previewCertificate;
			}
			set
			{
				previewCertificate = value;
			}
		}

		/// <summary>
		/// The Activation Set ID.
		/// </summary>
		public string ActivationSetID
		{
			get
			{
				return activationSetID;
			}
			set
			{
				activationSetID = value;
			}
		}

		/// <summary>
		/// The company name used for validation.
		/// </summary>
		public string CompanyName
		{
			get
			{
				return companyName;
			}
			set
			{
				companyName = value;
			}
		}

		/// <summary>
		/// Gets and sets the application-dependant, unique ID of the application.
		/// </summary>
		public string ApplicationUniqueID
		{
			get
			{
				return applicationUniqueID;
			}
			set
			{
				applicationUniqueID = value;
			}
		}

		/// <summary>
		/// Check whether the fenroTix subsystem is properly installed.
		/// </summary>
		/// <returns>The fenroTix subsystem is properly installed.</returns>
		public bool CheckInstall()
		{
			return eSellerInstall();
		}

		/// <summary>
		/// Invokes the fenroTix modal web browser to
		/// initiate online purchase for a user.
		/// </summary>
		/// <returns>The user has completed a purchase.</returns>
		public bool Purchase()
		{
			// The native call runs on a new STA thread while this thread blocks. A Result that was
			// never set to a bool is reported as false.
			FenroTixThreadWorker worker = new FenroTixThreadWorker(PurchaseCallback, null);
			worker.Start();
			worker.Wait();

			if (worker.Result is bool)
				return (bool)worker.Result;
			else
				return false;
		}

		private void PurchaseCallback(FenroTixThreadWorker worker)
		{
			string serialNumber;

			bool res = eSellerPurchase(this.WebstoreRefNum, this.SkuID,
				this.PreviewCertificate, out serialNumber);

			// The serial is stored only on success, so a cancelled purchase keeps any earlier
			// serial.
			if (res)
			{
				this.serialNumberStore.SerialNumber = serialNumber;
			}

			worker.Result = res;
		}

		/// <summary>
		/// Verify that the FenroTixManager.SerialNumber represents a purchased copy of the software.
		/// </summary>
		/// <returns>The serial number is valid.</returns>
		public bool Validate()
		{
			FenroTixThreadWorker worker = new FenroTixThreadWorker(ValidateCallback, null);
			worker.Start();
			worker.Wait();

			if (worker.Result is bool)
				return (bool)worker.Result;
			else
				return false;
		}

		private void ValidateCallback(FenroTixThreadWorker worker)
		{
			string serialNumber = this.SerialNumber;

			// Keys with the "CSTK:" prefix and something after it are validated against this
			// machine's fingerprint; all others go to eSellerValidate.
			if (!IsCustomKey(serialNumber))
			{
				worker.Result = eSellerValidate(this.PublisherID, this.ActivationSetID,
					serialNumber);
			}
			else
			{
				worker.Result = ValidateCustomKey(serialNumber);
			}
		}

		private bool IsCustomKey(string key)
		{
			string keyPreface = "CSTK:";
			// A null key, or the bare prefix with nothing after it, is not a custom key.
			if (key != null && key.StartsWith(keyPreface) && key.Length > keyPreface.Length)
				return true;
			else
				return false;
		}

		private bool ValidateCustomKey(string key)
		{
			string keyPreface = "CSTK:";
			// This would throw on a null key; both callers first pass the key through IsCustomKey.
			if (key.StartsWith(keyPreface) && key.Length > keyPreface.Length)
			{
				// Strips the 5-character prefix: "CSTK:ABC" yields "ABC".
				string actualKey = key.Substring(keyPreface.Length);
				return CustomLicense.ValidateCustomLicense(this.ApplicationUniqueID, actualKey);
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// <para>Launches a web browser to display the the newer version on the fenroTix web store.</para>
		/// <para>If the user's current version is up to date, a web page will be displayed indicating
		/// that this is the case.</para>
		/// </summary>
		public void CheckForUpdate()
		{
			FenroTixThreadWorker worker = new FenroTixThreadWorker(CheckForUpdateCallback, null);
			worker.Start();
			worker.Wait();
		}

		private void CheckForUpdateCallback(FenroTixThreadWorker worker)
		{
			eSellerCheckForUpdate(this.WebstoreRefNum, this.SkuID, this.previewCertificate);
		}

		/// <summary>
		/// Manually activate the registration(s) associated with a seria number.
		/// </summary>
		/// <returns>True if successful, false otherwise (for instance, if the operation was
		/// cancelled).</returns>
		public bool ManualActivate()
		{
			FenroTixThreadWorker worker = new FenroTixThreadWorker(ManualActivateCallback, null);
			worker.Start();
			worker.Wait();

			if (worker.Result is bool)
				return (bool)worker.Result;
			else
				return false;
		}

		private void ManualActivateCallback(FenroTixThreadWorker worker)
		{
			if (!IsCustomKey(this.SerialNumber))
			{
				worker.Result = eSellerManualActivate(this.PublisherID, this.ActivationSetID, this.SerialNumber, this.CompanyName);
			}
			else
			{
				// For custom keys, manual activation only repeats the local check; nothing is
				// passed to eLink.dll.
				worker.Result = ValidateCustomKey(this.SerialNumber);
			}
		}

		/// <summary>
		/// Loads a 'Buy Now' bitmap for purchasing from fenroTix.
		/// </summary>
		/// <returns>A 'Buy Now' bitmap for purchasing from fenroTix.</returns>
		public static Image GetBuyNowImage()
		{
			int count;
			byte[] data = null;

			unsafe
			{
				// The first call asks for the size. The second fills the pinned buffer and must
				// report the same count.
				count = LoadBuyNowImage(null, 0);
			}
			data = new byte[count];
			unsafe
			{
				fixed (byte *pData = data)
				{
					if (count != LoadBuyNowImage(pData, count))
					{
						throw new Exception("Unable to load 'Buy Now' image.");
					}
				}
			}

			// The stream is left open because Image.FromStream needs it for the image's whole
			// lifetime.
			MemoryStream ms = new MemoryStream(data);
			Image bitmap = Image.FromStream(ms);
			return bitmap;
		}
	}
}
