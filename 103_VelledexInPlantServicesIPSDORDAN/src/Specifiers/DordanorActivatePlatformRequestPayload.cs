using System;
using Velledex.InPlant.InformationModel.Platform;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers
{
    /// <summary>
    /// Provides an implementation of a Payload of the ActivatePlatform request.
    /// </summary>
    [Serializable]
    public class DordanorActivatePlatformRequestPayload : IDordanorRequestPayload
    {
        /// <summary>
        /// Gets the information for the installbase that is activating the platform.
        /// </summary>
        public RegistrationInformation InstallBase { get; set; }

        /// <summary>
        /// Gets or sets platform type for the registration.
        /// </summary>
        public String PlatformType { get; set; }
    }
}
