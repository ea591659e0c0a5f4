namespace Velledex.Dragon.Shell.Interface.Views
{
    /// <summary>
    /// The IPSecurity view enumerations
    /// </summary>
    public enum IPSecurity
    {
        /// <summary>
        /// The security is none
        /// </summary>
        None,
        
        /// <summary>
        /// The security is WEP
        /// </summary>
        WEP,

        /// <summary>
        /// The security is WPA
        /// </summary>
        WPA,

        /// <summary>
        /// The security is WPA2
        /// </summary>
        WPA2
    }
}
