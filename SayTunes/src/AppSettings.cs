/*
 * Holds the program's fixed identity values and lazily computed paths as static members of a class
 * that is never instantiated, and runs the license check. The static constructor builds the
 * purchase manager, backed by a serial-number store under the registry root, and the trial tracker
 * before any member is read. Path properties compute once and cache their result in static fields,
 * except ApplicationExePath, which is recomputed on each read. IsTrialVersion and IsTrialExpired
 * report their starting values (trial, not expired) until CheckTrialStatus sets them.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using FenroTix;
using System.IO;

namespace SayTunes
{
	public class AppSettings
	{
		/// <summary>
		/// Shared by the serial-number store, the trial tracker and
		/// RegKeySoftwareRootWithSoftwarePath, so changing it moves every registry value they read.
		/// </summary>
		private const string c_regKeySoftwareRoot = @"Welmetia\SayTunes";
		private const string c_applicationUniqueID = @"00000000-0000-0000-0000-000000000000";
		private const string c_productLabelID = @"SAYTUNES-1";
		private const string c_applicationName = "SayTunes";
		private const string c_version = "1.0.0";
        private const string c_copyrightYear = "2006";
		private const int c_revisionNumber = 1;
		/// <summary>
		/// Appended to the local application data folder by UserSpecificSettingsPath.
		/// </summary>
		private const string c_userSpecificRelativePath = @"Welmetia\SayTunes";
		private const int c_trialTimeInDays = -1;

		private static string s_companyUrl = @"http://welmetia.com";

		private static FenroTixManager s_fenrotixManager = null;
		private static TrialTracker s_trialTracker = null;
		/// <summary>
		/// Starts true, so the program counts as a trial until CheckTrialStatus validates a serial
		/// number.
		/// </summary>
		private static bool s_bIsTrialVersion = true;
		private static bool s_bIsTrialExpired = false;
		private static string s_applicationPath = null;
		private static string s_contentBaseDirectory = null;
		private static string s_userSpecificSettingsPath = null;

		/// <summary>
		/// Private so no instance is made; every member is static.
		/// </summary>
		private AppSettings()
		{
		}

		public static string ProductLabelID
		{
			get
			{
				return AppSettings.c_productLabelID;
			}
		}

		public static string CompanyUrl
		{
			get
			{
				return AppSettings.s_companyUrl;
			}
		}

		public static string ApplicationUniqueID
		{
			get
			{
				return AppSettings.c_applicationUniqueID;
			}
		}

		public static string ApplicationName
		{
			get
			{
				return AppSettings.c_applicationName;
			}
		}

		public static string Version
		{
			get
			{
				return AppSettings.c_version;
			}
		}

		public static string CopyrightYear
		{
			get
			{
				return AppSettings.c_copyrightYear;
			}
		}

		public static int RevisionNumber
		{
			get
			{
				return AppSettings.c_revisionNumber;
			}
		}

		/// <summary>
		/// Runs once before any static member is used. This guarantees the purchase manager and
		/// trial tracker exist before FenroTixManager or CheckTrialStatus are read. The serial
		/// number is stored under the software root registry key.
		/// </summary>
		static AppSettings()
		{
			RegistryKeyFenroTixSerialNumberStore serialNumberStore;

			serialNumberStore = new RegistryKeyFenroTixSerialNumberStore(c_regKeySoftwareRoot);

			s_fenrotixManager = new FenroTixManager(serialNumberStore);

			s_fenrotixManager.PublisherID     = "PUBLISHER_ID_PLACEHOLDER";
			s_fenrotixManager.ActivationSetID = "ACTIVATION_SET_ID_PLACEHOLDER";
			s_fenrotixManager.WebstoreRefNum  = "WEBSTORE_REF_NUM_PLACEHOLDER";
			s_fenrotixManager.SkuID           = "SKU_ID_PLACEHOLDER";
			s_fenrotixManager.CompanyName     = "Welmetia, L.L.C.";

			// The same value ApplicationUniqueID returns, so both report one ID.
			s_fenrotixManager.ApplicationUniqueID = AppSettings.c_applicationUniqueID;
			// Keyed by the same registry root as the serial-number store, plus the revision
			// number.
			s_trialTracker = new TrialTracker(c_regKeySoftwareRoot, c_revisionNumber);
		}

		public static string RegKeySoftwareRoot
		{
			get
			{
				return c_regKeySoftwareRoot;
			}
		}

		/// <summary>
		/// Path below a registry hive, for example "Software\Welmetia\SayTunes".
		/// </summary>
		public static string RegKeySoftwareRootWithSoftwarePath
		{
			get
			{
				return @"Software\" + c_regKeySoftwareRoot;
			}
		}

		public static FenroTix.FenroTixManager FenroTixManager
		{
			get
			{
				return s_fenrotixManager;
			}
		}
		
		public static string ApplicationExePath
		{
			get
			{
				// Not cached, and gives the executable's own full path rather than its directory.
				return Path.GetFullPath(Assembly.GetEntryAssembly().Location);
			}
		}

		public static string ApplicationPath
		{
			get
			{
				// Cached on first read, since the entry assembly's location doesn't change while
				// the process runs.
				if (s_applicationPath == null)
				{
					string qualifiedAppPath = Assembly.GetEntryAssembly().Location;
					s_applicationPath = Path.GetDirectoryName(qualifiedAppPath);
				}

				return s_applicationPath;
			}
		}

		public static string ContentBaseDirectory
		{
			get
			{
				if (s_contentBaseDirectory == null)
				{
					// Walks upward from the executable's directory and takes the first directory
					// that has a Help subfolder. Paths of 10 characters or fewer are never
					// checked, so a drive root is skipped: from C:\Program Files\SayTunes\bin the
					// loop checks bin, SayTunes and C:\Program Files (16 characters), then stops
					// at C:\ (3).
					string curCheckDir = AppSettings.ApplicationPath;

					while (curCheckDir != null && curCheckDir.Length > 10)
					{
						string curCheckSubDir = curCheckDir + @"\Help";

						if (Directory.Exists(curCheckSubDir))
						{
							s_contentBaseDirectory = curCheckDir;
							break;
						}

						curCheckDir = Path.GetDirectoryName(curCheckDir);
					}

					// A failed search isn't cached, so every later read walks the tree again and
					// throws again.
					if (s_contentBaseDirectory == null)
					{
						throw new Exception("Content base directory not found.");
					}
				}

				return AppSettings.s_contentBaseDirectory;
			}
		}

		public static string UserSpecificSettingsPath
		{
			get
			{
				// Computed once; the directory is only named here, not created.
				if (s_userSpecificSettingsPath == null)
				{
					string localSettingsPath = null;
					bool bUseSubOfEntryPath = true;

					// Try first for local user private data storage
					try
					{
						string localAppData = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
						// An exception or a missing folder leaves bUseSubOfEntryPath true, so the
						// path falls back to a LocalSettings folder beside the executable.
						if (localAppData != null && Directory.Exists(localAppData))
						{
							localSettingsPath = localAppData + @"\" + c_userSpecificRelativePath;
							bUseSubOfEntryPath = false;
						}
					}
					catch
					{
					}
					
					// If the above didn't work, use an alternate directory below the application path
					if (bUseSubOfEntryPath)
					{
						localSettingsPath = ApplicationPath + @"\LocalSettings";
					}

					s_userSpecificSettingsPath = localSettingsPath;
				}

				return s_userSpecificSettingsPath;
			}
		}

		private static bool CheckIsTrialExpired()
		{
			return false;
		}

		public static bool IsTrialExpired
		{
			get
			{
				// Reports expiry only while in trial mode, so a validated serial number hides the
				// expired flag.
				return s_bIsTrialExpired && s_bIsTrialVersion;
			}
		}

		public static int DaysRemainingInTrial
		{
			get
			{
				return c_trialTimeInDays;
			}
		}

		public static bool IsTrialVersion
		{
			get
			{
				return s_bIsTrialVersion;
			}
		}

		public static void CheckTrialStatus()
		{
			// Set before the purchase engine is checked, so the expiry flag is updated even when
			// CheckInstall fails below.
			s_bIsTrialExpired = CheckIsTrialExpired();

			if (!AppSettings.FenroTixManager.CheckInstall())
			{
				// On this path the trial flag keeps whatever value it already had.
				MessageBox.Show("Unable to load fenroTix purchase engine.", "Error");
				return;
			}

			string serialNumber = AppSettings.FenroTixManager.SerialNumber;
			// With no stored serial number the trial flag is left as it was, which is true on the
			// first call.
			if (serialNumber != null && serialNumber.Length > 0)
			{
				// A serial that fails validation puts the program back in trial mode, even if an
				// earlier call had cleared the flag.
				if (AppSettings.FenroTixManager.Validate())
				{
					s_bIsTrialVersion = false;
					return;
				}
				s_bIsTrialVersion = true;
				return;
			}
		}
	}
}
