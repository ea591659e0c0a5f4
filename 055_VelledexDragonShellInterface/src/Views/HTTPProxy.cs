namespace Velledex.Dragon.Shell.Interface.Views
{
    /// <summary>
    /// The HTTPProxy view enumerations
    /// </summary>
    public enum HTTPProxy
    {
        /// <summary>
        /// The proxy mode is OFF
        /// </summary>
        Off, 

        /// <summary>
        /// The proxy mode is Manual
        /// </summary>
        Manual, 

        /// <summary>
        /// The proxy mode is Automatic
        /// </summary>
        Auto
    }
}
