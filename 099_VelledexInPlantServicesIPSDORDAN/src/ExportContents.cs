/*
 * Copies a platform's content files and its other registration files out of the IPS store into a
 * target folder, and returns descriptors of what was moved. ProcessTask starts one
 * MoveObjectFileFromIPS task per content and per remaining registration file, all on a single
 * shared IpsContentRepo whose PlatformId is rewritten before each content move. A continuation on
 * each task counts finished moves and reports per-file progress. All tasks are then awaited
 * together, and their results are sorted by exact type into the response payload. Errors are
 * gathered along the way and the first becomes the status; a completion report and IsComplete
 * follow the outer try block, failure or not.
 */
namespace Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Tasks
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Collections.Generic;
    using System.IO;

    using InPlant.Services.IPS.DORDANOR.Interfaces;
    using InPlant.Services.IPS.DORDANOR.Interfaces.Tasks;
    using InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
    using InPlant.Services.IPS.DORDANOR.Messages;

    using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
    
    using Velledex.InPlant.InformationModel.Platform;

    using Unity;
    using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
    using Velledex.InPlant.Common.Status;
    using Velledex.InPlant.Common.DataTransferObjects;
    using Velledex.InPlant.Common.Helpers;
    using Content = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.Content;

    /// <summary>
    /// Implements IGetContents; the logger and the per-call log id are the only state kept between
    /// calls.
    /// </summary>
    public class ExportContents : IGetContents
    {
        IDordanorLogger _logger;
        /// <summary>
        /// Holds the current request's LogId; every log entry in ProcessTask and its catch blocks
        /// is tagged with it.
        /// </summary>
        private string _infoId = string.Empty;


        public ExportContents(IDordanorLogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Resolves the logger from the Unity container instead of receiving it directly.
        /// </summary>
        public ExportContents(IUnityContainer container)
        {
            _logger = container.Resolve<IDordanorLogger>();
        }


        public async Task<DordanorResponse> ProcessTask(DordanorGetContentRequestSpecifier requestSpecifier, DordanorUserContext userContext, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {
            IProgress<DordanorRequestProgress> _progress = progress;
            _infoId = requestSpecifier.Header.LogId;

            DordanorResponse result = new DordanorResponse();
            // Each call gets a fresh ResponseId, while RequestId is copied from the request;
            // IsComplete stays false until the very end.
            result.Header = new DordanorResponseHeader()
            {
                ResponseId = Guid.NewGuid(),
                RequestId = requestSpecifier.Header.RequestId,
                IsComplete = false
            };
            try
            {
                cancellationToken.ThrowIfCancellationRequested();
                // The serial number is overwritten in place on the caller's object, so the
                // PlatformInformation echoed in the payload later carries the resolved parent
                // value.
                requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber = Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository.Helper.ResolveToParentSerialNumber(requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber);
                var iContents = requestSpecifier.Payload.InstallBase.Contents;
                var dRs = ((DordanorGetContentRequestPayload)requestSpecifier.Payload).RegistrationFile;
                if (dRs != null)
                {
                    // Only registration files whose serial number differs from this machine's FQDN
                    // are kept for moving.
                    dRs = ((DordanorGetContentRequestPayload)requestSpecifier.Payload).RegistrationFile
                    .Where(x => x.SystemAttributes.SerialNumber != Names.GetFQDN()) // filter out RF's for this platform, as they are to be copied down .
                    .ToList();
                }
                else
                {
                    dRs = new List<RegistrationFile>();
                }
                var oContents = new List<Content>(); ;
                var oRegFiles = new List<RegistrationFile>();
                string platformId = requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber;
                // One repository object serves every move; its PlatformId starts as the resolved
                // serial, is rewritten per content below, and the registration-file loop keeps
                // whatever the last content set.
                IpsContentRepo contentsHelper = new IpsContentRepo() { PlatformId = platformId };
                var tasks = new List<Task<object>>();
                var errorStatus = new List<Status>();
                // The total counts the filtered registration records, not the requested ones, so
                // with 8 contents and 3 remaining records the total is 11. A null RegistrationFile
                // list counts as empty.
                int totalFiles = (iContents.Count + dRs.Count);
                int nfileProcessed = 0;
                _logger.LogInfo(_infoId, string.Format("Exporting {0} Contents and {1} RFs", iContents.Count, dRs.Count));
                foreach (Content content in iContents)
                {
                    // Reports nfileProcessed/totalFiles as a fraction under the request id, e.g. 4
                    // of 11 gives about 0.36, whereas the continuations report through
                    // ReportFileDownloadProgress on a 0–90 scale.
                    double perComplete = ((double)nfileProcessed / (double)totalFiles);
                    _progress.Report(new DordanorRequestProgress(requestSpecifier.Header.RequestId.ToString(), perComplete, DordanorRequestState.InProgress));
                    try
                    {
                        var contentFileOnDisk = content.Location;
                        // platformId is rebuilt from the content's Location and becomes the
                        // subfolder under TargetLocation that receives the copy.
                        platformId = Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository.Helper.GetLastFolderNameFromPath(contentFileOnDisk);

                        string replicatedContentFileOnDisk = Path.Combine(((DordanorGetContentRequestPayload)requestSpecifier.Payload).TargetLocation, platformId, Path.GetFileName(contentFileOnDisk));
                        if (content.ContentTypeDetail.ContentType == ContentType.PcControlDb)
                        {
                            // To avoid collision of Depot digester file names with Component names under the same platform and same model number
                            // the content download path is modified to the PC folder.
                            replicatedContentFileOnDisk = Path.Combine(((DordanorGetContentRequestPayload)requestSpecifier.Payload).TargetLocation, "PC", Path.GetFileName(contentFileOnDisk));
                            // Only PC control databases pass the folder-derived platform id to the
                            // repository; every other content is moved with an empty PlatformId.
                            contentsHelper.PlatformId = platformId;
                        }
                        else
                        {
                            contentsHelper.PlatformId = String.Empty;
                        }

                        // The move is started without awaiting, so all files are in flight
                        // together and are collected later by WhenAll.
                        var task = contentsHelper.MoveObjectFileFromIPS(content, replicatedContentFileOnDisk, true);
                        // ContinueWith runs whether the move succeeds or faults, so the counter
                        // also advances for failed files; the continuation task itself is neither
                        // kept nor awaited.
                        task.ContinueWith(
                            reporter =>
                            {
                                nfileProcessed += 1;
                                // Per-file progress is reported under the content's AppId rather
                                // than the request id.
                                ReportFileDownloadProgress(ref progress, content.AppId, totalFiles, nfileProcessed, DordanorRequestState.InProgress);
                            }
                        );
                        tasks.Add(task);
                    }
                    catch (Exception ex)
                    {
                        // An exception thrown while starting a move is recorded in errorStatus,
                        // which sets the response status below.
                        errorStatus.Add(DordanorResponseMessages.FailedMessageData(ex));
                        _logger.LogException(_infoId, ex);
                    }

                }



                // This loop has no per-item try/catch, so an exception while starting one of these
                // moves jumps to the outer catch, and the payload is never built from the earlier
                // moves.
                foreach (RegistrationFile regFile in dRs)
                {
                    double perComplete = ((double)nfileProcessed / (double)totalFiles);
                    _progress.Report(new DordanorRequestProgress(requestSpecifier.Header.RequestId.ToString(), perComplete, DordanorRequestState.InProgress));

                    platformId = Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository.Helper.GetLastFolderNameFromPath(regFile.Location);
                    string replicatedRegFile = Path.Combine(((DordanorGetContentRequestPayload)requestSpecifier.Payload).TargetLocation, platformId, Path.GetFileName(regFile.Location));
                    var task = contentsHelper.MoveObjectFileFromIPS(regFile, replicatedRegFile, true);
                    task.ContinueWith(
                            reporter2 =>
                            {
                                nfileProcessed += 1;
                                ReportFileDownloadProgress(ref progress, regFile.SystemId, totalFiles, nfileProcessed, DordanorRequestState.InProgress);
                            }
                        );
                    tasks.Add(task);
                }



                // If any move faults, WhenAll rethrows; each fault is collected per task below,
                // so results from moves that succeeded are kept.
                try
                {
                    await Task.WhenAll(tasks.ToArray());
                }
                catch (Exception)
                {
                }



                // Reading Result of a faulted or canceled task throws an AggregateException, which
                // the catch below logs and adds to errorStatus. Results that are null, or of any
                // type other than exactly Content or RegistrationFile, are left out.
                foreach (Task<object> task in tasks)
                {
                    try
                    {
                        if (task.IsCompleted)
                        {
                            if (task.Result != null && task.Result.GetType() == typeof(Content))
                            {
                                oContents.Add((Content)task.Result);
                            }
                            else if (task.Result != null && task.Result.GetType() == typeof(RegistrationFile))
                            {
                                oRegFiles.Add((RegistrationFile)task.Result);
                            }

                        }
                        else if (task.IsFaulted)
                        {
                            errorStatus.Add(DordanorResponseMessages.FailedMessageData(DordanorResponseMessages.FailedToMoveContent));
                        }
                    }
                    catch (Exception ex)
                    {
                        errorStatus.Add(DordanorResponseMessages.FailedMessageData(ex));
                        _logger.LogException(_infoId, ex);
                    }
                }

                result.Payload = new DordanorGetContentResponsePayload()
                {
                    InstallBase = new Velledex.InPlant.InformationModel.Platform.RegistrationInformation()
                    {
                        Contents = oContents,
                        PlatformInformation = requestSpecifier.Payload.InstallBase.PlatformInformation,
                        SystemId = requestSpecifier.Payload.InstallBase.SystemId
                    },
                    RegistrationFile = oRegFiles
                };
                // Success is the default; when errors were gathered, the first one recorded wins,
                // so a start failure in the content loop outranks later move faults.
                result.Status = DordanorResponseMessages.SuccessfulMessageData();
                if (errorStatus.Count > 0)
                {
                    result.Status = errorStatus[0];
                }
            }
            catch (Exception ex)
            {
                // Any failure outside the per-item handling replaces the status and leaves Payload
                // unset.
                result.Status = DordanorResponseMessages.FailedMessageData(ex);
                _logger.LogException(_infoId, ex);
            }

            //Report the completion status for the task.
            progress.Report(new DordanorRequestProgress(requestSpecifier.Header.RequestId.ToString(), 100, DordanorRequestState.Completed));
            result.Header.IsComplete = true;
            return result;
        }

        /// <summary>
        /// Scales position/totalFileSize to the 0–90 range, e.g. 4 of 11 files gives about 32.7.
        /// Zero or negative inputs report 0, and any exception from Report is swallowed so that it
        /// cannot fault the calling continuation.
        /// </summary>
        private void ReportFileDownloadProgress(ref IProgress<DordanorRequestProgress> progress, string filename, double totalFileSize, double position, DordanorRequestState state)
        {
            try
            {
                double percent = 0;
                if (position > 0 && totalFileSize > 0)
                {
                    percent = (position / totalFileSize) * 90;
                }
                progress.Report(new DordanorRequestProgress(filename, percent, state));
            }
            catch (Exception) { }
        }

    }

}
