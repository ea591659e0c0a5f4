/*
 * Stores string settings in the registry, treating each subkey of one root key as a section and
 * each value in it as a setting key. The constructor opens the root key, creating it when absent,
 * and each later call opens a section subkey, uses it and closes it again. Writes create a missing
 * section before setting the value and then raise NotifySettingChanged, while reads and deletes
 * treat a missing section as empty. Dispose releases the root key, so it should follow all other
 * calls.
 */
using System;

namespace Velledex.Dragon.Utility.Settings
{
    public class RegistrySettings : BaseSettings, IDisposable
    {
        private readonly SecureRegistryKey _key;

        public static string RootPath
        {
            get
            {
                // WinCE devices use the key under Software; every other platform uses the path
                // below SOFTWARE\Classes\HCP.
                return Environment.OSVersion.Platform == PlatformID.WinCE ? @"HKEY_LOCAL_MACHINE\Software\Velledex_Process_Management\PlatformCommunications" : @"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\HCP\Velledex_Process_Management\PlatformCommunications";
            }
        }

        public RegistrySettings(string rootRegistryKey, bool writable = false)
        {
            if (string.IsNullOrEmpty(rootRegistryKey))
            {
                throw new ArgumentException(@"The rootRegistryKey name cannot be null", "rootRegistryKey");
            }

            // CreateKey is reached only when GetKey returns null, and it is called without the
            // writable flag.
            _key = SecureRegistryKey.GetKey(rootRegistryKey, writable) ?? SecureRegistryKey.CreateKey(rootRegistryKey);
        }

        #region Base Overrides

        public override string[] GetSections()
        {
            return _key.GetSubKeyNames();
        }

        public override string[] GetKeys(string sectionName)
        {
            return GetValueNames(sectionName);
        }

        #endregion

        public string[] GetValueNames(string sectionName)
        {
            if (sectionName == null)
            {
                throw new ArgumentNullException("sectionName");
            }

            // An absent section has no values; only WriteValue creates missing sections.
            using (var subKey = _key.OpenSubKey(sectionName, false))
            {
                return subKey != null ? subKey.GetValueNames() : new string[0];
            }
        }

        public void DeleteValue(string sectionName, string valueName)
        {
            if (sectionName == null)
            {
                throw new ArgumentNullException(@"sectionName");
            }

            if (valueName == null)
            {
                throw new ArgumentNullException(@"valueName");
            }

            // After the null check above, this only rejects an empty name.
            if (string.IsNullOrEmpty(valueName))
            {
                throw new ArgumentException(@"valueName");
            }

            using (var subKey = _key.OpenSubKey(sectionName, true))
            {
                if (subKey != null)
                {
                    // A missing section makes the delete a no-op rather than an error.
                    subKey.DeleteValue(valueName);
                }
            }
        }

        /// <summary>
        /// Calls the underlying SecureRegistryKey object's Dispose method to physically commit all changes
        /// and release the associated resources.
        /// </summary>
        public void Dispose()
        {
            _key.Dispose();
        }

        #region Private Functionality

        protected override string ReadValue(string sectionName, string key)
        {
            // The subkey is released in finally so a failing read still closes it; an absent
            // section or value yields null rather than an empty string.
            var subKey = _key.OpenSubKey(sectionName, false);
            if (subKey == null)
            {
                return null;
            }
            object value;
            try
            {
                value = subKey.GetValue(key);
            }
            finally
            {
                subKey.Close();
            }
            // Non-string registry values come back as text through ToString.
            return value != null ? value.ToString() : null;
        }

        protected override void WriteValue(string sectionName, string key, string stringValue)
        {
            // Opening for write first keeps an existing section; CreateSubKey runs only when it is
            // absent.
            var subKey = _key.OpenSubKey(sectionName, true) ?? _key.CreateSubKey(sectionName);

            subKey.SetValue(key, stringValue);
            subKey.Close();

            // Listeners are notified after the subkey has been closed.
            NotifySettingChanged(sectionName, key);
        }

        #endregion
    }
}
