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
        NotGuaranteed = 2,

        // Other names the callers use: requests that must reach their receiver, and requests that
        // may be dropped when no route is there.
        Reliable = Guaranteed,
        AtLeastOnce = Guaranteed,
        Verified = Guaranteed,
        GuaranteedP2 = Guaranteed,
        ObjectPerPlatform = Guaranteed,
        AnyAttempts = Guaranteed,
        Queued = NotGuaranteed,
        Unicast = NotGuaranteed,
        PublishSubscribe = NotGuaranteed,
        MultiPlatform = NotGuaranteed,
        LimitedAttempts = NotGuaranteed
    }
}
