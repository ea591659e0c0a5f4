/*
 * Keeps four power timeouts under HKLM\System\CurrentControlSet\Control\Power\Timeouts, because
 * the base joins its root with this class's relative KeyPath. Public setters update the field and
 * write the DWORD at once. Load fills the fields from the key, Register creates the key and writes
 * all four from the fields, and UnRegister deletes it. Turn-off and wake-up-from-suspend are tied:
 * setting TurnOffTimeout also writes the wake-up value, and both constructors start them equal.
 */
namespace Velledex.Dragon.IO
{
    using System.Linq;
    using Microsoft.Win32;
    using Interface;

    public class PowerManagementTimeoutRegistry : SystemControlSetRegistry, IPowerManagementTimeoutRegistry
    {
        #region Private Constant Fields

        private const string DimDisplayTimeoutValue = "BattUserIdle";
        private const string SuspendlTimeoutValue = "BattSystemIdle";
        private const string TurnOffTimeoutValue = "BattSuspend";
        private const string WakeUpFromSuspendValue = "WakeUpFromSuspend";

        private const uint DefaultDimDisplayTimeout = 180;
        private const uint DefaultSuspendTimeout = 600;
        private const uint DefaultTurnOffTimeout = 1800;
        /// <summary>
        /// Defaults to the turn-off default, 1800, matching the tie kept by the TurnOffTimeout
        /// setter.
        /// </summary>
        private const uint DefaultWakeUpFromSuspend = DefaultTurnOffTimeout;

        /// <summary>
        /// Relative to the base's System\CurrentControlSet root. Inside this class this constant
        /// hides the base one, while base methods still use their own.
        /// </summary>
        protected const string KeyPath = @"Control\Power\Timeouts"; 
        #endregion

        #region Private Fields

        private uint _dimDisplayTimeout;
        private uint _suspendTimeout;
        private uint _turnOffTimeout;
        private uint _wakeUpFromSuspend; 
        #endregion

        #region Public Properties

        public uint DimDisplayTimeout
        {
            get { return _dimDisplayTimeout; }
            set
            {
                _dimDisplayTimeout = value;
                // SetRegistryKey does nothing when the key does not exist, so the field can change
                // while the registry does not; Register creates the key.
                SetRegistryKey(KeyPath, DimDisplayTimeoutValue, _dimDisplayTimeout);
            }
        }

        public uint SuspendTimeout
        {
            get { return _suspendTimeout; }
            set
            {
                _suspendTimeout = value;
                SetRegistryKey(KeyPath, SuspendlTimeoutValue, _suspendTimeout);
            }
        }

        public uint TurnOffTimeout
        {
            get { return _turnOffTimeout; }
            set
            {
                _turnOffTimeout = value;
                SetRegistryKey(KeyPath, TurnOffTimeoutValue, _turnOffTimeout);

                // Keeps wake-up equal to turn-off, so assigning e.g. 900 writes 900 to both
                // BattSuspend and WakeUpFromSuspend.
                WakeUpFromSuspend = value;
            }
        }

        public uint WakeUpFromSuspend
        {
            get { return _wakeUpFromSuspend; }
            private set
            {
                _wakeUpFromSuspend = value;
                SetRegistryKey(KeyPath, WakeUpFromSuspendValue, _wakeUpFromSuspend);
            }
        }

        #endregion

        #region Constructors

        public PowerManagementTimeoutRegistry()
        {
            _dimDisplayTimeout = DefaultDimDisplayTimeout;
            _suspendTimeout = DefaultSuspendTimeout;
            _turnOffTimeout = DefaultTurnOffTimeout;
            _wakeUpFromSuspend = DefaultWakeUpFromSuspend;
        }

        /// <summary>
        /// Values stay in memory until Register writes them; wake-up takes the turnoff value.
        /// </summary>
        public PowerManagementTimeoutRegistry(uint dim, uint suspend, uint turnoff)
        {
            _dimDisplayTimeout = dim;
            _suspendTimeout = suspend;
            _turnOffTimeout = turnoff;
            _wakeUpFromSuspend = turnoff;
        } 

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Hides the base check and looks under the Timeouts key instead of CurrentControlSet. The
        /// comparison is ordinal and case-sensitive, so 'ABC' does not match a subkey 'abc'.
        /// </summary>
        public static new bool IsRegistered(string guid)
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(string.Format("{0}\\{1}", SystemControlSetRegistry.KeyPath, KeyPath), false);

            return key != null && key.GetSubKeyNames().Any(keyname => keyname.Equals(guid));
        }

        #endregion

        #region Public Methods

        public override void Load()
        {
            RegistryKey registryKey = OpenRegistryKey(KeyPath, false);
            
            if (registryKey == null)
            {
                return;
            }

            // Each value is read through its text and parsed. A missing value yields its default,
            // and a stored string must hold a non-negative decimal or uint.Parse throws.
            _dimDisplayTimeout = uint.Parse(registryKey.GetValue(DimDisplayTimeoutValue, DefaultDimDisplayTimeout).ToString());
            _suspendTimeout = uint.Parse(registryKey.GetValue(SuspendlTimeoutValue, DefaultSuspendTimeout).ToString());
            _turnOffTimeout = uint.Parse(registryKey.GetValue(TurnOffTimeoutValue, DefaultTurnOffTimeout).ToString());
            _wakeUpFromSuspend = uint.Parse(registryKey.GetValue(WakeUpFromSuspendValue, DefaultWakeUpFromSuspend).ToString());
        }

        public override void Register()
        {
            var key = CreateRegistryKey(KeyPath);

            if (key == null)
            {
                return;
            }

            // Writes the in-memory values, which are the defaults or constructor arguments unless
            // Load or the setters changed them.
            key.SetValue(DimDisplayTimeoutValue, _dimDisplayTimeout, RegistryValueKind.DWord);
            key.SetValue(SuspendlTimeoutValue, _suspendTimeout, RegistryValueKind.DWord);
            key.SetValue(TurnOffTimeoutValue, _turnOffTimeout, RegistryValueKind.DWord);
            key.SetValue(WakeUpFromSuspendValue, _wakeUpFromSuspend, RegistryValueKind.DWord);

            CloseRegistryKey(key);
        }

        public override void UnRegister()
        {
            var key = OpenRegistryKey(string.Empty, false);

            if (key == null)
            {
                return;
            }

            // Deletes the Timeouts subkey from the CurrentControlSet root; passing false means an
            // absent subkey raises no error.
            key.DeleteSubKey(KeyPath, false);

            CloseRegistryKey(key);
        }

        public override void Write()
        {
            var key = OpenRegistryKey(string.Empty, false);

            if (key == null)
            {
                return;
            }

            CloseRegistryKey(key);
        } 
        #endregion
    }
}
