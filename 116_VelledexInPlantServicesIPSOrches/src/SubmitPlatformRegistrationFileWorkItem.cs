/*
 * Sends one register-components request for the platform registration file to the DORDANOR request
 * sender and turns the reply into an orchestrator work item result. ProcessAsync casts the generic
 * specifier and hands it to ProcessInternalAsync, which gathers the candidate files, picks the
 * platform file by serial-number prefix, maps it into install-base information and awaits the
 * sender. The caller's progress reporter is stored on the work item so ReportWorkItemProgress can
 * forward DORDANOR progress while the request runs. Failed DORDANOR statuses are collected into
 * one overall status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
using Velledex.InPlant.Common.Logging.Interfaces;
using Unity;
using System.Threading;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel;
using Velledex.InPlant.InformationModel.Platform;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    /// <summary>
    /// Represents Orchestrator Work Item that is responsible for sending Platform Registration File Request to DORDANOR.
    /// </summary>
    public class SubmitPlatformRegistrationFileWorkItem : OrchestratorWorkItemBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SubmitPlatformRegistrationFileWorkItem"/> class.
        /// </summary>
        /// <param name="container">The container reference.</param>
        /// <param name="logger">The logger reference.</param>
        public SubmitPlatformRegistrationFileWorkItem(IUnityContainer container, ILogger logger)
            : base(container, logger)
        {
        }
        /// <summary>
        /// Processes the work item.
        /// </summary>
        /// <param name="specifier">The specifier.</param>
        /// <param name="userContext">The user context.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="progress">The progress.</param>
        /// <returns>The task with work item result.</returns>
        public async override Task<OrchestratorWorkItemResultBase> ProcessAsync(OrchestratorWorkItemSpecifierBase specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            // The specifier must be a SubmitPlatformRegistrationFileWorkItemSpecifier; the as cast
            // turns any other type into null.
            return await this.ProcessInternalAsync(specifier as SubmitPlatformRegistrationFileWorkItemSpecifier, userContext, cancellationToken, progress);
        }

        /// <summary>
        /// Processes the internal.
        /// </summary>
        /// <param name="specifier">The specifier.</param>
        /// <param name="userContext">The user context.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="progress">The progress.</param>
        /// <returns>The task with Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces.OrchestratorWorkItemResultBase</returns>
        private async Task<OrchestratorWorkItemResultBase> ProcessInternalAsync(SubmitPlatformRegistrationFileWorkItemSpecifier specifier, object userContext, CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            // A zero delay with the token yields a canceled task if cancellation was already
            // requested; the explicit check below covers the same case once progress is set.
            await Task.Delay(0, cancellationToken);
            // Stored before any request so that ReportWorkItemProgress has the caller's reporter
            // when DORDANOR progress arrives.
            this.WorkItemProgress = progress;
            cancellationToken.ThrowIfCancellationRequested();

            IDordanorRequestSender dordanorRequestSender = this.Container.Resolve<IDordanorRequestSender>();

            // The initial successful Sent status is what gets returned when there are no files to
            // process.
            Status status = new Status(null, StatusType.Sent, true);

            List<RegistrationFile> registrationFiles = new List<RegistrationFile>();

            RegistrationFile platformRegistrationFile = null;

            // A non-null RegistrationFiles array takes precedence, and the single RegistrationFile
            // is then ignored.
            if (specifier.RegistrationFiles != null)
            {
                registrationFiles.AddRange(specifier.RegistrationFiles);
            }
            else
            {
                registrationFiles.Add(specifier.RegistrationFile);
            }

            string errorMessage = string.Empty;
            List<Status> dordanorStatuses = new List<Status>();
            int errorCount = 0;

            // The count is zero only when RegistrationFiles is an empty array; then no request is
            // sent and platformRegistrationFile stays null in the result.
            if (registrationFiles.Count > 0)
            {
                List<Task<DordanorResponse>> dordanorTasks = new List<Task<DordanorResponse>>();
                // If no platform file is found, this empty model is what goes out as the install
                // base.
                RegistrationInformation installBaseSaveRequestInformationModel = new RegistrationInformation();

                    // SingleOrDefault gives null when no serial number has this prefix and throws
                    // InvalidOperationException when more than one does.
                    platformRegistrationFile = registrationFiles.Where(p => p.SystemAttributes.SerialNumber.StartsWith("2101")).SingleOrDefault();

                    if (platformRegistrationFile != null)
                    {
                        installBaseSaveRequestInformationModel = OrchestratorMapper.MapRegistrationFileToRegistrationInformation(platformRegistrationFile);
                        var contentsIms = new List<CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.Content>();
                        if (specifier.Contents != null)
                        {
                            OrchestratorMapper.MapContentsToContentIms(specifier.Contents.ToList());
                        }

                        installBaseSaveRequestInformationModel.Contents = contentsIms;
                    }

                    // Exactly one request is built; its RegistrationFile list holds the selected
                    // platform file, which may be null.
                    DordanorRegisterComponentsRequestSpecifier dordanorRequestSpecifier = new DordanorRegisterComponentsRequestSpecifier()
                    {
                        Header = new DordanorRequestHeader()
                        {
                            RequestId = Guid.NewGuid(),
                            RequestType = DordanorRequestType.RegisterComponents,
                            AuthenticationCredentials = OrchestratorMapper.MapUserContextToDordanorAuthenticationCredentials(userContext),
                            IsResposeRequired = true,
                            TimeStamp = DateTime.Now
                        },
                        Payload = new DordanorRegisterComponentsRequestPayload()
                        {
                            InstallBase = installBaseSaveRequestInformationModel,
                            RegistrationFile = new List<RegistrationFile> { platformRegistrationFile }
                        }
                    };

                    // Progress reports from the sender are routed through ReportWorkItemProgress
                    // to the stored work item reporter.
                    var dordanorTask = dordanorRequestSender.ProcessRequest(dordanorRequestSpecifier, cancellationToken, new Progress<DordanorRequestProgress>(this.ReportWorkItemProgress));
                    dordanorTasks.Add(dordanorTask);

                // If a request task faults or is canceled, this await rethrows and no result
                // status is built.
                await Task.WhenAll(dordanorTasks.ToArray()).ConfigureAwait(false);

                foreach (var completedTask in dordanorTasks)
                {
                    if (completedTask.IsCompleted)
                    {
                        var result = completedTask.Result;
                        if (result.Status != null)
                        {
                            if (!result.Status.IsSuccessful)
                            {
                                // Only the first failing status supplies the message, and only
                                // when its StatusData is a string; for example, two failures with
                                // string data keep the first one's text.
                                if (result.Status.StatusData is string && errorCount == 0)
                                {
                                    errorMessage = (string)result.Status.StatusData;
                                }
                                dordanorStatuses.Add(result.Status);
                                errorCount++;
                            }
                        }
                    }
                }

                // With failures, the success flag is false and all failing statuses are attached;
                // for example, errorCount 2 gives IsSuccessful false.
                status = new Status(errorMessage, StatusType.Sent, dordanorStatuses, errorCount == 0);
            }

            // RegistrationFiles is always null in this result; only the selected platform file is
            // returned.
            return new SubmitPlatformRegistrationFileWorkItemResult() { Status = status, RegistrationFile = platformRegistrationFile, RegistrationFiles = null };
        }

        private void ReportWorkItemProgress(DordanorRequestProgress obj)
        {
            if (WorkItemProgress != null)
            {
                // Each DORDANOR progress value is forwarded under this work item's fixed name and the
                // service request id.
                WorkItemProgress.Report(new OrchestratorProgressInfo(this.ServiceRequestId, "SubmitPlatformRegistrationFileWorkItem", obj.PercentCompletedValue));
            }
        }
    }

}
