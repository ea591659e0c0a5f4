using Velledex.InPlant.InformationModel.Platform;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers
{
    /// <summary>
    /// Provides an implementation of a Payload of the GetDefaultComponents Response.
    /// </summary>
    public class DordanorGetDefaultComponentsResponsePayload : IDordanorResponsePayload
    {
        /// <summary>
        /// Gets the information for the installbase that is activating the platform.
        /// </summary>
        public RegistrationInformation InstallBase { get; set; }
    }
}
