/*
 * Installs contents of an install package that is already in place, identified by a URI whose file
 * name gives the package ID. PreInstall unpacks the whole package, builds it through the ORM
 * service and validates it. Each content is then deployed, registered and audited in turn, with
 * one progress step per action, and FinishInstall finally inspects the manifest for reboot or exit
 * steps. A restart is requested when any installed content is an application, swappable firmware
 * or OS content, or when the manifest holds a reboot step. No resumable state is kept: Current is
 * always empty and Load does nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velledex.Dragon.Utility.Log;
using Velledex.InPlant.Services.Platform.Upgrade.Common;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Middle;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Top
{
	public class NoTransferUriInstallService : SimpleProgressSupport, IInstallService, IStateSupport
	{
		#region Fields

		private readonly ILog _log;
		private readonly IUnpackingService _unpackingService;
		private readonly IOrmService _ormService;
		private readonly IValidationService _validationService;
		private readonly IDeploymentService _deploymentService;
		private readonly IRegistryService _registryService;
		private readonly IAuditService _auditService;

		#endregion

		#region Construction

		public NoTransferUriInstallService(IUnpackingService unpackingService, IOrmService ormService, IValidationService validationService, IDeploymentService deploymentService, IRegistryService registryService, IAuditService auditService)
		{
			_log = LogManager.Logger;

			if (unpackingService == null)
			{
				_log.Error("The unpacking service is null");
				throw new ArgumentNullException("unpackingService");
			}

			if (ormService == null)
			{
				_log.Error("The ORM service is null");
				throw new ArgumentNullException("ormService");
			}

			if (validationService == null)
			{
				_log.Error("The validation service is null");
				throw new ArgumentNullException("validationService");
			}

			if (deploymentService == null)
			{
				_log.Error("The deployment service is null");
				throw new ArgumentNullException("deploymentService");
			}

			if (registryService == null)
			{
				_log.Error("The registry service is null");
				throw new ArgumentNullException("registryService");
			}

			if (auditService == null)
			{
				_log.Error("The audit service is null");
				throw new ArgumentNullException("auditService");
			}

			_unpackingService = unpackingService;
			_ormService = ormService;
			_validationService = validationService;
			_deploymentService = deploymentService;
			_registryService = registryService;
			_auditService = auditService;
		}

		#endregion

		#region IInstallService implementation

		#region IStateSupport implementation

		public State Current
		{
			get
			{
				_log.Warn("Returning an empty state...");
				return new State();
			}
		}

		/// <summary>
		/// Raised once per installed content by the whole-package Install only. The partial
		/// overload never raises it.
		/// </summary>
		public event EventHandler StateChanged;

		public void Load(State state)
		{
			_log.Warn("Nothing to load...");
		}

		#endregion

		/// <summary>
		/// Installs every content in the order of installPackage.Contents. An exception from any
		/// stage propagates with earlier contents left installed and no failure audit record
		/// written here.
		/// </summary>
		public void Install(string uri, out bool restartRequired, out bool exitRequired)
		{
			_log.Trace("Installing a whole install package. URI: {0}", uri);
			restartRequired = false;

			if (string.IsNullOrEmpty(uri))
			{
				_log.Error("The URI is null or empty");
				throw new ArgumentException("The URI cannot be empty", "uri");
			}

			InstallPackage installPackage;
			// Validation happens before any content is touched, so a rejected package throws with
			// nothing deployed.
			PreInstall(uri, out installPackage);

			// Three progress steps per content (deploy, register, audit).
			Initialize(100d/(installPackage.Contents.Length*3d));
			// Example of the step size set just above: 4 contents give 100 / 12 ≈ 8.33 per step
			// over 12 steps. With no contents the double division yields infinity instead of
			// throwing, and the loop does nothing.
			foreach (Content content in installPackage.Contents)
			{
				InstallContent(installPackage.Id, content);

				if (content is ApplicationContent ||
					content is SwappableFirmwareContent ||
					content is OsContent)
				{
					restartRequired = true;
				}

				if (StateChanged != null)
				{
					StateChanged(this, EventArgs.Empty);
				}
			}

			bool osRestart;
			// Manifest flags are checked after all contents are installed. A reboot step adds to
			// the content-based restart flag, while exitRequired comes only from here.
			FinishInstall(installPackage, out osRestart, out exitRequired);

			if (osRestart)
			{
				restartRequired = true;
			}

			_log.Trace("The install package has been installed");
		}

		public void Install(string uri, IEnumerable<string> contentIds, out bool restartRequired, out bool exitRequired)
		{
			_log.Trace("Installing a part of an install package. URI: {0}", uri);
			restartRequired = false;

			if (string.IsNullOrEmpty(uri))
			{
				_log.Error("The URI is null or empty");
				throw new ArgumentException("The URI cannot be empty", "uri");
			}

			if (contentIds == null)
			{
				_log.Error("The content IDs is null");
				throw new ArgumentNullException("contentIds");
			}

			// An array argument is used as is. Any other sequence is copied once so Contains below
			// can scan it repeatedly.
			string[] contentIdentifiers = contentIds as string[] ?? contentIds.ToArray();
			_log.Trace("Contents to install: {0}", contentIdentifiers.Length);

			InstallPackage installPackage;
			PreInstall(uri, out installPackage);
			            
			// The step size is computed over every content in the package, not only the selected
			// ones.
			Initialize(100d/(installPackage.Contents.Length*3d));
			foreach (Content content in installPackage.Contents)
			{
				// Matching is by exact ID, and IDs on the list that the package does not contain
				// are ignored without error.
				if (!contentIdentifiers.Contains(content.Id))
				{
					_log.Trace("Skipping a content which is not on the list: {0}", content.Id);
					continue;
				}

				InstallContent(installPackage.Id, content);

				if (content is ApplicationContent ||
					content is SwappableFirmwareContent ||
					content is OsContent)
				{
					restartRequired = true;
				}
			}

			bool osRestart;
			FinishInstall(installPackage, out osRestart, out exitRequired);

			if (osRestart)
			{
				restartRequired = true;
			}

			_log.Trace("The install package has been installed");
		}

		#endregion

		#region Auxiliary methods

		private void PreInstall(string uri, out InstallPackage installPackage)
		{
			_log.Trace("Pre-installing the install package");
			_log.Trace("Determinig the install package ID...");
            // Throws UriFormatException for anything that is not an absolute URI, before anything
            // is unpacked.
            var actual = new Uri(uri);
            
			// The file name without extension is the package ID, for example pkg42 for
			// .../pkg42.cmspkg.
			string installPackageId = Path.GetFileNameWithoutExtension(actual.LocalPath);
			_log.Trace("...done: {0}", installPackageId);
            
			_log.Trace("Unpacking...");
			// Unpacks the whole package, unlike the manifest-only unpacking used for analysis.
			_unpackingService.Unpack(installPackageId);
			_log.Trace("...done");
            
			_log.Trace("Instantiating...");
			installPackage = _ormService.Instantiate(installPackageId);
			_log.Trace("...done");
            
			_log.Trace("Validating...");
			if (!_validationService.Validate(installPackage))
			{
				_log.Error("The validating has failed");
				throw new InvalidOperationException(string.Format("Validation has failed for an install package: {0}", installPackage));
			}
			_log.Trace("...done");
			_log.Trace("The install package has been pre-installed");
		}

		private void FinishInstall(InstallPackage installPackage, out bool restartRequired, out bool exitRequired)
		{
			restartRequired = false;
			exitRequired = false;
			_log.Trace("Finishing the installation of the install package");

			// A reboot step takes precedence, so if the manifest holds both a reboot and an exit
			// step, only restartRequired is set.
			if (installPackage.Manifest.InstallSteps.Any(s => s is RebootInstallStep))
			{
				_log.Warn("The manifest contains a Reboot Install Step. Requesting an OS restart...");
				restartRequired = true;
			}
			else if (installPackage.Manifest.InstallSteps.Any(s => s is ExitInstallStep))
			{
				_log.Warn("The manifest contains an Exit Install Step. Requesting an application exit...");
				exitRequired = true;
			}

			_log.Trace("The installation of the install package has been finished");
		}

		private void InstallContent(string installPackageId, Content content)
		{
			_log.Trace("Installing a content");
			_log.Trace("Deploying...");
			// Deploy, register and audit run in this fixed order, each followed by a progress
			// update. If deploying throws, the content is neither registered nor audited.
			_deploymentService.Install(installPackageId, content);
            AddProgressOfStep(100);
            NextStep();
			_log.Trace("...done");
			_log.Trace("Registering...");
			_registryService.Register(content);
            AddProgressOfStep(100);
            NextStep();
			_log.Trace("...done");
			_log.Trace("Auditing...");
			// The audit is written only after registration succeeds, stamped with the current
			// local time.
			_auditService.AddRecord(DateTime.Now, content.Id, OperationType.Install, OperationResult.Success, null);
            AddProgressOfStep(100);
            NextStep();
			_log.Trace("...done");
			_log.Trace("The content has been installed");
		}

		#endregion
	}
}
