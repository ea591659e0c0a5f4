namespace Velledex.ChipsetServices.CdbUpdate.Interfaces
{
    /// <summary>
    /// Port configuration constants
    /// </summary>
    public struct PhysicalPortConfig
    {
        /// <summary>
        /// Receive timeout in milliseconds, used by the physical port for each read.
        /// </summary>
        public const int READ_TIMEOUT_MS = 50;
    }
}
