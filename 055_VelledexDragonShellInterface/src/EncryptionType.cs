namespace Velledex.Dragon.Shell.Interface
{
    /// <summary>
    /// Define Network Encryption Types
    /// </summary>
    public enum EncryptionType
    {
        /// <summary>
        /// Encryption is not configured
        /// </summary>
        None, 

        /// <summary>
        /// Encryption is configured as WEP
        /// </summary>
        WEP
    }
}
