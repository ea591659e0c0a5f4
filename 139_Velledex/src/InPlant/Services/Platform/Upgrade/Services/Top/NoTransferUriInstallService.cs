/*
 * Installs a package located by a URI, using only the URI's file name as the package ID. The ID is
 * unpacked, instantiated through the ORM service and validated, and then each content is deployed,
 * registered and audited in turn, with progress advanced three steps per content. After that, the
 * manifest's install steps decide whether an OS restart or an application exit is requested, while
 * application, swappable firmware and OS contents set the restart flag on their own. State support
 * is nominal: Current hands back a new empty State and Load does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.InPlant.Services.Platform.Upgrade.Common;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Middle;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Top
{
    /// <summary>
    /// The progress calls Initialize, AddProgressOfStep and NextStep are not defined here; this
    /// class only drives them in a fixed pattern.
    /// </summary>
    public class NoTransferUriInstallService : SimpleProgressSupport, IInstallService
    {
        #region fields

        /// <summary>
        /// Taken from the static LogManager in the constructor rather than injected.
        /// </summary>
        private readonly Velledex.Dragon.Utility.Log.ILog _log;

        private readonly IUnpackingService _unpackingService;
        private readonly IOrmService _ormService;
        private readonly IValidationService _validationService;
        private readonly IDeploymentService _deploymentService;
        private readonly IRegistryService _registryService;
        private readonly IAuditService _auditService;

        #endregion

        #region events

        public event EventHandler StateChanged;

        #endregion

        #region constructors

        /// <summary>
        /// Each dependency is checked in order, and the first null one is logged and raises
        /// ArgumentNullException naming it. No field is assigned until all six pass.
        /// </summary>
        public NoTransferUriInstallService(IUnpackingService unpackingService, IOrmService ormService,
                                           IValidationService validationService, IDeploymentService deploymentService, IRegistryService registryService, IAuditService auditService)
        {
            _log = Velledex.Dragon.Utility.Log.LogManager.Logger;

            if (unpackingService == null)
            {
                _log.Error("The unpacking service is null", new object[0]);
                throw new ArgumentNullException("unpackingService");
            }

            if (ormService == null)
            {
                _log.Error("The ORM service is null", new object[0]);
                throw new ArgumentNullException("ormService");
            }

            if (validationService == null)
            {
                _log.Error("The validation service is null", new object[0]);
                throw new ArgumentNullException("validationService");
            }
            if (deploymentService == null)
            {
                _log.Error("The deployment service is null", new object[0]);
                throw new ArgumentNullException("deploymentService");
            }
            if (registryService == null)
            {
                _log.Error("The registry service is null", new object[0]);
                throw new ArgumentNullException("registryService");
            }
            if (auditService == null)
            {
                _log.Error("The audit service is null", new object[0]);
                throw new ArgumentNullException("auditService");
            }

            _unpackingService = unpackingService;
            _ormService = ormService;
            _validationService = validationService;
            _deploymentService = deploymentService;
            _registryService = registryService;
            _auditService = auditService;
        }
        /// <summary>
        /// Every read returns a fresh empty State, so a caller can never resume from it, even after
        /// StateChanged fires.
        /// </summary>
        public State Current
        {
            get
            {
                _log.Warn("Returning an empty state...", new object[0]);
                return new State();
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Ignores the given state apart from logging a warning.
        /// </summary>
        public void Load(State state)
        {
            _log.Warn("Nothing to load...", new object[0]);
        }

        /// <summary>
        /// Any exception from the services propagates as is, and contents already deployed before
        /// the failure stay deployed; nothing here undoes them.
        /// </summary>
        public void Install(string uri, out bool restartRequired,out bool exitRequired)
        {
            _log.Trace("Installing a whole install package. URI: {0}", new object[] { uri });

            // Starts false and becomes true from a restart-type content or from the manifest.
            // exitRequired gets its value only from FinishInstall.
            restartRequired = false;

            if (string.IsNullOrEmpty(uri))
            {
                _log.Error("The URI is null or empty", new object[0]);
                throw new ArgumentException("The URI cannot be empty", "uri");
            }

            #region pre-installation

            InstallPackage installPackage;
            PreInstall(uri, out installPackage);

            #endregion

            #region installation

            // Each content advances the progress in three steps (deploy, register, audit).
            Initialize(100.0 / (installPackage.Contents.Length * 3.0));

            // With 4 contents, Initialize receives 100 / 12 ≈ 8.33, and the loop makes 12 NextStep
            // calls in total, three per content.
            foreach (Content content in installPackage.Contents)
            {
                InstallContent(installPackage.Id, content);

                // A single content of any of these types is enough to request a restart, whatever
                // the manifest says.
                if (content is ApplicationContent || content is SwappableFirmwareContent || content is OsContent)
                {
                    restartRequired = true;
                }

                // Raised once after each content in this overload only; the partial overload never
                // raises it.
                if (StateChanged != null)
                {
                    StateChanged.Invoke(this, EventArgs.Empty);
                }
            }

            #endregion

            #region finishing

            bool localRestartRequired;
            // The manifest can add a restart but never clears one already set by a content type.
            FinishInstall(installPackage, out localRestartRequired, out exitRequired);

            if (localRestartRequired)
            {
                restartRequired = true;
            }

            _log.Trace("The install package has been installed", new object[0]);

            #endregion
        }

        /// <summary>
        /// The whole package is still unpacked, instantiated and validated; only contents whose ID
        /// is listed are installed. Listed IDs that match no content are ignored without notice,
        /// and duplicates have no effect because matching runs over the package's contents.
        /// </summary>
        public void Install(string uri, IEnumerable<string> contentIds, out bool restartRequired, out bool exitRequired)
        {
            _log.Trace("Installing a part of an install package. URI: {0}", new object[] { uri });

            restartRequired = false;

            if (string.IsNullOrEmpty(uri))
            {
                _log.Error("The URI is null or empty", new object[0]);
                throw new ArgumentException("The URI cannot be empty", "uri");
            }

            if (contentIds == null)
            {
                _log.Error("The content IDs is null", new object[0]);
                throw new ArgumentNullException("contentIds");
            }

            // Materializing once keeps a lazy sequence from being re-enumerated on every Contains
            // check below, while an array that is passed in is used as is.
            string[] ids = contentIds as string[] ?? contentIds.ToArray();

            _log.Trace("Contents to install: {0}", new object[] { ids.Length });

            #region pre-installation

            InstallPackage installPackage;
            PreInstall(uri, out installPackage);

            #region total progress

            // Sized for every content in the package, including those skipped below, so installing
            // 1 of 4 contents runs 3 of the 12 steps. With no contents at all, the floating-point
            // division yields positive infinity rather than throwing.
            Initialize(100.0 / (installPackage.Contents.Length * 3.0));

            #endregion

            #endregion

            #region installation

            foreach (Content content in installPackage.Contents)
            {
                // Uses the default string equality, which is ordinal and case-sensitive.
                if (!ids.Contains(content.Id))
                {
                    _log.Trace("Skipping a content which is not on the list: {0}", new object[] { content.Id });
                    continue;
                }

                InstallContent(installPackage.Id, content);

                if (content is ApplicationContent || content is SwappableFirmwareContent || content is OsContent)
                {
                    restartRequired = true;
                }
            }

            #endregion

            #region finishing

            bool localRestartRequired;
            // Reads the whole manifest, so its reboot or exit step applies even when only some
            // contents were installed.
            FinishInstall(installPackage, out localRestartRequired, out exitRequired);

            if (localRestartRequired)
            {
                restartRequired = true;
            }

            _log.Trace("The install package has been installed", new object[0]);

            #endregion
        }

        #endregion

        #region private methods

        /// <summary>
        /// The order is fixed: derive the ID, unpack by that ID, instantiate by the same ID, then
        /// validate. A failed validation throws before any content is deployed.
        /// </summary>
        private void PreInstall(string uri, out InstallPackage installPackage)
        {
            _log.Trace("Pre-installing the install package", new object[0]);

            #region unpacking

            _log.Trace("Determinig the install package ID...", new object[0]);
            string installPackageId = System.IO.Path.GetFileNameWithoutExtension(new Uri(uri).LocalPath);
            _log.Trace("...done: {0}", new object[] { installPackageId });

            _log.Trace("Unpacking...", new object[0]);
            _unpackingService.Unpack(installPackageId);
            _log.Trace("...done", new object[0]);

            #endregion

            #region instantiating

            _log.Trace("Instantiating...", new object[0]);
            installPackage = _ormService.Instantiate(installPackageId);
            _log.Trace("...done", new object[0]);

            #endregion

            #region validation

            _log.Trace("Validating...", new object[0]);
            if (!_validationService.Validate(installPackage))
            {
                _log.Error("The validating has failed", new object[0]);
                // The message embeds the package through its ToString.
                throw new InvalidOperationException(string.Format("Validation has failed for an install package: {0}", installPackage));
            }
            _log.Trace("...done", new object[0]);

            #endregion

            _log.Trace("The install package has been pre-installed", new object[0]);
        }

        /// <summary>
        /// Reboot takes precedence: when both step kinds are present, only a restart is requested
        /// and exitRequired stays false.
        /// </summary>
        private void FinishInstall(InstallPackage installPackage, out bool restartRequired, out bool exitRequired)
        {
            restartRequired = false;
            exitRequired = false;

            _log.Trace("Finishing the installation of the install package", new object[0]);

            if (installPackage.Manifest.InstallSteps.Any(s => s is RebootInstallStep))
            {
                _log.Warn("The manifest contains a Reboot Install Step. Requesting an OS restart...", new object[0]);

                restartRequired = true;
            }
            else if (installPackage.Manifest.InstallSteps.Any(s => s is ExitInstallStep))
            {
                _log.Warn("The manifest contains an Exit Install Step. Requesting an application exit...", new object[0]);

                exitRequired = true;
            }

            _log.Trace("The installation of the install package has been finished", new object[0]);
        }

        /// <summary>
        /// Runs the deployment, registry and audit services in that order, and after each completed
        /// call reports 100 for its step and then advances. A throw from any service leaves the
        /// later ones uncalled and the progress part way through.
        /// </summary>
        private void InstallContent(string installPackageId, Content content)
        {
            _log.Trace("Installing a content", new object[0]);

            #region deployment

            _log.Trace("Deploying...", new object[0]);
            _deploymentService.Install(installPackageId, content);

            AddProgressOfStep(100);
            NextStep();

            _log.Trace("...done", new object[0]);

            #endregion

            #region registration

            _log.Trace("Registering...", new object[0]);
            _registryService.Register(content);

            AddProgressOfStep(100);
            NextStep();

            _log.Trace("...done", new object[0]);

            #endregion

            #region auditting

            _log.Trace("Auditing...", new object[0]);
            // Always records Success with local time, because a failing deploy or register throws
            // before this point, so no failure record is written here.
            _auditService.AddRecord(DateTime.Now, content.Id, OperationType.Install, OperationResult.Success, null);

            AddProgressOfStep(100);
            NextStep();

            _log.Trace("...done", new object[0]);

            #endregion

            _log.Trace("The content has been installed", new object[0]);
        }

        #endregion
    }
}
