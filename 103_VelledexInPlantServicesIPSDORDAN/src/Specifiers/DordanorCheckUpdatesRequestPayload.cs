using System;
using System.Collections.Generic;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.InformationModel.Platform;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers
{
    /// <summary>
    /// Provides an implementation of a Payload of the CheckUpdates request.
    /// </summary>
    [Serializable]
    public class DordanorCheckUpdatesRequestPayload : IDordanorRequestPayload
    {
        #region fields

        /// <summary>
        /// Defaults to false, so a request sent without setting Preregister is treated as not
        /// pre-registering.
        /// </summary>
        private Boolean _prereg;

        #endregion

        #region IDordanorRequestPayload Members

        /// <summary>
        /// Gets the information for the installbase that is activating the platform.
        /// </summary>
        public RegistrationInformation InstallBase { get; set; }

        /// <summary>
        /// Gets or sets platform type for the registration.
        /// </summary>
        public String PlatformType { get; set; }

        /// <summary>
        /// Gets or sets content source location.
        /// </summary>
        public String ContentSourceLocation { get; set; }

        /// <summary>
        /// Gets or sets pre-register atach point.
        /// </summary>
        public List<RegistrationFile> RegistrationFile { get; set; }

        /// <summary>
        /// Gets or sets value indicating whether to client is updated or not before the client is started.
        /// </summary>
        public Boolean Preregister
        {
            get
            {
                // Reads the backing field directly, with no check or conversion on get or set.
                return _prereg;
            }
            set
            {
                _prereg = value;
            }
        }
        #endregion
    }
}
