/*
 * Reads the OS version string from the HKLM Platform key into OsVersion. The protected helpers
 * open that key and flush, then close it, for subclasses.
 */
namespace Velledex.Dragon.IO
{
    using Common.Interface;
    using Microsoft.Win32;
    using Interface;

    public class PlatformRegistry : IPlatformRegistry
    {
        protected const string KeyPath = "Platform";
        private const string OsVersionValue = "OsVersion";

        /// <summary>
        /// Fallback text stored in OsVersion when the key exists but lacks the value.
        /// </summary>
        private const string DefaultDimDisplayTimeout = "0.0.0000";

        public string OsVersion { get; private set; }

        #region Public Methods

        public void Load()
        {
            var key = OpenRegistryKey(false);

            if (key == null)
            {
                // A missing key leaves OsVersion unchanged, which is null on a new instance.
                return;
            }

            OsVersion = key.GetValue(OsVersionValue, DefaultDimDisplayTimeout).ToString();
        }

        #endregion

        #region Protected Methods

        protected RegistryKey OpenRegistryKey(bool writable)
        {
            return Registry.LocalMachine.OpenSubKey(KeyPath, writable);
        }

        protected void CloseRegistryKey(RegistryKey key)
        {
            key.Flush();
            key.Close();
        }

        #endregion
    }
}
