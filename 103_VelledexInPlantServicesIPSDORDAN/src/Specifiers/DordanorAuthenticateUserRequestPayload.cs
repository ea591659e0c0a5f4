using System;
using Velledex.InPlant.InformationModel.Platform;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers
{
    /// <summary>
    /// Provides an implementation of a Payload of the authentication request.
    /// </summary>
    [Serializable]
    public class DordanorAuthenticateUserRequestPayload : IDordanorRequestPayload
    {
        /// <summary>
        /// Gets the information for the installbase that is activating the platform.
        /// </summary>
        public RegistrationInformation InstallBase { get; set; }

        /// <summary>
        /// Gets or sets platform type for the registration.
        /// </summary>
        public String PlatformType { get; set; }

        /// <summary>
        /// Gets or sets user name.
        /// </summary>
        public String UserName { get; set; }

        /// <summary>
        /// Gets or sets  password.
        /// </summary>
        public String Password { get; set; }
    }
}
