namespace Velledex.Dragon.Shell.Interface
{
    /// <summary>
    /// Define Network Types
    /// </summary>
    public enum NetworkType
    {
        /// <summary>
        /// The network type is Access Point
        /// </summary>
        AccessPoint, 

        /// <summary>
        /// The network type is Ad Hoc
        /// </summary>
        AdHoc
    }
}
