namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Top
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Velledex.Dragon.Utility.Log;
    using Velledex.InPlant.Services.Platform.Upgrade.Common;

    /// <summary>
    /// Represents the update service.
    /// The service is saying the restart required '<c>true</c>"
    /// if a device info has been changed.
    /// </summary>
    public class NoBackupUriUpdateService : SimpleProgressSupport, IUpdateService
    {
        /// <summary>
        /// The log.
        /// </summary>
        private readonly ILog _log;

        /// <summary>
        /// The browse service.
        /// </summary>
        private readonly IBrowseService _browseService;

        /// <summary>
        /// The install service.
        /// </summary>
        private readonly IInstallService _installService;

        /// <summary>
        /// The delete service.
        /// </summary>
        private readonly IDeleteService _deleteService;

        /// <summary>
        /// Initializes a new instance of the <see cref="NoBackupUriUpdateService"/> class. 
        /// </summary>
        /// <param name="browseService">
        /// The browse service.
        /// </param>
        /// <param name="installService">
        /// The install service.
        /// </param>
        /// <param name="deleteService">
        /// The delete service.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// The <paramref name="browseService"/> parameter is 
        /// <c>null</c>.
        /// or
        /// The <paramref name="installService"/> parameter is 
        /// <c>null</c>.
        /// or
        /// The <paramref name="deleteService"/> parameter is 
        /// <c>null</c>.
        /// </exception>
        public NoBackupUriUpdateService(
            IBrowseService browseService, 
            IInstallService installService, 
            IDeleteService deleteService)
        {
            _log = LogManager.Logger;

            if (null == browseService)
            {
                _log.Error("The browse service is null");
                throw new ArgumentNullException("browseService");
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

            _browseService = browseService;
            _installService = installService;
            _deleteService = deleteService;

            // Both child services feed the same handler, so their progress is added to whichever
            // step is current; the step is closed by NextStep in Update, not by the child.
            _deleteService.ProgressChanged += this.ProgressSupport_ProgressChanged;
            _installService.ProgressChanged += this.ProgressSupport_ProgressChanged;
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
        public void Update(
            string uri, 
            IEnumerable<string> contentIds,
            out bool restartRequired, 
            out bool exitRequired)
        {
            // The out values must be set before any throw; restartRequired only ever moves from
            // false to true below, so one content that needs a restart makes the whole call report
            // it.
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
                _log.Error("The content IDs is null");
                throw new ArgumentNullException("contentIds");
            }

            // Materialized once so the count and the loop see the same items and a lazy sequence
            // is not enumerated twice.
            string[] updateIds = contentIds as string[] ?? contentIds.ToArray();

            _log.Trace("Contents to update: {0}", updateIds.Length);

            // Each content takes two steps, delete then install, so one step is worth 100 / (count
            // * 2) percent; with 4 contents each step is 12.5. With an empty list this divides by
            // zero and gives infinity, and the loop below does nothing.
            this.Initialize(100.0 / (updateIds.Count() * 2));

            foreach (string contentId in updateIds)
            {
                _log.Trace("Updating a content: {0}", contentId);
                try
                {
                    // Delete the old version on the device if there exists 
                    // the old version; otherwise, ignore this step (e.g., new install, but not an update case).
                    // 1. The old content exists on the device (do the delete)
                    Content[] contents = _browseService.GetContents(new BrowseServiceFilterCriteriaStub());

                    // An ID not found here is looked up among the device infos, since an installed
                    // item may show up only there; if it is in neither list there is nothing to
                    // delete and the item is treated as a fresh install.
                    if (contents.Any(du => du.Id == contentId))
                    {
                        _log.Trace("Some current version of the content exists. Deleting");

                        bool deleteRestartRequired;
                        _deleteService.Delete(contentId, out deleteRestartRequired);

                        if (deleteRestartRequired)
                        {
                            restartRequired = true;
                        }
                    }
                    else
                    {
                        // 2. The old content does NOT exist on the device (do NOT the delete),
                        // because this information may not be appeared in the content list,
                        // but should be appeared in the device info list.
                        DeviceInfoMetaData[] deviceInfos = _browseService.GetDeviceInfos();

                        if (deviceInfos.Any(du => du.Id == contentId))
                        {
                            _log.Trace("Some current version of the content exists. Deleting");

                            bool deleteRestartRequired;
                            _deleteService.Delete(contentId, out deleteRestartRequired);

                            if (deleteRestartRequired)
                            {
                                restartRequired = true;
                            }
                        }
                        else
                        {
                            _log.Trace(
                                "The current version of the content does not exist. " +
                                "Considering this to be an install");
                        }
                    }

                    // The delete step is always closed, even when nothing was deleted, so that
                    // every content advances progress by two steps.
                    this.NextStep();

                    // Install a new version on the device
                    _log.Trace("Installing the new version");

                    bool localRestartRequired;
                    // exitRequired is overwritten by each install, so after the loop it holds the
                    // value from the last content only.
                    _installService.Install(uri, new[] { contentId }, out localRestartRequired, out exitRequired);

                    if (localRestartRequired)
                    {
                        restartRequired = true;
                    }

                    this.NextStep();
                }
                catch (Exception x)
                {
                    // No rollback happens here: once the old version is deleted and the install
                    // fails, the content stays removed, and the remaining contents are not
                    // processed.
                    _log.Error("An exception is caught during content updating: {0}", x);

                    throw;
                }

                _log.Trace("The content has been updated");
            }
        }

        /// <summary>
        /// The progress support_ progress changed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void ProgressSupport_ProgressChanged(object sender, EventArgs e)
        {
            // The sender must implement IProgressSupport, or the cast throws inside the child
            // service's event.
            IProgressSupport progressSupport = (IProgressSupport)sender;
            AddProgressOfStep(progressSupport.GetPercentage());
        }
    }
}
