/*
 * Fetches a platform's registration file from the platform registration service, waits only up to
 * a fixed timeout, and saves a successful result as XML named after the platform's serial number.
 * A default registration file is built first and is replaced only when the service completes in
 * time and succeeds. Progress from the service is forwarded through the WorkItemProgress field,
 * which ProcessInternalAsync sets before the service call starts. The returned result always
 * carries whichever file was reached, even after a timeout or exception.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.DataTransferObjects.Types;
using Velledex.InPlant.Common.Helpers;
using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.InformationModel.Platform;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel;
using Velledex.InPlant.Services.IPS.ConnectionService.Common;
using Velledex.InPlant.Services.IPS.ConnectionService.Interface;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
using Velledex.InPlant.Services.IPS.PackageTranscriberService.Interface;
using Velledex.InPlant.Services.Platform.PlatformRegistrationService;
using Velledex.InPlant.Services.Platform.PlatformRegistrationService.Interface;
using Velledex.InPlant.Services.Platform.PlatformServiceManager.Interface;
using Unity;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    public class GetPlatformRegistrationFileWorkItem : OrchestratorWorkItemBase
    {
        private ILogger _logger;

        public GetPlatformRegistrationFileWorkItem(IUnityContainer container, ILogger logger) : base(container, logger)
        {
            _logger = logger;
        }

        public override async Task<OrchestratorWorkItemResultBase> ProcessAsync(OrchestratorWorkItemSpecifierBase specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            // The cast throws InvalidCastException if a specifier of any other type is passed.
            return await ProcessInternalAsync((GetPlatformRegistrationFileWorkItemSpecifier)specifier, userContext, cancellationToken, progress);
        }

        private async Task<OrchestratorWorkItemResultBase> ProcessInternalAsync(GetPlatformRegistrationFileWorkItemSpecifier specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            // Stored so that ReportWorkItemProgress, which runs as the service's progress
            // callback, can reach the caller's reporter.
            WorkItemProgress = progress;

            var pServiceMgr = Container.Resolve<IPlatformServiceManager>();
            var pRegistrationSvc = pServiceMgr.ResolvePlatformRegistrationService();

            var pId = specifier.PlatformId;
            // A null type becomes empty so the ToLower call below cannot throw.
            var pType = specifier.PlatformType ?? string.Empty;
            // The comparison ignores case, so both "pc" and "PC" use the id itself as the serial.
            // Every other type resolves the serial from the id.
            var pSerial = pType.ToLower() == "PC".ToLower()
                ? pId
                : OrchestratorWorkItemHelper.ResolveToSerialNumber(specifier.PlatformId);

            _logger.Log(new LogEntry($"Getting {pId} information"));
            // Starting from a default file means a timeout, an unsuccessful reply or an exception
            // still returns a usable file.
            var regFileResult = OrchestratorWorkItemHelper.BuildDefaultRegistrationFile(pId, pType);

            try
            {
                var specifierToUse = new PlatformRegistrationServiceSpecifier
                {
                    PlatformId = pId
                };

                var registrationTask = pRegistrationSvc.GenerateRegistrationFileAsync(specifierToUse, cancellationToken, new Progress<RegistrationProgressResult>(ReportWorkItemProgress));
                int timeOutInMs = OrchestratorConstants.Timeout.InstallBaseRequestTimeout;
                // If the token is cancelled, the delay task ends first as cancelled, so this takes
                // the timeout branch instead of throwing. The registration task is not awaited
                // further in that branch.
                if ((await Task.WhenAny(registrationTask, Task.Delay(timeOutInMs, cancellationToken))) == registrationTask)
                {
                    // Reading Result here never blocks because the task has already completed. A faulted
                    // task throws an AggregateException, which the catch below logs as its innermost
                    // message.
                    if (registrationTask.Result.IsSuccessful && registrationTask.Result.RegistrationFile != null)
                    {
                        // From here on the service's file is the one returned, even if the steps
                        // below throw before it is saved.
                        regFileResult = registrationTask.Result.RegistrationFile;

                        // Contains is case-sensitive. An application with a null Id throws here,
                        // so the catch runs and the file is returned without being saved.
                        regFileResult.Software
                            .Applications
                            .Where(c => c.Id.Contains("TREXSUST") || c.Id.Contains("TREXSUPR"))
                            .ToList()
                            .ForEach(c => c.Type = ContentType.PlatformContent);

                        // The file is named after the serial, not the id, so a non-PC platform is
                        // stored as "<resolved serial>.xml".
                        var savePath = Path.Combine(OrchestratorConstants.Repositories.IpsRegistrationFile, $"{pSerial}.xml");
                        XmlToolkit.ConvertObjectToXmlAndSaveToFile(regFileResult, savePath);
                    }
                }
                else
                {
                    _logger.Log(new LogEntry($"Unable to get {pSerial} information in time"));
                }
            }
            catch (Exception e)
            {
                // GetBaseException unwraps an AggregateException from reading Result, so the log
                // shows the underlying cause.
                _logger.Log(new LogEntry(e.GetBaseException().Message, TraceEventType.Error));
            }

            // This runs on every path after the try block.
            var result = new GetPlatformRegistrationFileWorkItemResult
            {
                Status = new Status("TimeoutException", StatusType.Warn, true),
                RegistrationFile = regFileResult
            };
            return result;
        }

        /// <summary>
        /// Converts the service's percentage into orchestrator progress tagged with this request's
        /// id. The null check covers callers that passed no progress reporter.
        /// </summary>
        private void ReportWorkItemProgress(RegistrationProgressResult obj)
        {
            if (null != WorkItemProgress)
            {
                WorkItemProgress.Report(new OrchestratorProgressInfo(ServiceRequestId, "GetPlatformRegistrationFileWorkItem", obj.PercentCompletedValue));
            }
        }
    }

    public class GetPlatformRegistrationFileWorkItemSpecifier : OrchestratorWorkItemSpecifierBase
    {
        private ConnectionType _platformConnectionType;
        public string PlatformId { get; set; }
        public string PlatformType { get; set; }
        /// <summary>
        /// Not read by this work item.
        /// </summary>
        public ConnectionType PlatformConnectionType { get { return _platformConnectionType; } set { _platformConnectionType = value; } }
    }
}
