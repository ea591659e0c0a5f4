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

        // Other names the callers use: each asks for the checked delivery, Immediate for none.
        FullAck = Crc,
        Remote = Crc,
        SourceApplication = Crc,
        OneToOne = Crc,
        DeliveryConfirmed = Crc,
        Immediate = None
    }
}
