/*
 * Runs one import-contents request through the DORDANOR request sender resolved from the Unity
 * container. It builds an install base from the specifier's contents with an empty serial number,
 * sends a get-content request carrying the target location and registration files, and turns the
 * response into a result holding the returned contents and registration files. Progress from the
 * sender is passed through ReportWorkItemProgress to the progress instance stored at the start of
 * processing. The result's status stays a failure unless the response carries its own status, and
 * contents and registration files are read only when that status and a payload are both present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Unity;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.InformationModel.Platform;
using Velledex.InPlant.Common.Status;
using System.IO;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    /// <summary>
    /// Import ContentsWorkItem Implementation
    /// </summary>
    public class ImportContentsWorkItem : OrchestratorWorkItemBase
    {
        /// <summary>
        /// Container to resolve external dependencies and instances of the objects
        /// </summary>
        /// <param name="container">Container Instance</param>
        /// <param name="logger">Logging Instance</param>
        public ImportContentsWorkItem(IUnityContainer container, ILogger logger)
            : base(container, logger)
        {
        }

        /// <summary>
        /// Process Request Asynchronously
        /// </summary>
        /// <param name="specifier">Source Parameter</param>
        /// <param name="userContext">UserContext for DORDANOR Authentication</param>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <param name="progress">Progress Notification Instance</param>
        /// <returns>Work item result with the imported contents</returns>
        public async override Task<OrchestratorWorkItemResultBase> ProcessAsync(OrchestratorWorkItemSpecifierBase specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            // The specifier must be an ImportContentsWorkItemSpecifier, because with any other
            // type the as cast passes null to ProcessInternalAsync, which reads its members.
            return await ProcessInternalAsync(specifier as ImportContentsWorkItemSpecifier, userContext, cancellationToken, progress).ConfigureAwait(false);
        }

        /// <summary>
        /// Process Request Asynchronously
        /// </summary>
        /// <param name="specifier">Source Parameter</param>
        /// <param name="userContext">UserContext for DORDANOR Authentication</param>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <param name="progress">Progress Notification Instance</param>
        /// <returns>Work item result with the imported contents</returns>
        private async Task<OrchestratorWorkItemResultBase> ProcessInternalAsync(ImportContentsWorkItemSpecifier specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            // This is stored before the request is sent so that ReportWorkItemProgress, which the
            // sender calls through the Progress wrapper, can reach the caller's progress instance.
            this.WorkItemProgress = progress;

            // Cancellation is checked once before any work starts. After that, the token is only
            // passed on to the sender.
            cancellationToken.ThrowIfCancellationRequested();

            //Resolve DORDANOR Request Sender
            IDordanorRequestSender requestSender = this.Container.Resolve<IDordanorRequestSender>();

            List<RegistrationInformation> registrationFiles = new List<RegistrationInformation>();
            if (specifier.RegistrationFiles != null)
            {
                foreach (var rf in specifier.RegistrationFiles)
                {
                    registrationFiles.Add(rf.MapRegistrationFileToRegistrationInformation());
                }
            }

            // The returned status starts as a failure and is replaced by the content service's
            // status when the response carries one.
            Status status = new Status(null, StatusType.Failure, true);

            List<Status> statuses = new List<Status>();

            var installBase = new RegistrationInformation();
            installBase.PlatformInformation = new PlatformInformation();
            installBase.PlatformInformation.SerialNumber = string.Empty;
            // Enumerable.ToList throws on a null array, so the specifier must carry a Contents
            // array, even an empty one.
            installBase.Contents = specifier.Contents.ToList().MapContentsToContentIms();

            //Create DORDANOR Request
            DordanorGetContentRequestSpecifier dordanorGetContentRequestSpecifier = new DordanorGetContentRequestSpecifier()
            {
                Header = new DordanorRequestHeader
                {
                    RequestId = Guid.NewGuid(),
                    RequestType = DordanorRequestType.ImportContents,
                    AuthenticationCredentials = userContext.MapUserContextToDordanorAuthenticationCredentials(),
                    IsResposeRequired = true,
                    TimeStamp = System.DateTime.Now
                },
                Payload = new DordanorGetContentRequestPayload
                {
                    InstallBase = installBase,
                    TargetLocation = specifier.Location,
                    RegistrationFile = specifier.RegistrationFiles != null ? specifier.RegistrationFiles.ToList() : new List<RegistrationFile>()
                }
            };

            //Send Request
            var response = await requestSender.ProcessRequest(dordanorGetContentRequestSpecifier, cancellationToken, new Progress<DordanorRequestProgress>(ReportWorkItemProgress));



            var dordanorResponse = response as DordanorResponse;

            List<Content> contents = new List<Content>();
            List<RegistrationFile> retrieveRegFiles = new List<RegistrationFile>();
            // Without a status the response is not read at all, and the result keeps the initial
            // failure status with empty arrays.
            if (dordanorResponse.Status != null)
            {
                statuses.Add(dordanorResponse.Status);
                status = dordanorResponse.Status;
                if (dordanorResponse.Payload != null)
                {

                    // InstallBase and its Contents must be non-null whenever a payload is
                    // returned, because both are dereferenced here.
                    if (dordanorResponse.Payload.InstallBase.Contents.Count > 0)
                    {
                        contents.AddRange(dordanorResponse.Payload.InstallBase.Contents.MapContentImsToContents());

                        //Need to update target location
                        foreach (var content in contents)
                        {
                            // The platform id is the name of the folder that holds the content
                            // file. For example, a Location of C:\Imports\PLAT01\pkg.zip gives the
                            // directory C:\Imports\PLAT01, whose file-name part is PLAT01.
                            content.TargetedPlatformId = Path.GetFileName(Path.GetDirectoryName(content.Location));
                            // The creation time is read from the local file system at Location and
                            // formatted with the "g" pattern, the current culture's short date
                            // plus short time.
                            content.DownloadedDateTime = File.GetCreationTime(content.Location).ToString("g");
                        }
                    }
                    // The payload is cast to the get-content response type, so the sender must
                    // answer this request type with that payload, and its RegistrationFile list
                    // must be non-null for Any to run.
                    List<RegistrationFile> registrationFile = ((DordanorGetContentResponsePayload)dordanorResponse.Payload).RegistrationFile;
                    if (registrationFile.Any())
                    {
                        retrieveRegFiles.AddRange(((DordanorGetContentResponsePayload)dordanorResponse.Payload).RegistrationFile);
                    }
                }
            }

            // Contents and RegistrationFiles are always arrays, never null, and are empty when
            // nothing usable came back.
            return new ImportContentsWorkItemResult
            {
                Status = status,
                Contents = contents.ToArray(),
                RegistrationFiles = retrieveRegFiles.ToArray()
            };

        }


        /// <summary>
        /// Report Progress
        /// </summary>
        /// <param name="obj"></param>
        void ReportWorkItemProgress(DordanorRequestProgress obj)
        {
            // A caller may pass no progress instance, in which case sender progress is dropped.
            if (this.WorkItemProgress != null)
            {
                // Each update carries the service request id, the fixed work item name and the
                // percentage reported by the sender, unchanged.
                this.WorkItemProgress.Report(new OrchestratorProgressInfo(this.ServiceRequestId, "ImportContentsWorkItem", obj.PercentCompletedValue));
            }
        }
    }
}
