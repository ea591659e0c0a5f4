using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Helpers;
using Velledex.InPlant.Services.Platform.PlatformDataTransferService.Interface;
using Velledex.InPlant.Services.Platform.PlatformRegistrationService;
using Velledex.InPlant.Services.Platform.PlatformRegistrationService.Interface;
using Velledex.InPlant.Services.Platform.PlatformUpdateService;
using Velledex.InPlant.Services.Platform.PlatformUpdateService.Interface;
using Velledex.InPlant.Services.Platform.Upgrade;
using RegistrationFile = Velledex.InPlant.Common.DataTransferObjects.RegistrationFile;

namespace PlatformServiceManager.Dragon
{
    /// <summary>
    /// Runs the registration, install, update and uninstall services over the platform's upgrade
    /// requests: each call sends one request to the platform's upgrade receiver and turns its
    /// answer, and the registration file the platform sends back, into the service's result. The
    /// packages to install are on the platform already: the data transfer service the manager
    /// shares with this adapter has sent them there.
    /// </summary>
    internal class DragonServiceAdapter : IPlatformRegistrationService, IInstallService, IUpdateService, IUninstallService
    {
        private readonly IDragonService _dragonService;
        private readonly IPlatformDataTransferService _dataTransferService;

        public DragonServiceAdapter(IDragonService dragonService, IPlatformDataTransferService dataTransferService)
        {
            if (dragonService == null)
                throw new ArgumentNullException("dragonService");

            _dragonService = dragonService;
            _dataTransferService = dataTransferService;
        }

        public Task<PlatformRegistrationServiceResult> GenerateRegistrationFileAsync(PlatformRegistrationServiceSpecifierBase specifier,
            CancellationToken cancellationToken, IProgress<RegistrationProgressResult> progress)
        {
            return Run(cancellationToken, () =>
            {
                var upgradeResult = _dragonService.GenerateRegistrationFile(UpgradeSpecifierBuilder.BuildBrowse(specifier.PlatformId),
                    p => Report(progress, new RegistrationProgressResult { PercentCompletedValue = p.Percentage, State = (PlatformRegistrationServiceState)p.State }));
                return new PlatformRegistrationServiceResult
                {
                    RegistrationFile = ToRegistrationFile(upgradeResult),
                    ExceptionMessage = upgradeResult.ExceptionMessage,
                    ExceptionType = upgradeResult.ExceptionTypeName,
                    IsSuccessful = upgradeResult.Status.IsSuccessful
                };
            });
        }

        public Task<InstallServiceResult> InstallAsync(InstallServiceSpecifier installServiceSpecifier, CancellationToken cancellationToken,
            IProgress<InstallProgressResult> progress)
        {
            return Run(cancellationToken, () =>
            {
                var upgradeResult = _dragonService.Install(
                    UpgradeSpecifierBuilder.BuildInstall(installServiceSpecifier.PlatformId, PackageNames(installServiceSpecifier.Contents)),
                    p => Report(progress, new InstallProgressResult { PercentCompletedValue = p.Percentage, State = (InstallProgressState)p.State }));
                return new InstallServiceResult
                {
                    PlatformId = installServiceSpecifier.PlatformId,
                    RegistrationFile = ToRegistrationFile(upgradeResult),
                    ExceptionMessage = upgradeResult.ExceptionMessage,
                    ExceptionType = upgradeResult.ExceptionTypeName,
                    IsSuccessful = upgradeResult.Status.IsSuccessful
                };
            });
        }

        public Task<UpdateServiceResult> UpdateAsync(UpdateServiceSpecifier updateServiceSpecifier, CancellationToken cancellationToken,
            IProgress<UpdateProgressResult> progress)
        {
            return Run(cancellationToken, () =>
            {
                var upgradeResult = _dragonService.Update(
                    UpgradeSpecifierBuilder.BuildUpdate(updateServiceSpecifier.PlatformId, PackageNames(updateServiceSpecifier.Contents)),
                    p => Report(progress, new UpdateProgressResult { PercentCompletedValue = p.Percentage, State = (UpdateProgressState)p.State }));
                return new UpdateServiceResult
                {
                    PlatformId = updateServiceSpecifier.PlatformId,
                    RegistrationFile = ToRegistrationFile(upgradeResult),
                    ExceptionMessage = upgradeResult.ExceptionMessage,
                    ExceptionType = upgradeResult.ExceptionTypeName,
                    IsSuccessful = upgradeResult.Status.IsSuccessful
                };
            });
        }

        public Task<UninstallServiceResult> UninstallAsync(UninstallServiceSpecifier specifier, CancellationToken cancellationToken,
            IProgress<UninstallProgressResult> progress)
        {
            return Run(cancellationToken, () =>
            {
                // The platform uninstalls by content id.
                var upgradeResult = _dragonService.Uninstall(
                    UpgradeSpecifierBuilder.BuildUninstall(specifier.PlatformId, specifier.Contents.Select(c => c.Id).ToArray()),
                    p => Report(progress, new UninstallProgressResult { PercentCompletedValue = p.Percentage, State = (UninstallProgressState)p.State }));
                return new UninstallServiceResult
                {
                    PlatformId = specifier.PlatformId,
                    RegistrationFile = ToRegistrationFile(upgradeResult),
                    ExceptionMessage = upgradeResult.ExceptionMessage,
                    ExceptionType = upgradeResult.ExceptionTypeName,
                    IsSuccessful = upgradeResult.Status.IsSuccessful
                };
            });
        }

        /// <summary>
        /// An upgrade request, once sent, runs to its end on the platform: it cannot be called back.
        /// </summary>
        public Task CancelInstallAsync(CancellationToken cancellationToken)
        {
            throw new NotSupportedException("An install request sent to the platform cannot be cancelled");
        }

        public Task CancelUpdateAsync(CancellationToken cancellationToken)
        {
            throw new NotSupportedException("An update request sent to the platform cannot be cancelled");
        }

        public void Dispose()
        {
            var disposable = _dragonService as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }

        /// <summary>
        /// The requests block until the platform answers, so each runs on its own task; a token
        /// cancelled before the request is sent cancels the task.
        /// </summary>
        private static Task<T> Run<T>(CancellationToken cancellationToken, Func<T> request)
        {
            return Task.Factory.StartNew(() =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                return request();
            }, cancellationToken, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        /// <summary>
        /// The platform's receiver looks for each package by its file name in its repository.
        /// </summary>
        private static string[] PackageNames(IEnumerable<Content> contents)
        {
            return contents.Select(c => Path.GetFileName(c.Location)).ToArray();
        }

        private static RegistrationFile ToRegistrationFile(UpgradeResult upgradeResult)
        {
            return string.IsNullOrEmpty(upgradeResult.RegistrationFile)
                ? null
                : XmlToolkit.ConvertXmlToObject<RegistrationFile>(upgradeResult.RegistrationFile);
        }

        /// <summary>
        /// The progress states of every service list the upgrade states in the same order.
        /// </summary>
        private static void Report<T>(IProgress<T> progress, T value)
        {
            if (progress != null)
            {
                progress.Report(value);
            }
        }
    }
}
