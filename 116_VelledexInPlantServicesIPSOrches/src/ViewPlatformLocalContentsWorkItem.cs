/*
 * Asks the request sender resolved from the container which contents are stored locally for one
 * platform, and turns its reply into a work item result. A check-updates request of the
 * local-contents type is built from the specifier and the user context, then sent. The sender's
 * progress is forwarded to the orchestrator's progress sink. Each returned content item gets a
 * platform id and a download time taken from its file location, and the result also carries back
 * the specifier's registration file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.InformationModel.Platform;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
using Velledex.InPlant.Common.Logging.Interfaces;
using Unity;


namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    public class ViewPlatformLocalContentsWorkItem : OrchestratorWorkItemBase
    {
        #region Public Method(s)
        public ViewPlatformLocalContentsWorkItem(IUnityContainer container, ILogger logger)
            : base(container, logger)
        {
        }

        /// <summary>
        /// The specifier is cast directly, so passing any other specifier type throws an
        /// InvalidCastException.
        /// </summary>
        public override async Task<OrchestratorWorkItemResultBase> ProcessAsync(OrchestratorWorkItemSpecifierBase specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            return await ProcessInternalAsync((ViewPlatformLocalContentsWorkItemSpecifier)specifier, userContext, cancellationToken, progress);
        }
        #endregion  // Public Method(s)

        #region Private Method(s)
        private async Task<OrchestratorWorkItemResultBase> ProcessInternalAsync(ViewPlatformLocalContentsWorkItemSpecifier specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            // Stored in the base class field before the request is sent, because
            // ReportWorkItemProgress reads it when the sender reports progress.
            WorkItemProgress = progress;

            // Cancellation is honoured before the request is built or sent; the same token is then
            // passed on to the sender.
            cancellationToken.ThrowIfCancellationRequested();

            IDordanorRequestSender dordanorRequestSender = Container.Resolve<IDordanorRequestSender>();

            DordanorCheckUpdatesRequestSpecifier req = new DordanorCheckUpdatesRequestSpecifier();
            req.Header = new DordanorRequestHeader()
            {
                RequestId = Guid.NewGuid(),
                RequestType = DordanorRequestType.CheckLocalContents,
                AuthenticationCredentials = OrchestratorMapper.MapUserContextToDordanorAuthenticationCredentials(userContext),
                IsResposeRequired = true,
                TimeStamp = DateTime.Now
            };
            req.Payload = new DordanorCheckUpdatesRequestPayload()
            {
                InstallBase = new RegistrationInformation() 
                { PlatformInformation = new PlatformInformation() 
                { SerialNumber = specifier.PlatformId } },
                ContentSourceLocation = specifier.ContentSourceLocation
            };

            // Every progress report from the sender goes through ReportWorkItemProgress, which
            // rewraps it for the orchestrator.
            DordanorResponse response = await dordanorRequestSender.ProcessRequest(req, cancellationToken, new Progress<DordanorRequestProgress>(ReportWorkItemProgress));

            // Default used only when the response has no status; in that case the result is
            // success with an empty contents array.
            Velledex.InPlant.Common.Status.Status overallstatus = new Velledex.InPlant.Common.Status.Status(null, StatusType.Success, true);

            List<Content> contents = new List<Content>();
            List<Velledex.InPlant.Common.Status.Status> statuses = new List<Velledex.InPlant.Common.Status.Status>();

            if (response.Status != null)
            {
                statuses.Add(response.Status);
                overallstatus = response.Status;

                // Contents are mapped only when the payload holds at least one item; otherwise the
                // array stays empty but the response status is still returned.
                if (response.Payload != null && response.Payload.InstallBase.Contents.Count > 0)
                {
                    contents.AddRange(OrchestratorMapper.MapContentImsToContents(response.Payload.InstallBase.Contents));

                    foreach (Content content in contents)
                    {
                        // The platform id is the name of the folder holding the file, e.g. a
                        // location of C:\Contents\ABC123\pkg.zip gives directory
                        // C:\Contents\ABC123 and then ABC123.
                        content.TargetedPlatformId = Path.GetFileName(Path.GetDirectoryName(content.Location));
                        // The file's creation time stands in for the download time, formatted with
                        // the "g" pattern (short date plus short time in the current culture).
                        content.DownloadedDateTime = System.IO.File.GetCreationTime(content.Location).ToString("g");
                    }
                }
            }
            return new ViewPlatformLocalContentsWorkItemResult { Status = overallstatus, Contents = contents.ToArray(), RegistrationFile = specifier.RegistrationFile };
        }

        private void ReportWorkItemProgress(DordanorRequestProgress obj)
        {
            if (WorkItemProgress != null)
            {
                // Only the sender's percentage is passed on, tagged with this service request id
                // and a fixed work item name.
                WorkItemProgress.Report(new OrchestratorProgressInfo(ServiceRequestId, "ViewPlatformLocalContentsWorkItem", obj.PercentCompletedValue));
            }
        }

        #endregion  // Private Method(s)
    }
}
