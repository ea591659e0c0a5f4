/*
 * Abstract base rooted at HKLM\System\CurrentControlSet. It composes subclass paths relative to
 * that root, writes single DWORD values and leaves Load to subclasses. Register only makes sure
 * the root exists.
 */
namespace Velledex.Dragon.IO
{
    using System;
    using System.Linq;
    using Microsoft.Win32;
    using Interface;

    public abstract class SystemControlSetRegistry : DragonRegistry, ISystemControlSetRegistry
    {
        protected const string KeyPath = @"System\CurrentControlSet";

        public abstract void Load();

        public static bool IsRegistered(string guid)
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(KeyPath, false);

            // Compares direct subkey names to guid with case-sensitive ordinal equality; a missing
            // root yields false.
            return key != null && key.GetSubKeyNames().Any(keyname => keyname.Equals(guid));
        }

        public override void Register()
        {
            var key = CreateRegistryKey(string.Empty);

            if (key == null)
            {
                return;
            }

            CloseRegistryKey(key);
        }

        public override void UnRegister()
        {
            // DeleteSubKey removes only a key without subkeys and throws InvalidOperationException
            // otherwise; false suppresses the error only for an absent key.
            Registry.LocalMachine.DeleteSubKey(KeyPath, false);
        }

        protected override RegistryKey CreateRegistryKey(string keyPath)
        {
            // A null or empty path means the root itself; 'Control\Power\Timeouts' becomes
            // System\CurrentControlSet\Control\Power\Timeouts.
            return Registry.LocalMachine.CreateSubKey(string.IsNullOrEmpty(keyPath) ? KeyPath : string.Format("{0}\\{1}", KeyPath, keyPath));
        }

        protected override RegistryKey OpenRegistryKey(string keyPath, bool writable)
        {
            return Registry.LocalMachine.OpenSubKey(string.IsNullOrEmpty(keyPath) ? KeyPath : string.Format("{0}\\{1}", KeyPath, keyPath), true);
        }

        protected override void SetRegistryKey(string keyPath, string name, uint value)
        {
            // Each call opens the key, writes a DWORD and closes it; if the composed key is
            // absent, the value is not written and no error is raised.
            var key = OpenRegistryKey(keyPath, true);

            if (key == null)
            {
                return;
            }

            key.SetValue(name, value, RegistryValueKind.DWord);

            CloseRegistryKey(key);
        }
    }
}
