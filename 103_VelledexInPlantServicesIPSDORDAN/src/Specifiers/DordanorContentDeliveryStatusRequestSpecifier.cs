namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers
{
    /// <summary>
    /// Provides an implementation of Specifier of the ContentDeliveryStatus request.
    /// </summary>
    public class DordanorContentdeliveryStatusRequestSpecifier : IDordanorRequestSpecifier
    {
        /// <summary>
        /// Gets the Request Header.
        /// </summary>
        public DordanorRequestHeader Header { get; set; }

        /// <summary>
        /// Gets the Request Payload.
        /// </summary>
        public IDordanorRequestPayload Payload { get; set; }
        /// <summary>
        /// Gets or sets content delivery status request type.
        /// </summary>
        public DordanorContentDeliveryStatusTypes ContentDeliveryStatusType { get; set; }
    }
}
