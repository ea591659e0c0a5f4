using System;
using Velledex.InPlant.InformationModel.Platform;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers
{
    /// <summary>
    /// Provides an implementation of a Payload of the ContentDeliveryStatus request.
    /// </summary>
    public class DordanorContentdeliveryStatusRequestPayload : IDordanorRequestPayload
    {
        /// <summary>
        /// Gets the information for the installbase that is registering the component.
        /// </summary>
        public RegistrationInformation InstallBase { get; set; }
        /// <summary>
        /// Gets or sets platform type for the registration.
        /// </summary>
        public String PlatformType { get; set; }
    }
}
