/*
 * Runs content updates through the update service, asking the user first when a specific set of
 * content ids is given. That overload repeats a Yes/No/Cancel prompt until the user accepts,
 * cancels, or an interrupt is issued, waiting a minute between questions. The other overload takes
 * the content ids from the install package analysis service and updates without asking. Progress
 * comes from the update service, both as its percentage and through its ProgressChanged event.
 */
using System;
using System.Linq;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.InPlant.Services.Platform.Upgrade.Common;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Top;

namespace Velledex.InPlant.Services.Platform.Upgrade
{
    public class UpdateLogic : IUpdateLogic, IProgressSupport
    {
        private const string UpdateIsAvailableText = "An update is available. Do you wish to continue right away (Yes), wait (No), or cancel (Cancel)?";
        /// <summary>
        /// Wait between repeated prompts: 60 × 1000 = 60,000 ms, or one minute.
        /// </summary>
        private const int UpdateQuestionDelay = 60 * 1000; // ms

        private readonly ILog _log;
        private readonly IInstallPackageAnalysisService _installPackageAnalysisService;
        private readonly IUpdateService _updateService;
        private readonly IUserInteraction _userInteraction;

        /// <summary>
        /// All three collaborators are required; each null is logged and rejected with
        /// ArgumentNullException.
        /// </summary>
        public UpdateLogic(IInstallPackageAnalysisService installPackageAnalysisService, IUpdateService updateService, IUserInteraction userInteraction)
        {
            _log = LogManager.Logger;

            if (installPackageAnalysisService == null)
            {
                _log.Error("The install package analysis service is null");
                throw new ArgumentNullException("installPackageAnalysisService");
            }

            if (updateService == null)
            {
                _log.Error("The update service is null");
                throw new ArgumentNullException("updateService");
            }

            if (userInteraction == null)
            {
                _log.Error("The user interaction is null");
                throw new ArgumentNullException("userInteraction");
            }

            _installPackageAnalysisService = installPackageAnalysisService;
            _updateService = updateService;
            _userInteraction = userInteraction;


            _installPackageAnalysisService = installPackageAnalysisService;
        }

        /// <summary>
        /// Handlers are attached to and removed from the update service's own event, so this class
        /// keeps no subscriber list of its own.
        /// </summary>
        public event EventHandler ProgressChanged
        {
            add { _updateService.ProgressChanged += value; }
            remove { _updateService.ProgressChanged -= value; }
        }

        public void Update(string uri, System.Collections.Generic.IEnumerable<string> contentIds, TaskInterruptRequest interruptRequest, out bool restartRequired, out bool exitRequired)
        {
            // The flags start out false, so a run that ends because of an interrupt returns with
            // no restart or exit requested.
            restartRequired = false;
            exitRequired = false;

            if (string.IsNullOrEmpty(uri))
            {
                _log.Error("The URI is null or empty");
                throw new ArgumentException("The URI cannot be empty", "uri");
            }

            if (contentIds == null)
            {
                _log.Error("The Content IDs is null");
                throw new ArgumentNullException("contentIds");
            }

            if (interruptRequest == null)
            {
                _log.Error("The interrupt request is null");
                throw new ArgumentNullException("interruptRequest");
            }

            _log.Trace("Updating content from {0}", uri);

            while (true)
            {
                // The interrupt is checked before every prompt. An interrupt issued during a wait
                // therefore ends the loop on the next pass, without asking again and without
                // updating.
                if (interruptRequest.IsIssued)
                {
                    _log.Warn("An interrupt is issued. Exiting...");
                    break;
                }

                var answer = _userInteraction.ShowMessage(UpdateIsAvailableText, "Upgrade",
                    System.Windows.Forms.MessageBoxButtons.YesNoCancel,
                    System.Windows.Forms.MessageBoxIcon.Question);

                // Only Yes runs the update, and the flags are taken from the update service.
                if (answer == System.Windows.Forms.DialogResult.Yes)
                {
                    _log.Trace("The user managed to continue");
                    _updateService.Update(uri, contentIds, out restartRequired, out exitRequired);
                    break;
                }

                if (answer == System.Windows.Forms.DialogResult.No)
                {
                    _log.Trace("The user managed to wait");
                    // After the wait the loop checks the interrupt again and repeats the question,
                    // so answering No again and again keeps the update pending.
                    interruptRequest.Sleep(UpdateQuestionDelay);
                    continue;
                }

                // Cancel, or any other dialog result, ends the task with InvalidOperationException
                // instead of returning.
                _log.Warn("The user managed to cancel");
                throw new InvalidOperationException("The user cancelled the task");
            }

            _log.Trace("The content has been updated");
        }

        /// <summary>
        /// Updates every content listed in the package at the uri, with no prompt and no interrupt
        /// check; only the uri is validated.
        /// </summary>
        public void Update(string uri, out bool restartRequired, out bool exitRequired)
        {
            if (string.IsNullOrEmpty(uri))
            {
                _log.Error("The URI is null or empty");
                throw new ArgumentException("The URI cannot be empty", "uri");
            }

            var installPackage = _installPackageAnalysisService.GetContents(uri);
            _updateService.Update(uri, installPackage.Contents.Select(c => c.Id), out restartRequired, out exitRequired);
        }

        /// <summary>
        /// Reports the update service's percentage unchanged.
        /// </summary>
        public double GetPercentage()
        {
            return _updateService.GetPercentage();
        }
    }
}
