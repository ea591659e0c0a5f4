using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.InformationModel.Platform;
using System.Collections.Generic;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers
{
    /// <summary>
    /// Provides an implementation of a Payload of the RegisterComponents request.
    /// </summary>  
    public class DordanorRegisterComponentsRequestPayload : IDordanorRequestPayload
    {
        /// <summary>
        /// Gets the information for the installbase that is registering the component.
        /// </summary>
        public RegistrationInformation InstallBase { get; set; }

        /// <summary>
        /// Gets or sets registration information.
        /// </summary>
        public List<RegistrationInformation> RegistrationInformation { get; set; }

        /// <summary>
        /// Gets or sets registration file.
        /// </summary>
        public List<RegistrationFile> RegistrationFile { get; set; }

        /// <summary>
        /// Gets or sets platform type for the registration.
        /// </summary>
        public string PlatformType { get; set; }
    }
}
