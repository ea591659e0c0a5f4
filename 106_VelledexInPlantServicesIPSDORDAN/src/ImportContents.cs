/*
 * Imports content manifests and registration files by starting one background move into the IPS
 * repository for each item, with progress reported as items are queued. After all moves finish, it
 * collects the moved objects by their exact runtime type. Each registration file is then saved to
 * both the DORDANOR and the IPS repository. The shared `repo.PlatformId` is rewritten while
 * contents are scanned, so its final value decides where registration files go. Per-item errors
 * are gathered rather than stopping the import, and any gathered error fails the response, which
 * still lists what moved.
 */
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.InformationModel.Platform;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
using Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Content = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.Content;

namespace Velledex.InPlant.Services.IPS.DORDANOR.MockServices.Tasks
{
    public class ImportContents : IGetContents
    {
        private const String _infoId = "ImportContents";

        private IDordanorLogger _logger;

        public ImportContents(IDordanorLogger logger)
        {
            this._logger = logger;
        }

        public ImportContents(IUnityContainer container)
        {
            this._logger = container.Resolve<IDordanorLogger>();
        }

        public async Task<DordanorResponse> ProcessTask(DordanorGetContentRequestSpecifier requestSpecifier, DordanorUserContext userContext, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {
            var responseSpecifier = new DordanorResponse();

            responseSpecifier.Header = new DordanorResponseHeader
            {
                ResponseId = Guid.NewGuid(),
                RequestId = requestSpecifier.Header.RequestId,
                IsComplete = false
            };

            try
            {
                cancellationToken.ThrowIfCancellationRequested();

                var bulkLoadContents = requestSpecifier.Payload.InstallBase.Contents;
                // The cast throws if the payload is not an DordanorGetContentRequestPayload; the outer
                // catch turns that into a failed response.
                var bulkLoadRfs = ((DordanorGetContentRequestPayload)requestSpecifier.Payload).RegistrationFile;

                var filteredContents = new List<Content>();
                var filteredRfs = new List<RegistrationFile>();

                var repo = new IpsContentRepo { PlatformId = requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber };
                var moveFiles = new List<Task<object>>();
                var contentImportErrorStatus = new List<Status>();
                // Total item count used as the progress denominator; when both lists are empty
                // neither loop runs, so it is never divided by zero.
                var contentCount = bulkLoadContents.Count + bulkLoadRfs.Count;
                var contentProcessed = 0;
                _logger.LogInfo(_infoId, String.Format("Importing {0} Contents and {1} RFs", bulkLoadContents.Count, bulkLoadRfs.Count));
                
                // Move the content Manifest files to the repository
                foreach (var content in bulkLoadContents)
                {
                    // Contents fill 0–50% when registration files follow and 0–75% otherwise; e.g.
                    // 4 contents, 2 RFs: contentCount 6, third content (processed 2) reports
                    // 2/6*50 ≈ 16.7.
                    var percentComplete = ((contentProcessed / (double)contentCount) * (bulkLoadRfs.Count > 0 ? 50 : 75));
                    progress.Report(new DordanorRequestProgress(requestSpecifier.Header.RequestId.ToString(), percentComplete, Interfaces.Specifiers.DordanorRequestState.Processing));
                    try
                    {
                        // The prefix is the CMS package extension followed by a hyphen, marking a
                        // platform id appended to the extension.
                        var prefix = String.Format("{0}-", Helper.CmsPackageExtention);
                        if (content.ContentTypeDetail.ContentType == ContentType.CmsPackageUpdate)
                        {
                            // Package updates are stored under the local machine's fully qualified
                            // name, and this value stays on `repo` for later items.
                            repo.PlatformId = Common.Helpers.Names.GetFQDN();
                        }
                        else if (Helper.DordanorStringContains(System.IO.Path.GetExtension(content.Location), prefix))
                        {
                            var ext = System.IO.Path.GetExtension(content.Location);
                            repo.PlatformId = ext.Replace(prefix, String.Empty);
                            content.Location = content.Location.Replace(ext, Helper.CmsPackageExtention);
                        }

                        string sourceFile = content.Location;
                        // A fresh repository captures the current PlatformId, so later changes to
                        // `repo` do not redirect moves already queued.
                        var contentRepo = new IpsContentRepo { PlatformId = repo.PlatformId };

                        // If the token is already cancelled, the task is cancelled without
                        // running, which surfaces later at the WhenAll and Result checks.
                        var t = Task.Run(() => contentRepo.MoveObjectFileToIPS(content, sourceFile), cancellationToken);
                        moveFiles.Add(t);
                    }
                    catch (Exception ex)
                    {
                        contentImportErrorStatus.Add(DordanorResponseMessages.FailedMessageData(ex));
                        _logger.LogInfo(_infoId, ex.Message);
                    }
                    contentProcessed++;
                }

                // Move the Registration file itself
                foreach (var rf in bulkLoadRfs)
                {
                    // Registration files continue on a 0–75% scale, e.g. 4 contents and 2 RFs: the
                    // first RF reports 4/6*75 = 50.
                    var percentComplete = ((contentProcessed / (double)contentCount) * 75);
                    progress.Report(new DordanorRequestProgress(requestSpecifier.Header.RequestId.ToString(), percentComplete, Interfaces.Specifiers.DordanorRequestState.Processing));
                    try
                    {
                        string sourceFile = rf.Location;

                        // Uses the shared `repo`, so every registration file goes to whatever
                        // PlatformId the content loop left, or the request serial number if none
                        // changed it.
                        var t = Task.Run(() => repo.MoveObjectFileToIPS(rf, sourceFile), cancellationToken);
                        moveFiles.Add(t);
                    }
                    catch (Exception ex)
                    {
                        contentImportErrorStatus.Add(DordanorResponseMessages.FailedMessageData(ex));
                        _logger.LogInfo(_infoId, ex.Message);
                    }
                    contentProcessed++;
                }

                // Wait for all the file copies to complete
                try
                {
                    // WhenAll throws once for the first fault or cancellation, so only one error
                    // is added here, and the 100% report is skipped.
                    await Task.WhenAll(moveFiles.ToArray());
                    progress.Report(new DordanorRequestProgress(requestSpecifier.Header.RequestId.ToString(), 100, Interfaces.Specifiers.DordanorRequestState.Processing));
                }
                catch (Exception ex)
                {
                    contentImportErrorStatus.Add(DordanorResponseMessages.FailedMessageData(ex));
                    _logger.LogInfo(_infoId, ex.Message);
                }

                
                foreach (var moveFile in moveFiles)
                {
                    try
                    {
                        // Reading Result on a faulted or cancelled task rethrows, so such a task
                        // adds a second error entry below; null results and exact-type mismatches
                        // (including subclasses) are dropped without an error.
                        if (moveFile.Result != null && moveFile.Result.GetType() == typeof(Content))
                        {
                            filteredContents.Add((Content)moveFile.Result);
                        }
                        else if (moveFile.Result != null && moveFile.Result.GetType() == typeof(RegistrationFile))
                        {
                            filteredRfs.Add((RegistrationFile)moveFile.Result);
                            // Move the Registration file itself
                            new DordanorContentRepo { PlatformId = requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber }.SaveRegistrationFile((RegistrationFile)moveFile.Result);
                            // Each registration file is saved to both the DORDANOR and the IPS
                            // repository, keyed by the request's serial number rather than the
                            // PlatformId changed during the content loop.
                            new IpsContentRepo { PlatformId = requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber }.SaveRegistrationFile((RegistrationFile)moveFile.Result);
                        }
                    }
                    catch (Exception ex)
                    {
                        contentImportErrorStatus.Add(DordanorResponseMessages.FailedMessageData(ex));
                        _logger.LogInfo(_infoId, ex.Message);
                    }
                }
                
                responseSpecifier.Payload = new DordanorGetContentResponsePayload
                {
                    // At this point the contents in InstallBase are physically moved and the serial numbers on them are no longer valid - we need to give back a clean InstallBase
                    InstallBase = new RegistrationInformation
                    {
                        Contents = filteredContents,
                        PlatformInformation = requestSpecifier.Payload.InstallBase.PlatformInformation,
                        SystemId = requestSpecifier.Payload.InstallBase.SystemId
                    },
                    RegistrationFile = filteredRfs
                };

                // Errors collected from individual moves fail the response; the items that did
                // move are still returned.
                responseSpecifier.Status = contentImportErrorStatus.Count == 0 ? DordanorResponseMessages.SuccessfulMessageData() : DordanorResponseMessages.FailedMessageData(contentImportErrorStatus);

            }
            catch (Exception ex)
            {
                // Reached on cancellation before any work starts, on a failed payload cast, or on
                // null request members; the payload is left unset in that case.
                responseSpecifier.Status = DordanorResponseMessages.FailedMessageData(ex);
                _logger.LogInfo(_infoId, ex.Message);
            }

            // Completion is flagged on both the success and the failure path, so callers can rely
            // on it regardless of status.
            responseSpecifier.Header.IsComplete = true;
            return await Task.FromResult(responseSpecifier);
        }
    }
}
