/*
 * Imports the CMS content items and registration files named in a get-content request into the IPS
 * content store, and builds a response listing what was moved. ProcessTask filters and normalises
 * the inputs, picks a platform id for each content item from its content type, file extension or
 * folder name, then starts one move task per item on a shared IpsContentRepo and awaits them all.
 * Finished results are sorted by exact runtime type; registration files are also saved to
 * DordanorContentRepo. Per-item failures are gathered into the response status, and progress is
 * reported as moves finish and once more at 100 when the call ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using Velledex.InPlant.InformationModel.Platform;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks;
using Unity;
using Velledex.InPlant.Common.Helpers;
using Velledex.InPlant.Common.Status;
using System.IO;
using Velledex.InPlant.Common.DataTransferObjects;
using Content = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.Content;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Disconnected.Tasks
{
    public class ImportContents : IGetContents
    {
        IDordanorLogger _logger;
        /// <summary>
        /// Log correlation id, overwritten from the request header on every ProcessTask call and
        /// passed to every log entry, so one instance shared by concurrent calls would mix their
        /// ids.
        /// </summary>
        string _infoId = string.Empty;

        public ImportContents(IDordanorLogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Resolves the logger from the container instead of taking it directly; both constructors
        /// leave the same single dependency set.
        /// </summary>
        public ImportContents(IUnityContainer container)
        {
            _logger = container.Resolve<IDordanorLogger>();
        }

        public async Task<DordanorResponse> ProcessTask(DordanorGetContentRequestSpecifier requestSpecifier, DordanorUserContext userContext, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {
            this._infoId = requestSpecifier.Header.LogId;
            // Created before the try so that both the success path and the outer catch fill the
            // same response, which is always returned with IsComplete set.
            DordanorResponse importContentsResponse = new DordanorResponse()
            {
                Header = new DordanorResponseHeader()
                {
                    ResponseId = Guid.NewGuid(),
                    RequestId = requestSpecifier.Header.RequestId,
                    IsComplete = false
                }
            };
            try
            {
                cancellationToken.ThrowIfCancellationRequested();

                List<Content> cmsContents = requestSpecifier.Payload.InstallBase.Contents;
                // The registration file list exists only on the concrete get-content payload type,
                // hence the cast.
                List<RegistrationFile> registrationFiles = ((DordanorGetContentRequestPayload)requestSpecifier.Payload).RegistrationFile;

                if (registrationFiles != null)
                {
                    // Drops registration files whose serial number equals this machine's FQDN; a
                    // null list becomes empty so the count and loop below need no null checks.
                    registrationFiles = registrationFiles.Where(x => x.SystemAttributes.SerialNumber != Names.GetFQDN()).ToList();
                }
                else
                {
                    registrationFiles = new List<RegistrationFile>();
                }

                List<Content> movedCmsContents = new List<Content>();
                List<RegistrationFile> movedRegistrationFiles = new List<RegistrationFile>();

                if (requestSpecifier.Payload.InstallBase.PlatformInformation != null)
                {
                    // Replaces the incoming platform serial number with its parent serial number,
                    // and the response echoes this resolved value.
                    requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber = Helper.ResolveToParentSerialNumber(requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber);
                }

                IpsContentRepo ipsRepo = new IpsContentRepo()
                {
                    PlatformId = requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber
                };
                List<Task<object>> tasks = new List<Task<object>>();

                List<Status> failedStatus = new List<Status>();

                // Denominator for progress: for example 3 contents and 1 registration file give 4,
                // so the second finished content reports 2 / 4 * 75 = 37.5.
                int totalFiles = cmsContents.Count + registrationFiles.Count;
                int nfileProcessed = 0;

                this._logger.LogInfo(this._infoId, string.Format("Importing {0} Contents and {1} RFs", cmsContents.Count, registrationFiles.Count));

                foreach (Content c in cmsContents)
                {
                    // PlatformId is cleared for every item so a value chosen for one content never
                    // carries into the next; an item that passes the folder-name check below is
                    // moved with an empty PlatformId.
                    ipsRepo.PlatformId = string.Empty;

                    try
                    {
                        bool isSuccess = true;

                        // Extensions of the form "<CmsPackageExtention>-<id>" carry a platform id:
                        // the id is cut out in lower case and the location is renamed back to the
                        // plain package extension before moving.
                        string cmsPackageExtentionDash = string.Format("{0}-", Helper.CmsPackageExtention);
                        if (c.ContentTypeDetail.ContentType == ContentType.CcapCms)
                        {
                            ipsRepo.PlatformId = Names.GetFQDN();
                        }
                        else if (Helper.DordanorStringContains(Path.GetExtension(c.Location), cmsPackageExtentionDash))
                        {
                            string ext = Path.GetExtension(c.Location);
                            ipsRepo.PlatformId = ext.ToLower().Replace(cmsPackageExtentionDash.ToLower(), string.Empty);
                            c.Location = c.Location.Replace(ext, Helper.CmsPackageExtention);
                        }
                        else if (!Helper.ValidateSerialNumber(Helper.GetLastFolderNameFromPath(c.Location), false))
                        {
                            var msg = DordanorResponseMessages.ParseCode(DordanorResponseMessages.InvalidPlatform);
                            failedStatus.Add(DordanorResponseMessages.FailedMessageData(msg));
                            isSuccess = false;
                        }

                        if (isSuccess)
                        {
                            Task<object> task = ipsRepo.MoveObjectFileToIPS(c, c.Location, false);
                            // The continuation runs when the move ends, whether it succeeded or
                            // faulted, and maps finished files onto 0–75 percent.
                            task.ContinueWith((reporter) =>
                            {
                                nfileProcessed++;
                                double val = ((double)nfileProcessed / (double)totalFiles * 75);
                                progress.Report(new DordanorRequestProgress(requestSpecifier.Header.RequestId.ToString(), val, DordanorRequestState.Progress));
                            });
                            tasks.Add(task);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions thrown while preparing or starting one item are recorded and
                        // the loop moves on to the next item.
                        failedStatus.Add(DordanorResponseMessages.FailedMessageData(ex));
                        this._logger.LogInfo(this._infoId, ex.Message);
                    }
                }

               
                // Registration files are moved with whatever PlatformId the repo holds once the
                // content loop ends: the resolved platform serial when there were no contents,
                // otherwise the value left by the last content.
                foreach (var rf in registrationFiles)
                {
                    try
                    {
                        var rfsourceFilePath = rf.Location;
                        Task<object> task = ipsRepo.MoveObjectFileToIPS(rf, rfsourceFilePath, false);
                        task.ContinueWith((reporter2) =>
                        {
                            nfileProcessed++;
                            // Registration-file progress uses the helper's 0–90 scale and reports
                            // the file's SystemId as the progress name.
                            ReportFileDownloadProgress(ref progress, rf.SystemId, totalFiles, nfileProcessed, DordanorRequestState.Progress);
                        });
                        tasks.Add(task);
                    }
                    catch (Exception ex)
                    {
                        failedStatus.Add(DordanorResponseMessages.FailedMessageData(ex));
                        this._logger.LogInfo(this._infoId, ex.Message);
                    }
                }


                // If any move task faults, this await rethrows and control jumps to the outer
                // catch, so the response gets that failure as its status and no payload.
                await Task.WhenAll(tasks.ToArray());

                DordanorContentRepo add = new DordanorContentRepo();

                foreach (var task in tasks)
                {
                    try
                    {
                        if (task.IsCompleted == true)
                        {
                            // Results are matched on their exact runtime type, so null results,
                            // subclasses and any other type are left out of the response without a
                            // failure entry.
                            if (task.Result != null && task.Result.GetType() == typeof(Content))
                            {
                                movedCmsContents.Add((Content)task.Result);
                            }
                            else if (task.Result != null && task.Result.GetType() == typeof(RegistrationFile))
                            {
                                var tresult = (RegistrationFile)task.Result;
                                movedRegistrationFiles.Add(tresult);
                                // Registration files are also saved to the local DORDANOR content
                                // repository, not only returned in the response.
                                add.SaveRegistrationFile(tresult);
                            }
                        }
                        else if (task.IsFaulted)
                        {
                            failedStatus.Add(DordanorResponseMessages.FailedMessageData(DordanorResponseMessages.FailedToMoveContent));
                        }
                    }
                    catch (Exception ex1)
                    {
                        failedStatus.Add(DordanorResponseMessages.FailedMessageData(ex1));
                        this._logger.LogInfo(this._infoId, ex1.Message);
                    }
                }

                // The payload holds only the items that were actually moved, alongside the
                // request's (resolved) platform information and system id.
                importContentsResponse.Payload = new DordanorGetContentResponsePayload()
                {
                    InstallBase = new RegistrationInformation()
                    {
                        Contents = movedCmsContents,
                        PlatformInformation = requestSpecifier.Payload.InstallBase.PlatformInformation,
                        SystemId = requestSpecifier.Payload.InstallBase.SystemId,
                    },
                    RegistrationFile = movedRegistrationFiles
                };
                // Success only when no failures were gathered; otherwise every collected failure
                // is combined into one status while the moved items stay in the payload.
                importContentsResponse.Status = failedStatus.Count == 0 ? DordanorResponseMessages.SuccessfulMessageData() : DordanorResponseMessages.FailedMessageData(failedStatus);
            }
            catch (Exception ex)
            {
                importContentsResponse.Status = DordanorResponseMessages.FailedMessageData(ex);
                this._logger.LogInfo(this._infoId, ex.Message);
            }
            // Runs after both success and failure, so callers always see a final 100 percent
            // Complete report before the response returns.
            progress.Report(new DordanorRequestProgress(requestSpecifier.Header.RequestId.ToString(), 100, DordanorRequestState.Complete));
            importContentsResponse.Header.IsComplete = true;
            return importContentsResponse;
        }
        /// <summary>
        /// Scales position / total onto 0–90 (for example 3 of 4 gives 67.5), reports 0 when either
        /// value is not positive, and swallows any exception thrown by the progress sink.
        /// </summary>
        private void ReportFileDownloadProgress(ref IProgress<DordanorRequestProgress> progress, string filename, double totalFileSize, double position, DordanorRequestState state)
        {
            try
            {
                double val = 0;
                if (position > 0 && totalFileSize > 0)
                {
                    val = ((double)position / (double)totalFileSize * 90);
                }
                progress.Report(new DordanorRequestProgress(filename, val, state));
            }
            catch (Exception)
            {
                //Ignore errors
            }
        }
    }
}
