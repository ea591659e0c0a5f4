namespace Velledex.Dragon.Shell.Interface
{
    /// <summary>
    /// Define Network Security Types
    /// </summary>
    public enum SecurityType
    {
        /// <summary>
        /// Security is not configured
        /// </summary>
        Open, 

        /// <summary>
        /// Security is configured as Shared
        /// </summary>
        Shared, 

        /// <summary>
        /// Security is configured as WPA Personal
        /// </summary>
        WPA_Personal, 

        /// <summary>
        /// Security is configured as WPA2 Personal
        /// </summary>
        WPA2_Personal, 

        /// <summary>
        /// Security is configured as WPA Enterprise
        /// </summary>
        WPA_Enterprise, 

        /// <summary>
        /// Security is configured as WPA2 Enterprise
        /// </summary>
        WPA2_Enterprise
    }
}
