namespace Velledex.Dragon.Shell.Interface
{
    /// <summary>
    /// Define Network Types
    /// </summary>
    public enum ConnectedType
    {
        /// <summary>
        /// The network is not connected
        /// </summary>
        No, 

        /// <summary>
        /// The network is connected
        /// </summary>
        Yes
    }
}
