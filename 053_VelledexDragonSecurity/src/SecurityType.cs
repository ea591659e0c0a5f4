namespace Velledex.Dragon.Security
{
    /// <summary>
    /// Login mode of the device.
    /// </summary>
    public enum SecurityType
    {
        /// <summary>
        /// No login protection.
        /// </summary>
        None,

        /// <summary>
        /// Accounts checked against locally stored credentials.
        /// </summary>
        Local,

        /// <summary>
        /// Accounts checked against the corporate domain.
        /// </summary>
        Enterprise,

        /// <summary>
        /// The account levels the PC's platform security service reads and sets.
        /// </summary>
        Administrator,

        Supervisor
    }
}
