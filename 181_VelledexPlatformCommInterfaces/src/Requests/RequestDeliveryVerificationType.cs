namespace     Velledex.PlatformComm.Interfaces.Requests
{
    /// <summary>
    /// Verification flag for request delivery
    /// </summary>
    public enum RequestDeliveryVerificationType
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0,

        /// <summary>
        /// Full CRC check should be performed
        /// </summary>
        Crc = 1,
    }
}
