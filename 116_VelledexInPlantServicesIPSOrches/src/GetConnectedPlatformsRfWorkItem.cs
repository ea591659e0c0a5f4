/*
 * Gathers registration files for platforms, starting with any files the caller already supplied.
 * If the caller gave no platform IDs, the IDs are found through the connection service, which
 * keeps only platforms with a USB connection. For each ID, the platform registration service
 * generates a file while a timeout runs in parallel. Each file that succeeds in time is saved as
 * XML named by its serial number and added to the result. Progress from generation is passed on to
 * the orchestrator through ReportWorkItemProgress. Failures for one platform are only logged, so
 * the result still reports Success.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Helpers;
using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.Services.IPS.ConnectionService.Common;
using Velledex.InPlant.Services.IPS.ConnectionService.Interface;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
using Velledex.InPlant.Services.Platform.PlatformRegistrationService;
using Velledex.InPlant.Services.Platform.PlatformRegistrationService.Interface;
using Velledex.InPlant.Services.Platform.PlatformServiceManager.Interface;
using Unity;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    public class GetConnectedPlatformsRfWorkItem : OrchestratorWorkItemBase
    {
        public GetConnectedPlatformsRfWorkItem(IUnityContainer container, ILogger logger) : base(container, logger)
        {
        }

        /// <summary>
        /// The specifier is cast straight to GetConnectedPlatformsRfWorkItemSpecifier, so a
        /// specifier of any other type throws InvalidCastException before any work starts.
        /// </summary>
        public override async Task<OrchestratorWorkItemResultBase> ProcessAsync(OrchestratorWorkItemSpecifierBase specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            return await ProcessInternalAsync((GetConnectedPlatformsRfWorkItemSpecifier)specifier, userContext, cancellationToken, progress);
        }

        private async Task<OrchestratorWorkItemResultBase> ProcessInternalAsync(GetConnectedPlatformsRfWorkItemSpecifier specifier,
                                                                                object userContext,
                                                                                CancellationToken cancellationToken,
                                                                                IProgress<OrchestratorProgressInfo> progress)
        {
            // This is required for the Orchestrator to report progress information on this workitem back
            // through the service host to the client.
            await Task.Delay(0, cancellationToken);
            // Stored before any generation starts, so that ReportWorkItemProgress, which runs from
            // the generation progress callbacks, can reach the caller's progress sink.
            WorkItemProgress = progress;
            cancellationToken.ThrowIfCancellationRequested();
            
            // The result is the caller-supplied files plus the newly generated ones; when the
            // caller passes null, only generated files are returned.
            var allRegistrationFiles = new List<RegistrationFile>();

            if (specifier.RegistrationFiles != null)
            {
                // A copy is taken so the Add calls below do not write into the specifier's array.
                allRegistrationFiles = specifier.RegistrationFiles.ToList();
            }

            try
            {
                // Discovery runs only for an empty ID list; a non-empty list is used as given,
                // even if some of those platforms are not connected.
                if (specifier.ConnectedPlatformIds.Count() == 0)
                {
                    // if ConnectedPlatformIds is empty, then the work-item uses its own method of 
                    // finding connected USB platforms.

                    var connectionService = Container.Resolve<IConnectionService>();
                    var connectedPlatforms = connectionService.GetConnectedPlatformsAsync().ToList();

                    var usbConnectedPlatforms = new List<string>();
                    // For example, a platform whose connection types include Usb and one other
                    // type counts one USB connection and is kept; a platform with no Usb entry is
                    // dropped.
                    foreach (var connection in connectedPlatforms)
                    {
                        var usbConnections = 0;
                        foreach (var connectionType in connection.ConnectionTypes)
                        {
                            if (connectionType == ConnectionType.Usb)
                            {
                                usbConnections++;
                            }
                        }           
                        if (usbConnections > 0)
                        {
                            usbConnectedPlatforms.Add(connection.PlatformIdentifier.Id);
                        }
                    }

                    // This overwrites the caller's specifier, so the loop below works on the
                    // discovered IDs.
                    specifier.ConnectedPlatformIds = usbConnectedPlatforms.ToArray();
                }
            }
            catch (Exception)
            {
                // A discovery failure is logged without exception details, and processing goes on
                // with whatever ConnectedPlatformIds holds at that point.
                Logger.Log(new LogEntry("Error getting USB connected platforms:"));
            }

            var psm = Container.Resolve<IPlatformServiceManager>();
            var regService = psm.ResolvePlatformRegistrationService();
            
            // Platforms are handled one at a time, and each has its own try block, so one
            // platform's failure does not stop the others.
            foreach (var platformId in specifier.ConnectedPlatformIds.ToList())
            {
                try
                {                                   
                    var regTask = regService.GenerateRegistrationFileAsync(
                        new PlatformRegistrationServiceSpecifier { PlatformId = platformId },
                        cancellationToken,
                        new Progress<RegistrationProgressResult>(ReportWorkItemProgress));

                    // The timeout uses the same token, so cancellation ends this delay as
                    // cancelled, and the platform is then treated like a timeout.
                    var timeoutTask = Task.Delay(OrchestratorConstants.Timeout.InstallBaseRequestTimeout, cancellationToken);

                    // Result is read only after regTask has won the race, so it does not block. If
                    // the timeout finishes first, or generation reports failure, the platform is
                    // skipped without a log entry.
                    if (await Task.WhenAny(regTask, timeoutTask) == regTask &&
                        regTask.Result.IsSuccessful)
                    {
                        var registrationFile = (RegistrationFile)regTask.Result.RegistrationFile;

                        // Files are named by serial number, so two platforms with the same serial
                        // write to one path and the last write wins.
                        var destination = Path.Combine(OrchestratorConstants.Repositories.IpsRegistrationFile,
                            $"{registrationFile.SystemAttributes.SerialNumber}.xml");

                        XmlToolkit.ConvertObjectToXmlAndSaveToFile(registrationFile, destination);

                        // A file is added only after it has been saved; if saving throws, the file
                        // is left out and the error is logged below.
                        allRegistrationFiles.Add(registrationFile);
                    }
                }
                catch (Exception)
                {
                    // Only the platform ID is logged, not the exception.
                    Logger.Log(new LogEntry($"Error getting RF:{platformId}"));
                }
            }

            // Status is Success whether or not every platform produced a file; callers can tell
            // which ones failed only by which files are missing.
            var workordersFinalResult = new GetConnectedPlatformsRfWorkItemResult()
            {
                Status = new Status(null, StatusType.Success),
                RegistrationFiles = allRegistrationFiles.ToArray()
            };

            return workordersFinalResult;
        }

        /// <summary>
        /// Turns registration progress into orchestrator progress, tagged with the request ID and
        /// this work item's name; nothing happens when no sink was supplied.
        /// </summary>
        private void ReportWorkItemProgress(RegistrationProgressResult obj)
        {
            if (WorkItemProgress != null)
            {
                WorkItemProgress.Report(new OrchestratorProgressInfo(ServiceRequestId, "GetConnectedPlatformsRfWorkItem", obj.PercentCompletedValue));
            }
        }
    }
}
