using System;
using Velledex.PlatformComm.Interfaces.Requests;

namespace Velledex.InPlant.Services.Platform.Upgrade
{
    /// <summary>
    ///     There are instances where the operation:
    ///     1. Completes with "Success" but has some error states - InstallVerificationError, UpdateVerificationError, UninstallVerificationError
    ///     2. Cancels with some error states - DownloadVerificationError, InstallVerificationError, UpdateVerificationError, UninstallVerificationError, InsufficientDiskError
    /// </summary>
    public class UpgradeResult
    {
        /// <summary>
        /// Initializes a new instance of the UpgradeResult class.
        /// </summary>
        /// <param name="status">Execution status of the Upgrade.</param>
        public UpgradeResult(Status status)
        {
            // A Status is required because every result is judged by it; the other properties are
            // optional and stay at their defaults unless set.
            if (status == null)
            {
                throw new ArgumentNullException("status");
            }

            // Status is fixed at construction, while the registration file and the exception
            // details may be filled in afterwards by the creator.
            Status = status;
        }

        /// <summary>
        ///     Gets the execution status.
        /// </summary>
        public Status Status { get; private set; }

        /// <summary>
        /// Gets or sets the registration file if the upgrade is cancelled.
        /// </summary>
        public string RegistrationFile { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating if any exception has occurred while performin the Upgrade request.
        /// </summary>
        public Boolean HasException { get; set; }

        /// <summary>
        ///     Gets or sets message of the exception if any exception has occurred while performing the Upgrade request.
        /// </summary>
        public String ExceptionMessage { get; set; }

        /// <summary>
        ///     Gets or sets type name of the exception if any exception has occurred while performing the Upgrade request.
        /// </summary>
        public String ExceptionTypeName { get; set; }
    }
}
