/*
 * Builds the PC upgrade object graph for a shell. It first reads folder paths and an override flag
 * from the registry into a ShellSettings. When updating, it then picks related-process info by
 * matching the package file name. Finally it wires the repositories, the middle services and the
 * top services from the bottom up, so each layer receives objects built before it. The only
 * results are the update logic, the uninstall logic and the user interaction object, all handed
 * back through out parameters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.Dragon.Utility.Settings;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using Velledex.InPlant.Services.Platform.Upgrade.Common;
using Velledex.InPlant.Services.Platform.Upgrade.RelatedProcesses;
using Velledex.InPlant.Services.Platform.Upgrade.Settings;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Middle;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Repository;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Top;

namespace Velledex.InPlant.Services.Platform.Upgrade
{
    /// <summary>
    /// A bootstrapper to configure and bootstrap a shell (command-line tool or test client) to enable the 
    /// upgrade service.
    /// </summary>
    internal class UpgradeShellBootstrapper
    {
        /// <summary>
        /// Settings are read under the PC Edition identifier, so the registry values must live in
        /// that section.
        /// </summary>
        private const string UpgradeServiceId = UpgradeService.PcId;
        /// <summary>
        /// Each of these names is used both as the registry key to read and as the key stored in
        /// ShellSettings, so renaming one changes both lookups.
        /// </summary>
        public const string IncomingFolder = "IncomingFolder";
        public const string TempFolder = "TempFolder";
        public const string ContentsFolder = "ContentsFolder";
        public const string AuditFolder = "AuditFolder";
        public const string UnloadFilesFolder = "UnloadFilesFolder";
        public const string OverrideMode = "OverrideMode";
        private readonly ILog _log;

        internal UpgradeShellBootstrapper()
        {
            _log = LogManager.Logger;
        }

        /// <summary>
        /// uriPath is parsed only when isUpdating is true; otherwise it is never touched.
        /// </summary>
        internal void Bootstrap(
            out IUpdateLogic updateLogic, 
            out IUninstallLogic uninstallLogic,
            out IUserInteraction userInteraction,
            bool isUpdating,
            string uriPath)
        {
            var settings = new ShellSettings();
            // The registry reader is disposed when this block ends, so every value must be read
            // and added to settings inside it.
            using (var baseSettings = new RegistrySettings(RegistrySettings.RootPath, false))
            {
                // Folder paths may contain environment variables, which are expanded before
                // storage; a value such as %TEMP%\Upgrade becomes the real temp directory path.
                var incomingFolder =
                    EnvironmentExtensions.ExpandEnvironmentVariables(baseSettings.ReadValue<string>(
                        UpgradeServiceId, IncomingFolder));
                var tempFolder =
                    EnvironmentExtensions.ExpandEnvironmentVariables(baseSettings.ReadValue<string>(
                        UpgradeServiceId, TempFolder));
                var contentsFolder =
                    EnvironmentExtensions.ExpandEnvironmentVariables(baseSettings.ReadValue<string>(
                        UpgradeServiceId, ContentsFolder));
                var auditFolder =
                    EnvironmentExtensions.ExpandEnvironmentVariables(baseSettings.ReadValue<string>(
                        UpgradeServiceId, AuditFolder));
                var unloadFilesFolder =
                    EnvironmentExtensions.ExpandEnvironmentVariables(baseSettings.ReadValue<string>(
                        UpgradeServiceId, UnloadFilesFolder));
                // The override flag is stored as read, with no expansion.
                var overrideMode = baseSettings.ReadValue<bool>(UpgradeServiceId, OverrideMode);

                settings.AddValue(IncomingFolder, incomingFolder);
                settings.AddValue(TempFolder, tempFolder);
                settings.AddValue(ContentsFolder, contentsFolder);
                settings.AddValue(AuditFolder, auditFolder);
                settings.AddValue(UnloadFilesFolder, unloadFilesFolder);
                settings.AddValue(OverrideMode, overrideMode);
            }

            // Stays null unless an update finds a matching entry, and the application repository
            // then receives null.
            Services.Repository.RelatedProcessesInfo relatedProcessesInfo = null;

            if (isUpdating)
            {
                var relatedProcessesProvider = new RelatedProcessesProvider();
                // A deserialization failure is only logged, so bootstrapping continues with
                // whatever map the provider then holds.
                try
                {
                    relatedProcessesProvider.DeserializeInfo();
                }
                catch (InvalidOperationException)
                {
                    _log.Error("Error during serialization related processes info from resource file");
                }
                IDictionary<string, Services.Repository.RelatedProcessesInfo> processesInfoMap =
                    relatedProcessesProvider.RelatedProcessesInfoMap;
                var uri = new Uri(uriPath);
                string filename = Path.GetFileName(uri.LocalPath);

                // The first key contained in the file name wins, and the match is case-sensitive.
                // For example, key "Tool" matches "Tool_Setup.cab". If several keys match, the
                // enumeration order decides.
                foreach (var processesInfo in processesInfoMap)
                {
                    if (filename.Contains(processesInfo.Key))
                    {
                        relatedProcessesInfo = processesInfo.Value;
                        break;
                    }
                }
            }

            // Repositories are built first because ContentRepository receives the application,
            // common and OS repositories, and the services below receive these repositories.
            IApplicationContentRepository applicationContentRepository =
                new ApplicationContentRepositoryPc(settings, relatedProcessesInfo);
            ICommonContentRepository commonContentRepository = new CommonContentRepositoryMock();
            IOsContentRepository osContentRepository = new OsContentRepositoryPc(settings);
            IContentRepository contentRepository = new ContentRepository(applicationContentRepository, 
                commonContentRepository, osContentRepository);
            ITemporaryFileRepository temporaryFileRepository = new TemporaryRepository(settings);
            IContentRegistry contentRegistry = new ContentRegistryPc(settings);
            IAuditRepository auditRepository = new AuditRepositoryMock(settings);

            // The unpacking, ORM, validation and deployment services all receive the same
            // temporary repository instance.
            IUnpackingService unpackingService = new UnpackingService(temporaryFileRepository);
            IOrmService ormService = new OrmCmsService(temporaryFileRepository);
            IValidationService validationService = new ValidationService(temporaryFileRepository, settings);
            IDeploymentService deploymentService = new DeploymentService(contentRepository, 
                temporaryFileRepository);
            IRegistryService registryService = new RegistryService(contentRegistry, null);
            IAuditService auditService = new AuditService(auditRepository);

            IInstallPackageAnalysisService installPackageAnalysisService =
                new InstallPackageAnalysisService(unpackingService, ormService);
            IBrowseService browseService = new BrowseService(registryService);
            IDeleteService deleteService = new DeleteService(deploymentService, registryService, auditService);
            // The install service combines unpacking, ORM, validation, deployment, registry and
            // audit; the update service below then builds on browse, install and delete.
            IInstallService installService = new NoTransferUriInstallService(unpackingService, ormService, 
                validationService, deploymentService, registryService, auditService);
            // userInteraction is assigned before UpdateLogic is built because UpdateLogic takes
            // it, and the same instance is returned to the caller.
            userInteraction = new UserInteractionMock();
            IUpdateService updateService = new NoBackupUriUpdateService(browseService, installService,
                deleteService);

            updateLogic = new UpdateLogic(installPackageAnalysisService, updateService, userInteraction);
            // Uninstall logic uses only the delete service, the same instance that the update
            // service was given.
            uninstallLogic = new UninstallLogic(deleteService);
        }
    }
}
