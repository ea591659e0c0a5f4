namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Top
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Velledex.Dragon.Utility.Log;
    using Velledex.InPlant.Services.Platform.Upgrade.Services.Middle;

    /// <summary>
    /// Represents the update service.
    /// The service is saying the restart required '<c>true</c>"
    /// if a device info has been changed.
    /// </summary>
    public class UriUpdateService : IUpdateService
    {
        /// <summary>
        /// The log.
        /// </summary>
        private readonly ILog _log;

        /// <summary>
        /// The backup service.
        /// </summary>
        private readonly IBackupService _backupService;

        /// <summary>
        /// The install service.
        /// </summary>
        private readonly IInstallService _installService;

        /// <summary>
        /// The delete service.
        /// </summary>
        private readonly IDeleteService _deleteService;

        /// <summary>
        /// Initializes a new instance of the <see cref="UriUpdateService"/> class. 
        /// </summary>
        /// <param name="backupService">
        /// The backup service.
        /// </param>
        /// <param name="installService">
        /// The install service.
        /// </param>
        /// <param name="deleteService">
        /// The delete service.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="backupService"/> parameter is 
        /// <c>null</c>.
        /// or
        /// The <paramref name="installService"/> parameter is 
        /// <c>null</c>.
        /// or
        /// The <paramref name="deleteService"/> parameter is 
        /// <c>null</c>.
        /// </exception>
        public UriUpdateService(IBackupService backupService, IInstallService installService, IDeleteService deleteService)
        {
            _log = LogManager.Logger;

            if (null == backupService)
            {
                _log.Error("The backup service is null");
                throw new ArgumentNullException("backupService");
            }

            if (null == installService)
            {
                _log.Error("The install service is null");
                throw new ArgumentNullException("installService");
            }

            if (null == deleteService)
            {
                _log.Error("The delete service is null");
                throw new ArgumentNullException("deleteService");
            }

            _backupService = backupService;
            _installService = installService;
            _deleteService = deleteService;
        }

        /// <summary>
        /// The progress changed.
        /// </summary>
        public event EventHandler ProgressChanged;

        /// <summary>
        /// Gets the progress percentage.
        /// </summary>
        /// <returns>
        /// The progress percentage.
        /// </returns>
        public double GetPercentage()
        {
            // Always reports zero, and nothing here raises ProgressChanged.
            return 0;
        }

        /// <summary>
        /// Updates the contents.
        /// </summary>
        /// <param name="uri">
        /// The URI.
        /// </param>
        /// <param name="contentIds">
        /// The content names.
        /// </param>
        /// <param name="restartRequired">
        /// The value indicating whether the restart is required <c>true</c>; otherwise <c>false</c>.
        /// </param>
        /// <param name="exitRequired">Set to <c>true</c> if the consumer of this service should exit on completion; otherwise, <c>false</c>.</param>
        /// <exception cref="ArgumentException">
        /// The <paramref name="uri"/> parameter is nullor empty.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="contentIds"/> parameter is 
        /// <c>null</c>.
        /// </exception>
        public void Update(string uri, IEnumerable<string> contentIds, out bool restartRequired, out bool exitRequired)
        {
            // Set first so the out values are defined even when a check below throws; a restart
            // reported by any content is never cleared.
            restartRequired = false;
            exitRequired = false;
            _log.Trace("Updating contents. URI: {0}", uri);

            if (string.IsNullOrEmpty(uri))
            {
                _log.Error("The URI is null or empty");
                throw new ArgumentException("The URI cannot be empty", "uri");
            }

            if (null == contentIds)
            {
                _log.Error("The content names is null");
                throw new ArgumentNullException("contentIds");
            }

            string[] updateIds = contentIds as string[] ?? contentIds.ToArray();

            _log.Trace("Contents to update: {0}", updateIds.Length);

            // Contents are handled one after another; a failure stops the loop, and contents
            // already updated stay updated.
            foreach (string contentId in updateIds)
            {
                _log.Trace("Updating a content: {0}", contentId);

                // Backup the old version
                _log.Trace("Backing up the old one...");
                // The backup is taken before the try block, so if it fails there is nothing to
                // restore and no backup to remove, and the exception goes straight to the caller.
                _backupService.Backup(contentId);
                _log.Trace("...done");

                try
                {
                    // Delete the old version on the device
                    _log.Trace("Deleting the old one...");
                    bool deleteRestartRequired;
                    _deleteService.Delete(contentId, out deleteRestartRequired);
                    if (deleteRestartRequired)
                    {
                        restartRequired = true;
                    }

                    _log.Trace("...done");

                    // Install a new version on the device
                    _log.Trace("Installing a new one...");
                    bool installRestartRequired;
                    // exitRequired is overwritten by each install, so it reflects only the last
                    // content that got as far as installing.
                    _installService.Install(uri, new[] { contentId }, out installRestartRequired, out exitRequired);
                    if (installRestartRequired)
                    {
                        restartRequired = true;
                    }

                    _log.Trace("...done");
                }
                catch (Exception x)
                {
                    _log.Error("An exception caught during the update process: {0}", x);

                    // Restore the old version on the device
                    _log.Trace("Restoring the old one...");
                    // Restore runs for a failure in either the delete or the install; if Restore
                    // itself throws, that exception replaces the original, and the finally block
                    // still runs.
                    _backupService.Restore(contentId);
                    _log.Trace("...done");

                    throw;
                }
                finally
                {
                    // Remove the backup of the old version
                    _log.Trace("Removing the backup...");
                    // Runs on success and after a restore alike, so a backup never outlives its
                    // own content's update.
                    _backupService.RemoveBackup(contentId);
                    _log.Trace("...done");
                }

                _log.Trace("The content has been updated");
            }
        }
    }
}
