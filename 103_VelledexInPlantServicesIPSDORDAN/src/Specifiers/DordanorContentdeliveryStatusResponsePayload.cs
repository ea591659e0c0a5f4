using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.InformationModel.Platform;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers
{
    /// <summary>
    /// Provides an implementation of a Payload of the ContentDeliveryStatus Response.
    /// </summary>
    public class DordanorContentdeliveryStatusResponsePayload : IDordanorResponsePayload
    {
        /// <summary>
        /// Gets the information for the installbase that is registering the component.
        /// </summary>
        public RegistrationInformation InstallBase { get; set; }
    }
}
