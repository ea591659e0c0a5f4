/*
 * Imports a request's contents and registration files into the local repository and returns one
 * DordanorResponse describing the result. ProcessTask starts one move task for each accepted
 * content, choosing the platform id on a shared IpsContentRepo from the content type, the file
 * extension or the folder name. It then starts a move and a RegisterComponents run for each
 * registration file that does not belong to this host. Continuations on those tasks share a
 * counter that moves progress toward 75 percent; once all tasks are awaited, progress goes to 80
 * and then 100. Failures are collected as status entries rather than thrown, so a caught error
 * still produces a completed response.
 */
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Helpers;
using Velledex.InPlant.InformationModel.Platform;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Common.Status;
using System.IO;
using Unity;
using Velledex.InPlant.Services.IPS.DORDANOR.Common;
using Content = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.Content;

namespace Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Tasks
{
    /// <summary>
    /// Each ProcessTask call overwrites _infoId, so overlapping calls on one instance log under the
    /// id of the most recent request.
    /// </summary>
    public class ImportContents : IGetContents
    {
        private IDordanorLogger _logger;
        /// <summary>
        /// Stays null when the logger-only constructor is used, and is passed on to every
        /// RegisterComponents instance created for registration files.
        /// </summary>
        private IUnityContainer _container;
        /// <summary>
        /// Holds the request's log id so that all log lines from one ProcessTask run are grouped
        /// under it.
        /// </summary>
        private string _infoId = string.Empty;

        /// <summary>
        /// To run via EM 
        /// </summary>
        /// <param name="logger"></param>
        public ImportContents(IDordanorLogger logger)
        {
            // Only the logger is set here; the container is left null.
            _logger = logger;
        }

        /// <summary>
        /// using IPSCommand
        /// </summary>
        /// <param name="container"></param>
        public ImportContents(IUnityContainer container)
        {
            _container = container;

            // The logger comes from the container, which must already have an IDordanorLogger
            // registered.
            _logger = _container.Resolve<IDordanorLogger>();
        }

        public async Task<DordanorResponse> ProcessTask(DordanorGetContentRequestSpecifier requestSpecifier, DordanorUserContext userContext,
            CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {
            // Stored before the try block, so exceptions caught further down are still logged
            // under this request's id.
            _infoId = requestSpecifier.Header.LogId;

            // Put the result into a repsonse.
            var response = new DordanorResponse
            {
                Header = new DordanorResponseHeader
                {
                    ResponseId = Guid.NewGuid(),
                    RequestId = requestSpecifier.Header.RequestId,
                    IsComplete = false
                }
            };
            try
            {
                // These delegates start as null and are assigned on first use through the ??
                // assignment, so every task in a loop shares a single continuation instance that
                // captures nfileProcessed, totalFiles and progress.
                Action<Task<object>> _reportFileCopeProgress = null;
                Action<Task<object>> _reportFileCopeProgress1 = null;
                Action<Task<DordanorResponse>> _reportFileCoevPrk = null;

                int totalFiles;
                int nfileProcessed;

                cancellationToken.ThrowIfCancellationRequested();

                #region Move Unsynchronized Files
                    var moveContents = requestSpecifier.Payload.InstallBase.Contents;
                    var moveRegFiles = ((DordanorGetContentRequestPayload)requestSpecifier.Payload).RegistrationFile;

                    // Registration files whose serial number equals the value of Names.GetFQDN are
                    // dropped, and the remainder is turned into a list.
                    if (moveRegFiles != null)
                        moveRegFiles = ((DordanorGetContentRequestPayload)requestSpecifier.Payload).RegistrationFile.Where(x => x.SystemAttributes.SerialNumber != Names.GetFQDN()).ToList();

                    var movedContents = new List<Content>();

                    if (requestSpecifier.Payload.InstallBase.PlatformInformation != null)
                    {
                        // The serial number is replaced with the parent serial number resolved by
                        // Helper before it becomes the repository's initial PlatformId.
                        requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber =
                            Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository.Helper.ResolveToParentSerialNumber(
                                requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber);
                    }

                    // One repository object is shared by every move. Its PlatformId is rewritten
                    // for each content, and registration-file moves use whatever value the last
                    // content left, or this resolved serial number when there are no contents.
                    var fileManager = new IpsContentRepo { PlatformId = requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber };

                    List<Task<object>> moveContentTasks = new List<Task<object>>();
                    List<Task<DordanorResponse>> moveRegFileTasks = new List<Task<DordanorResponse>>();

                    List<Velledex.InPlant.Common.Status.Status> statusMessages = new List<Velledex.InPlant.Common.Status.Status>();

                    // This is the progress denominator. For example, with 3 contents and 1
                    // registration file it is 4, so the first completion reports 1/4 × 75 = 18.75
                    // percent.
                    totalFiles = moveContents.Count + moveRegFiles.Count;
                    nfileProcessed = 0;

                    _logger.LogInfo(_infoId, string.Format("Importing {0} Contents and {1} RFs", moveContents.Count, moveRegFiles.Count));

                    foreach (var content in moveContents)
                    {
                        // Cleared for every content so that no platform id carries over from the
                        // previous content. Contents in a valid serial-number folder keep it
                        // empty.
                        fileManager.PlatformId = string.Empty;

                        try
                        {
                            bool isContenttobeMoved = true;

                            // A package extension followed by a hyphen marks a file whose platform
                            // id is encoded in its extension.
                            string extentionString = string.Format("{0}-", Helper.CmsPackageExtention);

                            if (content.ContentTypeDetail.ContentType == Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.ContentType.BKP)
                            {
                                // Backup contents are stored under this host's name and not under
                                // the request's platform.
                                fileManager.PlatformId = Names.GetFQDN();
                            }
                            else if (Helper.DordanorStringContains<string>(Path.GetExtension(content.Location), extentionString))
                            {
                                var fileExtention = Path.GetExtension(content.Location);
                                // The part of the extension after the package extension and
                                // hyphen, lowercased, becomes the platform id.
                                fileManager.PlatformId = fileExtention.ToLower().Replace(extentionString.ToLower(), String.Empty);
                                // The location is rewritten to use the bare package extension, so
                                // the file is moved under its normal package name.
                                content.Location = content.Location.Replace(fileExtention, Helper.CmsPackageExtention);
                            }
                            else if (!Helper.ValidateSerialNumber(Helper.GetLastFolderNameFromPath(content.Location), false))
                            {
                                // A content whose last folder name is not a valid serial number
                                // gets an InvalidPlatform status and is not moved, but the rest of
                                // the import continues.
                                var errorMessageCode = DordanorResponseMessages.ParseCode(DordanorResponseMessages.InvalidPlatform);
                                statusMessages.Add(DordanorResponseMessages.FailedMessageData(errorMessageCode));

                                isContenttobeMoved = false;
                            }

                            if (isContenttobeMoved)
                            {
                                var filepath = content.Location;

                                var task = fileManager.MoveObjectFileToIPS(content, filepath, false);

                                // ContinueWith without options runs whether the move succeeds,
                                // faults or is cancelled, so every started file advances the
                                // counter.
                                task.ContinueWith(_reportFileCopeProgress ?? (_reportFileCopeProgress = (reporter) =>
                                {

                                    nfileProcessed += 1;
                                    var reportPercentage = ((double)nfileProcessed / (double)totalFiles) * 75;

                                    progress.Report(new DordanorRequestProgress(requestSpecifier.Header.RequestId.ToString(),
                                        reportPercentage, DordanorRequestState.ExecutingRequest));
                                }));

                                moveContentTasks.Add(task);
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception while preparing one content is recorded and logged, and
                            // the loop moves on to the next content.
                            statusMessages.Add(DordanorResponseMessages.FailedMessageData(ex));
                            _logger.LogException(_infoId, ex);
                        }
                    }

                    foreach (var regFile in moveRegFiles)
                    {
                        //move files
                        string regFilepath = regFile.Location;
                       
                        // The registration file's move task goes into moveContentTasks, so its
                        // result is checked for a Content like any other move.
                        var task = fileManager.MoveObjectFileToIPS(regFile, regFilepath, false);

                        task.ContinueWith(_reportFileCopeProgress1 ?? (_reportFileCopeProgress1 = (reporter) =>
                        {
                            nfileProcessed += 1;
                            var reportPercentage = ((double)nfileProcessed / (double)totalFiles) * 75;

                            progress.Report(new DordanorRequestProgress(requestSpecifier.Header.RequestId.ToString(),
                                reportPercentage, DordanorRequestState.ExecutingRequest));
                        }));

                        moveContentTasks.Add(task);

                        // Each registration file gets its own RegisterComponents run. The request
                        // reuses the original header and carries only that one file.
                        IRegisterComponents registerComponents = new RegisterComponents(_container);

                        var registerReqSpecifier = new DordanorRegisterComponentsRequestSpecifier() { Header = requestSpecifier.Header, Payload = new DordanorRegisterComponentsRequestPayload() { RegistrationFile = new List<RegistrationFile>() { regFile } } };

                        var registerTask = registerComponents.ProcessTask(registerReqSpecifier, userContext, cancellationToken, progress);

                        // Registration completions also increase the shared counter, but they
                        // report through ReportFileDownloadProgress, which swallows exceptions
                        // raised by the progress listener.
                        registerTask.ContinueWith(_reportFileCoevPrk ?? (_reportFileCoevPrk = (reporter) =>
                        {
                            nfileProcessed += 1;
                            var reportPercentage = ((double)nfileProcessed / (double)totalFiles) * 75;

                            ReportFileDownloadProgress(ref progress, requestSpecifier.Header.RequestId.ToString(),
                                                       reportPercentage, DordanorRequestState.ExecutingRequest);

                        }));

                        moveRegFileTasks.Add(registerTask);
                    }

                    try
                    {
                        if (moveContentTasks.Count > 0)
                        {
                            // If any move task faults or is cancelled, WhenAll rethrows, control
                            // jumps to the catch below, and neither the result loop nor the
                            // registration await runs.
                            await Task.WhenAll(moveContentTasks.ToArray());

                            foreach (var task in moveContentTasks)
                            {
                                // The exact-type check admits only results whose runtime type is
                                // Content itself; other results, including null, are left out of
                                // movedContents.
                                if (task.IsCompleted && task.Result != null && task.Result.GetType() == typeof(Content))
                                {
                                    movedContents.Add((Content)task.Result);
                                }
                                else if (task.IsFaulted)
                                {
                                    statusMessages.Add(DordanorResponseMessages.FailedMessageData(DordanorResponseMessages.FailedToMoveContent));
                                }
                            }
                        }

                        if (moveRegFileTasks.Count > 0)
                        {
                            await Task.WhenAll(moveRegFileTasks.ToArray());
                            // Progress is set to a fixed 80 percent only after every registration
                            // run has finished.
                            ReportFileDownloadProgress(ref progress, requestSpecifier.Header.RequestId.ToString(), 80, DordanorRequestState.ExecutingRequest);
                        }

                    }
                    catch (Exception ex)
                    {
                        // Errors from the awaits become status entries instead of aborting the
                        // response.
                        statusMessages.Add(DordanorResponseMessages.FailedMessageData(ex));
                    }
                   
                #endregion

                var responsePayload = new DordanorGetContentResponsePayload();

                // Only the contents collected from completed moves are returned, together with the
                // request's platform information, which already carries the resolved serial
                // number.
                responsePayload.InstallBase = new RegistrationInformation
                {
                    Contents = movedContents,
                    PlatformInformation = requestSpecifier.Payload.InstallBase.PlatformInformation,
                    SystemId = requestSpecifier.Payload.InstallBase.SystemId
                };
                // The filtered registration file list is returned as it stands, whatever the
                // outcome of its moves and registrations.
                responsePayload.RegistrationFile = moveRegFiles;

                response.Payload = responsePayload;
                // One status entry or more turns the whole response into a failure that carries
                // all of the collected messages.
                response.Status = statusMessages.Count == 0 ? DordanorResponseMessages.SuccessfulMessageData() : DordanorResponseMessages.FailedMessageData(statusMessages);
            }
            catch (Exception ex)
            {
                // An exception outside the inner handlers replaces the status, and the payload is
                // left as it was when the exception occurred.
                response.Status = DordanorResponseMessages.FailedMessageData(ex);
                _logger.LogException(_infoId, ex);
            }

            // The final 100 percent report with the Successful state is sent after both the
            // success path and caught failures.
            ReportFileDownloadProgress(ref progress, requestSpecifier.Header.RequestId.ToString(), 100, DordanorRequestState.Successful);
            response.Header.IsComplete = true;
            return response;
        }

        private void ReportFileDownloadProgress(ref IProgress<DordanorRequestProgress> progress, string filename, double percentComplete,
          DordanorRequestState state)
        {
            // Any exception from Report is ignored, including a NullReferenceException when
            // progress is null. The ref parameter is never reassigned.
            try
            {
                // Handle if there are no more listener
                progress.Report(new DordanorRequestProgress(filename, percentComplete, state));
            }
            catch (Exception)
            {

            }
        }
    }
}
