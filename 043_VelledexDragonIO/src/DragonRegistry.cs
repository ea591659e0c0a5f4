namespace Velledex.Dragon.IO
{
    using Microsoft.Win32;

    /// <summary>
    /// Base of the records kept under HKEY_LOCAL_MACHINE: each kind says where its key is and
    /// how it is created, opened and written.
    /// </summary>
    public abstract class DragonRegistry
    {
        /// <summary>
        /// The runtime host's key: its own settings as values, and one subkey per task.
        /// </summary>
        protected const string KeyPath = @"Software\Velledex Process Management\Dragon\Runtime";

        public abstract void Register();

        public abstract void UnRegister();

        /// <summary>
        /// Stores the current values; the base registers them again.
        /// </summary>
        public virtual void Write()
        {
            Register();
        }

        protected abstract RegistryKey CreateRegistryKey(string keyPath);

        protected abstract RegistryKey OpenRegistryKey(string keyPath, bool writable);

        protected abstract void SetRegistryKey(string keyPath, string name, uint value);

        protected void CloseRegistryKey(RegistryKey key)
        {
            key.Flush();
            key.Close();
        }
    }
}
