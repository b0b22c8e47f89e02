/*
 * Reads and writes per-user settings as named values under a Configuration subkey of the
 * current-user registry hive. The key path is built once from AppSettings in the static
 * constructor. Each getter overload opens the key read-only and overwrites the caller's default
 * only when the value exists and converts. Each setter creates the key if it is missing and writes
 * at once. The properties hit the registry on every access, and nothing is cached beyond the path.
 */
using System;
using Microsoft.Win32;

namespace SayTunes
{
    /// <summary>
    /// Load, save, and access all program configuration settings.
    /// </summary>
    internal class AppConfig
    {
        /// <summary>
        /// Assigned by the static constructor, so it is set before any getter or setter runs.
        /// </summary>
        private static string c_regPath;

        const string c_propShowMinimizeAlert = "showMinimizeAlert";
        const string c_propShowQuickHelp = "showQuickHelp";

        static AppConfig()
        {
            // The result is the AppSettings software root followed by a trailing Configuration
            // segment.
            c_regPath = AppSettings.RegKeySoftwareRootWithSoftwarePath + @"\Configuration";
        }

        /// <summary>
        /// Load all configuration properties.
        /// </summary>
        internal static void Load()
        {
            
        }

        /// <summary>
        /// The private constructor blocks instances, so all access goes through the static members.
        /// </summary>
        private AppConfig()
        {
        }

        // --- Value retrieval ---

        private static void GetProperty(RegistryKey key, string name, ref bool value)
        {
            // GetValue returns null for an absent name, which leaves the caller's default
            // untouched.
            object o = key.GetValue(name);
            if (o != null)
            {
                // Conversion errors, such as a non-numeric string, are swallowed, so the default
                // survives.
                try
                {
                    int val = Convert.ToInt32(o);
                    // Only the exact integer 1 maps to true; a stored 0, 2 or -1 all yield false.
                    value = (val == 1 ? true : false);
                }
                catch { }
            }
        }
        private static void GetProperty(string name, ref bool value)
        {
            // OpenSubKey returns null before anything has been saved, so reads return the caller's
            // default.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(c_regPath))
            {
                if (key != null)
                    GetProperty(key, name, ref value);
            }
        }

        private static void GetProperty(RegistryKey key, string name, ref string value)
        {
            object o = key.GetValue(name);
            if (o != null)
            {
                try
                {
                    string val = Convert.ToString(o);
                    value = val;
                }
                catch { }
            }
        }
        private static void GetProperty(string name, ref string value)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(c_regPath))
            {
                if (key != null)
                    GetProperty(key, name, ref value);
            }
        }

        private static void GetProperty(RegistryKey key, string name, ref string[] value)
        {
            object o = key.GetValue(name);
            if (o != null)
            {
                try
                {
                    value = o as string[];
                }
                catch { }
            }
        }
        private static void GetProperty(string name, ref string[] value)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(c_regPath))
            {
                if (key != null)
                    GetProperty(key, name, ref value);
            }
        }

        private static void GetProperty(RegistryKey key, string name, ref int value)
        {
            object o = key.GetValue(name);
            if (o != null)
            {
                try
                {
                    // A string value like "42" converts to 42, while "abc" throws and keeps the
                    // default.
                    int val = Convert.ToInt32(o);
                    value = val;
                }
                catch { }
            }
        }
        private static void GetProperty(string name, ref int value)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(c_regPath))
            {
                if (key != null)
                    GetProperty(key, name, ref value);
            }
        }

        // --- Value setting ---

        private static void SetProperty(string name, int value)
        {
            // CreateSubKey opens the key writable, creating the Configuration path first if
            // needed.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(c_regPath))
            {
                key.SetValue(name, value);
                key.Close();
            }
        }
        private static void SetProperty(string name, string value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(c_regPath))
            {
                key.SetValue(name, value);
                key.Close();
            }
        }
        private static void SetProperty(string name, string[] value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(c_regPath))
            {
                // The .NET registry API stores a string array as a multi-string value, which the
                // string-array getter reads back.
                key.SetValue(name, value);
                key.Close();
            }
        }
        private static void SetProperty(string name, bool value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(c_regPath))
            {
                // Booleans are stored as integer 1 or 0 to match the reader, which tests for
                // exactly 1.
                key.SetValue(name, value ? 1 : 0);
                key.Close();
            }
        }

        // --- Misc properties ---

        /// <summary>
        /// Set/retrieve configuration setting: whether or not to show minimize application alert.
        /// </summary>
        internal static bool ShowMinimizeAlert
        {
            get
            {
                // This defaults to true, so the alert shows until a false value has been saved.
                bool val = true;
                GetProperty(c_propShowMinimizeAlert, ref val);
                return val;
            }
            set
            {
                // The write goes straight to the registry; no separate save call is needed.
                SetProperty(c_propShowMinimizeAlert, value);
            }
        }

        /// <summary>
        /// Set/retrieve configuration setting: whether or not to show Main Window quick help when minimized.
        /// </summary>
        internal static bool ShowQuickHelp
        {
            get
            {
                // This likewise defaults to true when no value is stored or the stored value
                // cannot be converted.
                bool val = true;
                GetProperty(c_propShowQuickHelp, ref val);
                return val;
            }
            set
            {
                SetProperty(c_propShowQuickHelp, value);
            }
        }
       
    }
}
