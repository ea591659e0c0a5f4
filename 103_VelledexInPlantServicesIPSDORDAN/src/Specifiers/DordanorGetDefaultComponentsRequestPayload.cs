using Velledex.InPlant.InformationModel.Platform;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers
{
    /// <summary>
    /// Provides an implementation of a Payload of the GetDefaultComponents request.
    /// </summary>  
    public class DordanorGetDefaultComponentsRequestPayload : IDordanorRequestPayload
    {
        /// <summary>
        /// Gets the information for the installbase that is activating the platform.
        /// </summary>
        public RegistrationInformation InstallBase { get; set; }
        /// <summary>
        /// Gets or sets platform type for the registration.
        /// </summary>
        public string PlatformType { get; set; }

    }
}
