/*
 * Holds heartbeat and tomestone timeouts for the inherited DragonRegistry key under HKLM. Unlike
 * the power-timeout class, the properties only change fields, and nothing reaches the registry
 * until Register writes both values. Load reads them back, using defaults for absent ones.
 * UnRegister removes the two values but leaves the key.
 */
namespace Velledex.Dragon.IO
{
    using System;
    using Microsoft.Win32;
    using Interface;

    public class RuntimeRegistry : DragonRegistry, IRuntimeRegistry
    {
        #region Private Constant Fields

        /// <summary>
        /// Only Load applies these defaults; the constructors do not, so new RuntimeRegistry()
        /// holds 0 and 0 until Load runs.
        /// </summary>
        private const uint DefaultHeartbeatTimeout = 60000;
        private const uint DefaultTomestoneTimeout = 600000;

        #endregion

        #region Protected Constant Fields

        protected const string HeartbeatTimeoutValue = "HeartbeatTimeout";
        protected const string TomestoneTimeoutValue = "TomestoneTimeout"; 

        #endregion

        #region Private Fields

        private uint _heartbeatTimeout;
        private uint _tomestoneTimeout; 

        #endregion

        #region Public Properties

        public uint HeartbeatTimeout
        {
            get { return _heartbeatTimeout; }
            set { _heartbeatTimeout = value; }
        }

        public uint TomestoneTimeout
        {
            get { return _tomestoneTimeout; }
            set { _tomestoneTimeout = value; }
        }

        #endregion

        #region Constructors

        public RuntimeRegistry()
        {
        }

        public RuntimeRegistry(uint heartbeatTimeout, uint tomestoneTimeout)
        {
            HeartbeatTimeout = heartbeatTimeout;
            TomestoneTimeout = tomestoneTimeout;
        }

        #endregion

        #region Public Static Methods
        
        public static bool IsRegistered(Guid guid)
        {
            var key = Registry.LocalMachine.OpenSubKey(KeyPath, false);

            return key != null;
        }

        #endregion

        #region Public Methods

        public void Load()
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(KeyPath, false);

            if (key == null)
            {
                return;
            }

            // Parsing the value's text accepts both the string form Register writes and a DWORD
            // set elsewhere.
            _heartbeatTimeout = uint.Parse(key.GetValue(HeartbeatTimeoutValue, DefaultHeartbeatTimeout).ToString());
            _tomestoneTimeout = uint.Parse(key.GetValue(TomestoneTimeoutValue, DefaultTomestoneTimeout).ToString());
        }

        public override void Register()
        {
            var key = CreateRegistryKey(string.Empty);

            if (key == null)
            {
                return;
            }

            // Without an explicit kind, the uint is stored as a string value rather than a DWORD,
            // which is why Load parses text.
            key.SetValue(HeartbeatTimeoutValue, _heartbeatTimeout);
            key.SetValue(TomestoneTimeoutValue, _tomestoneTimeout);

            CloseRegistryKey(key);
        }

        public override void UnRegister()
        {
            var key = OpenRegistryKey(string.Empty, false);

            if (key == null)
            {
                return;
            }

            // Single-argument DeleteValue throws ArgumentException when the value is absent. A
            // second UnRegister without a Register in between therefore fails here, before the key
            // is closed.
            key.DeleteValue(HeartbeatTimeoutValue);
            key.DeleteValue(TomestoneTimeoutValue);

            CloseRegistryKey(key);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// A null or empty argument maps to the base key itself; otherwise it is appended as a
        /// subkey, e.g. 'X' gives KeyPath\X. CreateSubKey opens the key if it already exists.
        /// </summary>
        protected override RegistryKey CreateRegistryKey(string keyPath)
        {
            return Registry.LocalMachine.CreateSubKey(string.IsNullOrEmpty(keyPath) ? KeyPath : string.Format("{0}\\{1}", KeyPath, keyPath));
        }

        protected override RegistryKey OpenRegistryKey(string keyPath, bool writable)
        {
            return Registry.LocalMachine.OpenSubKey(string.IsNullOrEmpty(keyPath) ? KeyPath : string.Format("{0}\\{1}", KeyPath, keyPath), true);
        }

        /// <summary>
        /// Writes one DWORD under the composed path and closes the key; an absent key makes the
        /// call do nothing.
        /// </summary>
        protected override void SetRegistryKey(string keyPath, string name, uint value)
        {
            var key = OpenRegistryKey(keyPath, true);

            if (key == null)
            {
                return;
            }

            key.SetValue(name, value, RegistryValueKind.DWord);

            CloseRegistryKey(key);
        }

        #endregion
    }
}
