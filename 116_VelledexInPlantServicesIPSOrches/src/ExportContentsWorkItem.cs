using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
using Unity;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    /// <summary>
    /// Export step of the orchestrator: sends the selected contents and registration files to the
    /// DORDANOR service and returns what it gives back.
    /// </summary>
    public class ExportContentsWorkItem : OrchestratorWorkItemBase
    {
        public ExportContentsWorkItem(IUnityContainer container, ILogger logger)
            : base(container, logger)
        { }

        public override async Task<OrchestratorWorkItemResultBase> ProcessAsync(OrchestratorWorkItemSpecifierBase specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            // The cast throws InvalidCastException if a specifier of another type is passed in.
            return await this.ProcessInternalAsync((ExportContentsWorkItemSpecifier)specifier, userContext, cancellationToken, progress);
        }

        private async Task<OrchestratorWorkItemResultBase> ProcessInternalAsync(ExportContentsWorkItemSpecifier specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            // Stored so that ReportWorkItemProgress can forward DORDANOR progress, since that callback
            // gets only the DORDANOR progress object.
            WorkItemProgress = progress;
            cancellationToken.ThrowIfCancellationRequested();

            var dordanor = this.Container.Resolve<IDordanorRequestSender>();
            // The result carries this success status unless DORDANOR returns a status, which then
            // replaces it; statuses is never returned.
            var requestStatus = new Status(null, StatusType.Success, true);
            var statuses = new List<Status>();

            // Set install base to post to DORDANOR Service
            var installBase = new Velledex.InPlant.InformationModel.Platform.RegistrationInformation
            {
                PlatformInformation = new Velledex.InPlant.InformationModel.Platform.PlatformInformation
                {
                    SerialNumber = string.Empty
                },
                Contents = OrchestratorMapper.MapContentsToContentIms(specifier.Contents.ToList()) // Map to Content Information Model
            };

            // Asks the service for the install-base contents, to be placed at the target location,
            // and sends the registration files with them.
            IDordanorRequestSpecifier dordanorRequestSpecifier = new DordanorGetContentRequestSpecifier
            {
                Header = new DordanorRequestHeader
                {
                    RequestId = Guid.NewGuid(),
                    RequestType = DordanorRequestType.GetAssetRequest,
                    AuthenticationCredentials = OrchestratorMapper.MapUserContextToDordanorAuthenticationCredentials(userContext),
                    IsResposeRequired = true,
                    TimeStamp = DateTime.Now
                },
                Payload = new DordanorGetContentRequestPayload
                {
                    InstallBase = installBase,
                    TargetLocation = specifier.ContentTargetLocation,
                    RegistrationFile = specifier.RegistrationFiles.ToList()
                }
            };

            // Send request
            var dordanorResponse = await dordanor.ProcessRequest(dordanorRequestSpecifier, cancellationToken, new Progress<DordanorRequestProgress>(ReportWorkItemProgress));

            var contents = new List<Content>();
            var files = new List<RegistrationFile>();

            // With no status, nothing from the response is read and the result holds empty arrays.
            if (dordanorResponse.Status != null)
            {
                statuses.Add(dordanorResponse.Status);
                requestStatus = dordanorResponse.Status;

                if (dordanorResponse.Payload != null)
                {
                    // Map contents and add to results
                    if (dordanorResponse.Payload.InstallBase.Contents.Count > 0)
                    {
                        // Only the Contents count is checked before this point, so an InstallBase
                        // of null would throw a NullReferenceException.
                        contents.AddRange(OrchestratorMapper.MapContentImsToContents(dordanorResponse.Payload.InstallBase.Contents));

                        foreach (var content in contents)
                        {
                            // The target device is the name of the folder holding the file, e.g.
                            // "C:\\Export\\PLC01\\fw.bin" gives "PLC01".
                            content.TargetedPlatformId = System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(content.Location));
                            // The file system's creation time in the short "g" format of the
                            // current culture; if the file is missing, this is the 1601
                            // placeholder time rather than an exception.
                            content.DownloadedDateTime = System.IO.File.GetCreationTime(content.Location).ToString("g");
                        }
                    }

                    // Add registration files to results
                    var payloadFiles = ((DordanorGetContentResponsePayload)dordanorResponse.Payload).RegistrationFile;
                    if (payloadFiles.Count > 0 && payloadFiles.Count > 0)
                    {
                        // The payload is cast here, so a response that is not an
                        // DordanorGetContentResponsePayload throws InvalidCastException.
                        files.AddRange(((DordanorGetContentResponsePayload)dordanorResponse.Payload).RegistrationFile);
                    }
                }
            }

            return new ExportContentsWorkItemResult
            {
                Status = requestStatus,
                Contents = contents.ToArray(),
                RegistrationFiles = files.ToArray()
            };
        }

        /// <summary>
        /// Forwards DORDANOR percent-complete under this work item's name and request id; does nothing
        /// when the caller gave no progress sink.
        /// </summary>
        private void ReportWorkItemProgress(DordanorRequestProgress obj)
        {
            if (WorkItemProgress != null)
            {
                WorkItemProgress.Report(new OrchestratorProgressInfo(this.ServiceRequestId, "ExportContentsWorkItem", obj.PercentCompletedValue));
            }
        }
    }
}
