using System;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.InformationModel.Platform;
using System.Collections.Generic;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers
{
    /// <summary>
    /// Provides an implementation of a Payload of the CheckUpdates Response.
    /// </summary>
    [Serializable]
    public class DordanorCheckUpdatesResponsePayload : IDordanorResponsePayload
    {
        /// <summary>
        /// Gets the information for the installbase that is activating the platoform.
        /// </summary>
        public RegistrationInformation InstallBase { get; set; }

        /// <summary>
        /// Gets or sets Registration information.
        /// </summary>
        public List<RegistrationInformation> RegistrationInformation { get; set; }

        /// <summary>
        /// Gets or sets Registration file.
        /// </summary>
        public List<RegistrationFile> RegistrationFile { get; set; }
    }
}
