/*
 * Fetches the registration files that a Dordanor sender reports as locally held and merges them
 * with the files the caller already has cached. ProcessAsync casts the specifier and hands off to
 * ProcessInternalAsync, which stores the progress sink, sends one CheckLocalContents request, and
 * keeps the response status and files. Each caller file then replaces a Dordanor file with the
 * same SystemId if its timestamp is the same or later, or is appended if no Dordanor file has that
 * id. ReportWorkItemProgress relays the sender's percentages to the sink stored at the start of
 * the run.
 */
namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    using System;
    using Velledex.InPlant.Common.DataTransferObjects;
    using Velledex.InPlant.Common.Logging.Interfaces;
    using Velledex.InPlant.Common.Helpers;
    using Velledex.InPlant.Common.Status;
    using Velledex.InPlant.InformationModel.Platform;
    using Velledex.InPlant.Services.IPS.ConnectionService.Common;
    using Velledex.InPlant.Services.IPS.Orchestrator.Common;
    using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
    using Velledex.InPlant.Services.Platform.PlatformRegistrationService;
    using Unity;
    using System.Collections.Generic;
    using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
    using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using PlatformInformation = Velledex.InPlant.InformationModel.Platform.PlatformInformation;

    public class GetCachedPlatformsRfWorkItem : OrchestratorWorkItemBase
    {
        public GetCachedPlatformsRfWorkItem(IUnityContainer container, ILogger logger)
            : base(container, logger)
        {
        }

        public override async Task<OrchestratorWorkItemResultBase> ProcessAsync(OrchestratorWorkItemSpecifierBase specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            // The cast throws InvalidCastException if the orchestrator passes a specifier of any
            // other type.
            return await this.ProcessInternalAsync((GetCachedPlatformsRfWorkItemSpecifier)specifier, userContext, cancellationToken, progress);
        }

        private async Task<OrchestratorWorkItemResultBase> ProcessInternalAsync(GetCachedPlatformsRfWorkItemSpecifier specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            // Stored before the request is sent, so that ReportWorkItemProgress, which the sender
            // calls back during the request, reports to this run's sink.
            this.WorkItemProgress = progress;

            cancellationToken.ThrowIfCancellationRequested();

            var dordanorSender = this.Container.Resolve<IDordanorRequestSender>();

            // The request asks for the contents of the registration-file repository with an empty
            // serial number, not for one platform.
            var dordanorRequestSpecifier = new DordanorCheckUpdatesRequestSpecifier
            {
                Header = new DordanorRequestHeader
                {
                    RequestId = Guid.NewGuid(),
                    RequestType = DordanorRequestType.CheckLocalContents,
                    AuthenticationCredentials = OrchestratorMapper.MapUserContextToDordanorAuthenticationCredentials(userContext),
                    IsResposeRequired = true,
                    TimeStamp = DateTime.Now
                },
                Payload = new DordanorCheckUpdatesRequestPayload
                {
                    InstallBase = new RegistrationInformation
                    {
                        PlatformInformation = new PlatformInformation
                        {
                            SerialNumber = string.Empty
                        }
                    },
                    ContentSourceLocation = OrchestratorConstants.Repositories.IpsRegistrationFile
                }
            };

            var dordanorResponse = await dordanorSender.ProcessRequest(dordanorRequestSpecifier, cancellationToken, new Progress<DordanorRequestProgress>(this.ReportWorkItemProgress));
            // Used only when the response has no status; a response status replaces it, whether or
            // not that status is a success.
            var status = new Status(null, StatusType.Completed, true);
            var dordanorRegistrationFiles = new List<RegistrationFile>();
            var dordanorStatuses = new List<Status>();

            // A response without a status is treated as having no files, even if it carries a
            // payload.
            if (dordanorResponse.Status != null)
            {
                dordanorStatuses.Add(dordanorResponse.Status);
                status = dordanorResponse.Status;

                if (dordanorResponse.Payload != null)
                {
                    var payload = (DordanorCheckUpdatesResponsePayload)dordanorResponse.Payload;
                    var registrationFiles = payload.RegistrationFile;

                    if (registrationFiles.Count > 0)
                    {
                        dordanorRegistrationFiles.AddRange(registrationFiles);
                    }
                }
            }

            // Working copy that is edited during the merge, while dordanorRegistrationFiles stays
            // unchanged for the SystemId lookups.
            var registrationFilesInDordanor = new List<RegistrationFile>();
            registrationFilesInDordanor.AddRange(dordanorRegistrationFiles);

            if (specifier.RegistrationFiles != null)
            {
                foreach (var cRf in specifier.RegistrationFiles)
                {
                    // SingleOrDefault throws InvalidOperationException if the Dordanor list holds
                    // two files with this SystemId.
                    var result = dordanorRegistrationFiles.SingleOrDefault(r => r.SystemId == cRf.SystemId);

                    if (result != null)
                    {
                        var dordanorTime = Convert.ToDateTime(result.TimeStamp);
                        var cTime = Convert.ToDateTime(cRf.TimeStamp);

                        // On equal timestamps the caller's file wins. For example, Dordanor A at
                        // 10:00 and cached A at 10:05 leave the cached A, which moves to the end
                        // of the list.
                        if (cTime.CompareTo(dordanorTime) >= 0)
                        {
                            registrationFilesInDordanor.Remove(result);
                            registrationFilesInDordanor.Add(cRf);
                        }
                    }
                    else
                    {
                        // Caller files whose SystemId Dordanor lacks are kept, so the result is
                        // the union of both sources.
                        registrationFilesInDordanor.Add(cRf);
                    }
                }
            }

            return new GetCachedPlatformsRfWorkItemResult
            {
                Status = status,
                RegistrationFiles = registrationFilesInDordanor.ToArray()
            };
        }

        /// <summary>
        /// Forwards each sender progress value as this work item's progress, tagged with the
        /// service request id; nothing is reported when no sink was given.
        /// </summary>
        private void ReportWorkItemProgress(DordanorRequestProgress obj)
        {
            if (this.WorkItemProgress != null)
            {
                this.WorkItemProgress.Report(new OrchestratorProgressInfo(ServiceRequestId, "ViewLocalContentsWorkItem", obj.PercentCompletedValue));
            }
        }
    }
}
