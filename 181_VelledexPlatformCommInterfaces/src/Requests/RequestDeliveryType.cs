namespace Velledex.PlatformComm.Interfaces.Requests
{
    /// <summary>
    /// Type of delivery
    /// </summary>
    public enum RequestDeliveryType
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0,

        /// <summary>
        /// Guaranteed acknowledgment of request
        /// </summary>
        Guaranteed = 1,

        /// <summary>
        /// Not guaranteed acknowledgment of request
        /// </summary>
        NotGuaranteed = 2
    }
}
