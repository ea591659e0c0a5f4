/*
 * Asks a request sender to check the local contents held for one platform and turns its reply into
 * lists of contents and registration files. ProcessAsync casts the specifier and delegates to
 * ProcessInternalAsync. That method builds a request header and payload from the specifier and
 * user context, sends them with a progress callback, and maps the response. ReportWorkItemProgress
 * forwards the sender's percent values to the handler kept in WorkItemProgress, so that handler
 * must be stored before the request goes out. Any exception is logged and then rethrown to the
 * caller.
 */
using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Diagnostics;
using Unity;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using System.IO;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    public class ViewLocalContentsWorkItem : OrchestratorWorkItemBase
    {
        public ViewLocalContentsWorkItem(IUnityContainer container, ILogger logger)
           : base(container, logger)
        {
        }

        /// <summary>
        /// Given a work item specifier representing the execution context process the  
        /// work item.
        /// </summary>
        /// <param name="specifier">Specifier representing the work item context.</param>
        /// <param name="userContext">User context under which this API is called.</param>
        /// <param name="progress">Optional progess reporting handler that can be used to report the progress of work item.</param>
        /// <returns>A task that will provide the result of the work item execution process at its completion.</returns>
        public override async Task<OrchestratorWorkItemResultBase> ProcessAsync(OrchestratorWorkItemSpecifierBase specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            // The cast throws InvalidCastException if the specifier is of any other type.
            return await ProcessInternalAsync((ViewLocalContentsWorkItemSpecifier)specifier, userContext, cancellationToken, progress);
        }

        private async Task<OrchestratorWorkItemResultBase> ProcessInternalAsync(ViewLocalContentsWorkItemSpecifier specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            try
            {
                // Must be set before ProcessRequest, because ReportWorkItemProgress reads this
                // field while the request runs.
                WorkItemProgress = progress;

                cancellationToken.ThrowIfCancellationRequested();

                //get an instance of DORDANOR request sender
                var dordanorRequestSender = Container.Resolve<IDordanorRequestSender>();

                // Each call gets a fresh request id, credentials mapped from the user context, and
                // a local-time stamp; IsResposeRequired asks the sender to wait for a reply.
                var header = new DordanorRequestHeader()
                {
                    RequestId = Guid.NewGuid(),
                    RequestType = DordanorRequestType.CheckLocalContents,
                    AuthenticationCredentials = OrchestratorMapper.MapUserContextToDordanorAuthenticationCredentials(userContext),
                    IsResposeRequired = true,
                    TimeStamp = DateTime.Now
                };

                // The platform id is sent as the serial number of the platform information, and
                // the content source location is passed through unchanged.
                var payload = new DordanorCheckUpdatesRequestPayload()
                {
                    InstallBase = new InformationModel.Platform.RegistrationInformation
                    {
                        PlatformInformation = new InformationModel.Platform.PlatformInformation
                        {
                            SerialNumber = specifier.PlatformId,
                        },
                    },
                    ContentSourceLocation = specifier.ContentSourceLocation
                };

                var dordanorRequestSpecifier = new DordanorCheckUpdatesRequestSpecifier()
                {
                    Header = header,
                    Payload = payload
                };

                // Progress<T> captures the current synchronization context, so
                // ReportWorkItemProgress runs there or on the thread pool when there is none.
                var progressInfo = new Progress<DordanorRequestProgress>(this.ReportWorkItemProgress);
                var dordanorResponse = await dordanorRequestSender.ProcessRequest(dordanorRequestSpecifier, cancellationToken, progressInfo);

                //Status
                var status = new Common.Status.Status(null, Common.Status.StatusType.Failure, true);
                // Status starts as Failure and both lists start empty, so a response without a
                // status yields a failed result with empty arrays.
                var contents = new List<Common.DataTransferObjects.Content>();
                var registrationFiles = new List<Common.DataTransferObjects.RegistrationFile>();

                var returnedStatuses = new List<Common.Status.Status>();
                // The payload is only read when the response carries a status, and that status
                // becomes the result's status whatever its type.
                if (dordanorResponse.Status != null)
                {
                    returnedStatuses.Add(dordanorResponse.Status);
                    status = dordanorResponse.Status;
                    if (dordanorResponse.Payload != null)
                    {
                        // InstallBase and its Contents must be non-null here; an empty list skips
                        // mapping.
                        if (dordanorResponse.Payload.InstallBase.Contents.Count > 0)
                        {
                            contents.AddRange(OrchestratorMapper.MapContentImsToContents(dordanorResponse.Payload.InstallBase.Contents));

                            foreach (var content in contents)
                            {
                                // The platform id is the name of the folder holding the file:
                                // C:\Repo\P1\a.pkg gives directory C:\Repo\P1, whose last segment
                                // is "P1".
                                content.TargetedPlatformId = Path.GetFileName(Path.GetDirectoryName(content.Location));
                                // Formatted with "g", the general short date and short time
                                // pattern of the current culture.
                                content.DownloadedDateTime = File.GetCreationTime(content.Location).ToString("g");
                            }
                        }

                        // The cast throws if the payload is not a check-updates response payload,
                        // and the RegistrationFile list must be non-null.
                        var regFile = ((DordanorCheckUpdatesResponsePayload)dordanorResponse.Payload).RegistrationFile;

                        if (regFile.Count > 0)
                        {
                            registrationFiles.AddRange(regFile);
                        }
                    }
                }

                // The arrays are empty rather than null when nothing was returned.
                var result = new ViewLocalContentsWorkItemResult()
                {
                    Status = status,
                    Contents = contents.ToArray(),
                    RegistrationFiles = registrationFiles.ToArray()
                };
                return result;
            }
            catch (Exception exception)
            {
                // The message and stack trace are joined into one Error entry; callers still
                // receive the exception afterwards.
                Logger.Log(new LogEntry(exception.Message + exception.StackTrace, TraceEventType.Error));
                throw exception;
            }
        }

        /// <summary>
        /// Tags the sender's percent value with this request's id and the work item name; reports
        /// are dropped when no handler was supplied.
        /// </summary>
        private void ReportWorkItemProgress(DordanorRequestProgress obj)
        {
            if (WorkItemProgress != null)
            {
                WorkItemProgress.Report(new OrchestratorProgressInfo(ServiceRequestId, "ViewLocalContentsWorkItem", obj.PercentCompletedValue));
            }
        }
    }

    public class ViewLocalContentsWorkItemResult : OrchestratorWorkItemResultBase
    {
        public Common.DataTransferObjects.Content[] Contents { get; set; }
        public Common.DataTransferObjects.RegistrationFile[] RegistrationFiles { get; set; }
    }

    public class ViewLocalContentsWorkItemSpecifier : OrchestratorWorkItemSpecifierBase
    {
        public string PlatformId { get; set; }
        public string ContentSourceLocation { get; set; }
    }

    /// <summary>
    /// Carries a single registration file rather than the array returned by the view result above.
    /// </summary>
    public class GetPlatformRegistrationFileWorkItemResult : OrchestratorWorkItemResultBase
    {
        public Velledex.InPlant.Common.DataTransferObjects.RegistrationFile RegistrationFile { get; set; }
    }
}
