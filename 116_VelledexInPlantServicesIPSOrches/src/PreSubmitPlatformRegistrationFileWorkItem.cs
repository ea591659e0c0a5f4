using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.InformationModel.Platform;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
using Unity;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    /// <summary>
    /// General Orchestrator work item to attempt a pre submission of a registration file for a
    /// platform/contents specific signature
    /// </summary>
    public class PreSubmitPlatformRegistrationFileWorkItem : OrchestratorWorkItemBase
    {
        #region Fields & Constants

        /// <summary>
        /// Instance of <see cref="ILogger" />
        /// </summary>
        private ILogger _logger;

        #endregion


        #region Constructors & Destructor

        /// <summary>
        /// Default Constructor
        /// </summary>
        public PreSubmitPlatformRegistrationFileWorkItem(IUnityContainer container, ILogger logger)
            :base(container, logger)
        {
            this._logger = logger;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Async method to process the work item
        /// </summary>
        /// <param name="specifier">Inputs to control work item</param>
        public override async Task<OrchestratorWorkItemResultBase> ProcessAsync(
            OrchestratorWorkItemSpecifierBase specifier,
            object userContext,
            CancellationToken cancellationToken,
            IProgress<OrchestratorProgressInfo> progress)
        {
            // The cast throws InvalidCastException if the orchestrator passes any other specifier
            // type.
            return await this.ProcessInternalAsync(
                (PreSubmitPlatformRegistrationFileWorkItemSpecifier) specifier,
                userContext,
                cancellationToken,
                progress);
        }

        /// <summary>
        /// Async method to process the work item
        /// </summary>
        /// <param name="specifier">Inputs to control work item</param>
        private async Task<OrchestratorWorkItemResultBase> ProcessInternalAsync(
            PreSubmitPlatformRegistrationFileWorkItemSpecifier specifier,
            object userContext,
            CancellationToken cancellationToken,
            IProgress<OrchestratorProgressInfo> progress)
        {
            // Awaiting a zero delay with the token ends with a TaskCanceledException when
            // cancellation was already requested; otherwise it completes at once.
            await Task.Delay(0, cancellationToken);

            // Stored so that ReportWorkItemProgress can forward request progress; it may be null.
            this.WorkItemProgress = progress;

            // Check if CancellationToken has been canceled
            cancellationToken.ThrowIfCancellationRequested();

            // Setup DORDANOR
            var requestSender = this.Container.Resolve<IDordanorRequestSender>();

            // Completion status
            Status completionStatus = new Status(null, StatusType.Unknown, true);            
            List<RegistrationFile> regFiles = new List<RegistrationFile>();
            var failureReason = string.Empty;
            List<Status> subStatuses = new List<Status>();
            var failures = 0;

            if (specifier.RegistrationFile != null)
            {
                // The single file goes first and the array after it, so its request is the first
                // one sent when both are given.
                regFiles.Add(specifier.RegistrationFile);
            }

            if (specifier.RegistrationFiles != null)
            {
                regFiles.AddRange(specifier.RegistrationFiles);
            }

            // Create tasks to register reg files, and content
            var regFileRequests = new List<Task<DordanorResponse>>();

            // Attempt registration file registrations first
            if (regFiles.Count > 0)
            {
                // Distinct compares with the RegistrationFile type's own equality, so a file given
                // both singly and in the array gets one request only when the two count as equal.
                var uniqueRegFiles = regFiles.Distinct().ToList();

                foreach (var regFile in uniqueRegFiles)
                {
                    // Each file gets its own install base mapped from that file, and each request
                    // carries exactly one file.
                    var registrationInformation = OrchestratorMapper.MapRegistrationFileToRegistrationInformation(regFile);

                    var dordanorRequestSpecifier = new DordanorRegisterComponentsRequestSpecifier
                    {
                        Header = new DordanorRequestHeader
                        {
                            RequestId = Guid.NewGuid(),
                            RequestType = DordanorRequestType.RegisterComponents,
                            AuthenticationCredentials = OrchestratorMapper.MapUserContextToDordanorAuthenticationCredentials(userContext),
                            IsResposeRequired = true,
                            TimeStamp = DateTime.Now
                        },
                        Payload = new DordanorRegisterComponentsRequestPayload
                        {
                            InstallBase = registrationInformation,
                            RegistrationFile = new List<RegistrationFile> { regFile }
                        }
                    };

                    // The request is started but not awaited here, so all registration requests
                    // run at the same time and are awaited together below.
                    var response =
                        requestSender.ProcessRequest(
                            dordanorRequestSpecifier,
                            cancellationToken,
                            new Progress<DordanorRequestProgress>(this.ReportWorkItemProgress));

                    regFileRequests.Add(response);
                }
            }

            // Attempt contents
            DordanorRegisterComponentsRequestPayload contentsPayload = null;

            // Only process and send when there are contents
            if (specifier.Contents != null && specifier.Contents.Any())
            {
                // Convert contents to dordanor payload
                contentsPayload = new DordanorRegisterComponentsRequestPayload
                {
                    InstallBase = new RegistrationInformation
                    {
                        SystemId = specifier.PlatformId,
                        PlatformInformation = new PlatformInformation()
                        {
                            SerialNumber = specifier.PlatformId
                        },
                        Contents = OrchestratorMapper.MapContentsToContentIms(specifier.Contents.ToList())
                    },
                    RegistrationFile = null
                };
            }

            // If there are neither contents nor reg files, send an empty registration
            DordanorRegisterComponentsRequestPayload resetRegFilesPayload = null;

            // The reset is sent only when Contents is null or empty and there are no files.
            if ((specifier.Contents == null || !specifier.Contents.Any()) && regFiles.Count == 0)
            {
                resetRegFilesPayload = new DordanorRegisterComponentsRequestPayload()
                {
                    InstallBase = new RegistrationInformation
                    {
                        SystemId = specifier.PlatformId,
                        PlatformInformation = new PlatformInformation()
                        {
                            SerialNumber = specifier.PlatformId
                        },
                        Contents = null
                    },
                    RegistrationFile = null
                };
            }

            // At most one of the two payloads can be set, because the contents payload needs
            // non-empty Contents and the reset payload needs null or empty Contents. So this
            // block sends exactly one request.
            if (contentsPayload != null || resetRegFilesPayload != null)
            {
                // This placeholder payload is always replaced by the contents payload or the reset
                // payload before the request is sent.
                var dordanorRequestSpecifier = new DordanorRegisterComponentsRequestSpecifier
                {
                    Header = new DordanorRequestHeader
                    {
                        RequestId = Guid.NewGuid(),
                        RequestType = DordanorRequestType.RegisterComponents,
                        AuthenticationCredentials = OrchestratorMapper.MapUserContextToDordanorAuthenticationCredentials(userContext),
                        IsResposeRequired = true,
                        TimeStamp = DateTime.Now
                    },
                    Payload = new DordanorRegisterComponentsRequestPayload
                    {
                        RegistrationFile = null
                    }
                };

                if (contentsPayload != null)
                {
                    // The contents request uses PlatformId both as the system id and as the serial
                    // number, and carries no registration file.
                    dordanorRequestSpecifier.Payload = contentsPayload;

                    var contentsResponseTask =
                        requestSender.ProcessRequest(
                            dordanorRequestSpecifier,
                            cancellationToken,
                            new Progress<DordanorRequestProgress>(this.ReportWorkItemProgress));

                    regFileRequests.Add(contentsResponseTask);
                }

                if (resetRegFilesPayload != null)
                {
                    // The reset request uses the same platform identity but has neither contents
                    // nor files.
                    dordanorRequestSpecifier.Payload = resetRegFilesPayload;

                    var contentsResponseTask =
                        requestSender.ProcessRequest(
                            dordanorRequestSpecifier,
                            cancellationToken,
                            new Progress<DordanorRequestProgress>(this.ReportWorkItemProgress));

                    regFileRequests.Add(contentsResponseTask);
                }
            }

            // Process all assets and contents
            if (regFileRequests.Any())
            {
                // Wait for all responses
                await Task.WhenAll(regFileRequests.ToArray()).ConfigureAwait(false);
                
                // Check responses
                foreach (var registrationFileRequest in regFileRequests)
                {
                    // After WhenAll returns without throwing, every task has completed. A faulted
                    // or canceled request makes the await throw instead, so that failure is never
                    // counted here.
                    if (registrationFileRequest.IsCompleted)
                    {
                        // Check for success
                        var dordanorResponse = registrationFileRequest.Result;

                        // A response with no status counts as a success.
                        if (dordanorResponse.Status != null)
                        {
                            if (!dordanorResponse.Status.IsSuccessful)
                            {
                                // First failure is the main reason
                                if (dordanorResponse.Status.StatusData is string && failures == 0)
                                {
                                    failureReason = (string)dordanorResponse.Status.StatusData;
                                }

                                // Add to sub failures
                                subStatuses.Add(dordanorResponse.Status);

                                // Every failed status is kept as a sub-status, in request order:
                                // file requests first, then the contents or reset request.
                                failures++;
                            }
                        }
                    }
                }
            }

            // Determine overall status
            completionStatus = new Status(failureReason, StatusType.Unknown, subStatuses, (failures == 0));

            // Create work item result
            PreSubmitPlatformRegistrationFileWorkItemResult workItemResult =
                new PreSubmitPlatformRegistrationFileWorkItemResult();

            workItemResult.Status = completionStatus;
            // The inputs are returned exactly as given, not the de-duplicated list, so duplicates
            // seen by the caller remain.
            workItemResult.RegistrationFile = specifier.RegistrationFile;
            workItemResult.RegistrationFiles = specifier.RegistrationFiles;
            workItemResult.Contents = specifier.Contents;

            return workItemResult;
        }

        /// <summary>
        /// Method to report the message from work item progress
        /// </summary>
        /// <param name="obj">Instance of <see cref="DordanorRequestProgress" />. indicating report from work item</param>
        private void ReportWorkItemProgress(DordanorRequestProgress obj)
        {
            // The progress sink is optional, so reports are dropped when none was given.
            if (this.WorkItemProgress != null)
            {
                this.WorkItemProgress.Report(new OrchestratorProgressInfo(
                    this.ServiceRequestId,
                    "SubmitPlatformRegistrationFileWorkItem",
                    obj.PercentCompletedValue));
            }
        }

        #endregion
    }

    /// <summary>
    /// Result of the pre submit platform registration file work item
    /// </summary>
    public class PreSubmitPlatformRegistrationFileWorkItemResult : OrchestratorWorkItemResultBase
    {
        #region Constructors & Destructor

        /// <summary>
        /// Default Constructor
        /// </summary>
        public PreSubmitPlatformRegistrationFileWorkItemResult()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// gets/sets the associated <see cref="RegistrationFile" />
        /// </summary>
        public RegistrationFile RegistrationFile { get; set; }

        /// <summary>
        /// gets/sets the associated <see cref="RegistrationFile" /> array
        /// </summary>
        public RegistrationFile[] RegistrationFiles { get; set; }

        /// <summary>
        /// gets/sets the associated <see cref="Content" /> array
        /// </summary>
        public Content[] Contents { get; set; }

        #endregion
    }

    /// <summary>
    /// Specifier for the pre submit platform registration file work item
    /// </summary>
    public class PreSubmitPlatformRegistrationFileWorkItemSpecifier : OrchestratorWorkItemSpecifierBase
    {
        #region Constructors & Destructor

        /// <summary>
        /// Default Constructor
        /// </summary>
        public PreSubmitPlatformRegistrationFileWorkItemSpecifier()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// gets/sets the platform Id
        /// </summary>
        public string PlatformId { get; set; }

        /// <summary>
        /// get/set <see cref="RegistrationFile" />
        /// </summary>
        public RegistrationFile RegistrationFile { get; set; }

        /// <summary>
        /// get/set <see cref="Content" /> array
        /// </summary>
        public Content[] Contents { get; set; }

        /// <summary>
        /// get/set <see cref="RegistrationFile" /> array
        /// </summary>
        public RegistrationFile[] RegistrationFiles { get; set; }

        #endregion
    }
}
