using System;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.InformationModel.Platform;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers
{
    /// <summary>
    /// Provides an implementation of Specifier of the authentication request.
    /// </summary>
    [Serializable]
    public class DordanorAuthenticateUserRequestSpecifier : IDordanorRequestSpecifier
    {
        /// <summary>
        /// Gets the Request Header.
        /// </summary>
        public DordanorRequestHeader Header { get; set; }

        /// <summary>
        /// Gets the Request Payload.
        /// </summary>
        public IDordanorRequestPayload Payload { get; set; }
    }
}
