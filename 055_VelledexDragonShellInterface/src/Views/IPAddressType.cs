namespace Velledex.Dragon.Shell.Interface.Views
{
    /// <summary>
    /// The IPAddressType view enumerations
    /// </summary>
    public enum IPAddressType
    {
        /// <summary>
        /// The IP Address type is BootP
        /// </summary>
        BootP, 

        /// <summary>
        /// The IP Address type is DHCP
        /// </summary>
        DHCP,
        
        /// <summary>
        /// The IP Address type is Static
        /// </summary>
        Static
    }
}
