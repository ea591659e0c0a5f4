/*
 * Handles a get-content request for one platform. It resolves the request's serial number to its
 * parent, builds the list of contents to fetch, starts a cloud download for each ordinary content
 * and writes license key and documentation entries locally, then waits for every download. Each
 * gathered content is then made into a package by the activation repository where it is a license
 * or documentation item, and re-read to check its metadata. It is then moved into the IPS content
 * store or copied to the request's target location, and every non-license package is revised
 * through the transcriber service. A failure in one content becomes a status entry instead of
 * ending the run, and the response lists only the contents that got through.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Common.Helpers;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.Common.UserManager.Models;
using Velledex.InPlant.InformationModel.Platform;
using Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Proxy;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using Velledex.InPlant.Services.IPS.DORDANOR.Common;
using Velledex.InPlant.Services.IPS.PackageTranscriberService;
using Velledex.InPlant.Services.IPS.PackageTranscriberService.Interface;
using Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Proxy.VelledexCloudServices;
using Velledex.InPlant.Common.Crypthograpy.SystemSecurity;
using ContentType = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.ContentType;
using VelledexCloudServices = Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Proxy.VelledexCloudServices;
using Unity;


namespace Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Tasks
{
    /// <summary>
    /// Request handler whose only per-call state is _infoId, which each ProcessTask call overwrites
    /// and then uses as the identifier for every log and final progress call in that run.
    /// </summary>
    public class GetContents : IGetContents
    {
        #region Fields

        private IDordanorLogger _logger;
        /// <summary>
        /// Set only by the container constructor; with the logger-only constructor it stays null
        /// and is handed as is to each DownloadContent created in ProcessTask.
        /// </summary>
        private Unity.IUnityContainer _container;
        /// <summary>
        /// Log identifier of the current request, copied from the request header at the start of
        /// ProcessTask.
        /// </summary>
        private string _infoId = string.Empty;

        #endregion

        #region Construcrors

        /// <summary>
        /// Takes only a logger, so _container is left null for any later DownloadContent.
        /// </summary>
        public GetContents(IDordanorLogger logger)
        {
            _logger = logger;
        }

        public GetContents(Unity.IUnityContainer container)
        {
            _container = container;
            // The logger is resolved from the container, so the container must have an
            // IDordanorLogger registered before this constructor runs.
            _logger = container.Resolve<IDordanorLogger>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Scales the share of processed items to a ceiling, for example 3 of 4 with a ceiling of
        /// 75 gives 56.25; it is only called inside the download loop, where totalFiles is at least
        /// 1.
        /// </summary>
        private double ReportProgressPercentage(int nfileProcessed, int totalFiles, double maxPercentComplete)
        {
            return ((double)nfileProcessed / (double)totalFiles) * maxPercentComplete;
        }

        /// <summary>
        /// Always returns a response. Errors are turned into status entries or a single failed
        /// status rather than thrown, and the header is marked complete after a final 100 percent
        /// progress report.
        /// </summary>
        public async Task<DordanorResponse> ProcessTask(DordanorGetContentRequestSpecifier requestSpecifier
            , DordanorUserContext userContext
            , CancellationToken cancellationToken
            , IProgress<DordanorRequestProgress> progress)
        {
            //Report Progress
            IProgress<DordanorRequestProgress> _progress = progress;
            // Stored in the field so the private helpers and catch blocks can log under the same
            // identifier.
            _infoId = requestSpecifier.Header.LogId;
            //Create the response
            DordanorResponseHeader header = new DordanorResponseHeader()
            {
                ResponseId = Guid.Empty,
                RequestId = requestSpecifier.Header.RequestId,
                IsComplete = false
            };

            // Created before the try so the outer catch can still set a failed status on it.
            DordanorResponse response = new DordanorResponse() { Header = header };

            // Any exception not caught by the inner handlers lands in the outer catch, which
            // replaces the whole status with one failure.
            try
            {
                // If the payload is not a DordanorGetContentRequestPayload, the cast throws and
                // the request fails through the outer catch.
                string targetLocation = ((DordanorGetContentRequestPayload)requestSpecifier.Payload).TargetLocation;

                // Cancellation is checked once here, before any work; a cancelled token throws
                // OperationCanceledException, which the outer catch records as a failed status.
                cancellationToken.ThrowIfCancellationRequested();
                // The serial number is replaced in place in the request's own platform
                // information, so the caller sees the parent serial afterwards and every later
                // path and lookup uses it.
                requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber = Helper.ResolveToParentSerialNumber(requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber);
                string uniqueSerialNumber = requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber;
                // Gives both the root that the target location is compared against and the store
                // into which license packages are moved.
                IpsContentRepo ipsContentRepository = new IpsContentRepo()
                {
                    PlatformId = uniqueSerialNumber
                };

                // The request type is set before mapping so the mapped request carries it; this
                // also changes the caller's header.
                requestSpecifier.Header.RequestType = DordanorRequestType.GetLicenseActivationRequest;
                // The mapped request supplies the authentication information and user context
                // passed to every download.
                Request request = CloudServicesObjectMapper.MapRequest(requestSpecifier, userContext);

                // Only the first requested content decides the path; an empty list throws here and
                // fails the whole request.
                Content firtRequestedContent = requestSpecifier.Payload.InstallBase.Contents[0];
                // Collects one failure entry per problem; an empty list at the end means a
                // successful status.
                var responseStatus = new List<Velledex.InPlant.Common.Status.Status>();
                // Holds the download tasks started in the loop so they can be awaited together and
                // read afterwards.
                var progressTokens = new List<Task<Content>>();
                // Contents ready for packaging: local entries are added during the loop and
                // downloaded ones after the wait.
                var contents = new List<Content>();

                var contentsToDownload = new List<ContentsToDownload>();


                //If content is a license activation template, create the contentToDownload
                if (firtRequestedContent.ContentTypeDetail.ContentType == ContentType.LicenseActivationTemplate)
                {
                    // A license activation template is fetched on its own, as a copy of the first
                    // content; IsNewContent keeps its default false, but that flag is not checked
                    // on the download branch this content takes.
                    contentsToDownload = new List<ContentsToDownload>() { new ContentsToDownload {
                        Content = new Content(){AppId=firtRequestedContent.AppId,Description=firtRequestedContent.Description,Id=firtRequestedContent.Id,Version=firtRequestedContent.Version,ContentTypeDetail =firtRequestedContent.ContentTypeDetail},
                            SerialNumber = uniqueSerialNumber } };
                }
                else
                {
                    // Every other request is expanded from the install base, the registration
                    // information and the registration file.
                    contentsToDownload = ParsePayload((DordanorGetContentRequestPayload)requestSpecifier.Payload);
                }

                int CompletedRequests = 0;
                // Becomes the content list of both the response and the request once all contents
                // are processed.
                var ContentsAdded = new List<Content>();
                int totalFiles = contentsToDownload.Count;
                // Advanced after each progress report; download continuations advance it as they
                // finish, so download reports follow completion order, not list order.
                int nfileProcessed = 0;
                

                // Each content has its own try block, so one failure adds a status entry and the
                // loop moves on to the next content.
                foreach (ContentsToDownload ctd in contentsToDownload)
                {
                    // Describes the single content being fetched, with the same name, version and
                    // component type as the file request built below.
                    RequestSystemInformation requestSystemInformation = new RequestSystemInformation()
                    {
                        SerialNumber = uniqueSerialNumber,
                        RequestContents = new RequestContent[] { new RequestContent() { Name = Helper.MapContentName(ctd.Content), Version = ctd.Content.Version, CloudServicesContentType = CloudServicesObjectMapper.MapContentTypeToComponentType(ctd.Content.ContentTypeDetail.ContentType) } }
                    };

                    // The three branches below cover downloadable types, new license key files and
                    // new documentation. A license key file or documentation entry that is not new
                    // matches none of them and is neither fetched nor added.
                    try
                    {
                        //handling documentation differently
                        if (ctd.Content.ContentTypeDetail.ContentType != ContentType.Documentation && ctd.Content.ContentTypeDetail.ContentType != ContentType.LicenseFileTemplate)
                        {
                            #region Get the contents from Cloudservices

                            // Everything except documentation and license key files is downloaded
                            // from the cloud service under the request's authentication.
                            var file = new VelledexCloudServices.FileRequest
                            {
                                AuthenticationInformation = request.AuthenticationInformation,
                                SerialNumber = uniqueSerialNumber,
                                ApplicationName = Helper.MapContentName(ctd.Content),
                                ApplicationVersion = ctd.Content.Version,
                                ContentType = CloudServicesObjectMapper.MapContentTypeToComponentType(ctd.Content.ContentTypeDetail.ContentType)
                            };

                            // A fresh downloader is created for each content and given the
                            // container field.
                            DownloadContent dw = new DownloadContent(_container);
                            // The download task is not awaited here, so all downloads run at once
                            // and are awaited together after the loop.
                            var result = dw.Download(file, requestSystemInformation, request.AuthenticationInformation, request.UserContext, progress);
                            // The continuation only reports progress. Its own task is discarded,
                            // so the later wait covers the downloads but not these reports.
                            result.ContinueWith(result1 =>
                           {
                               // Every branch below reassigns this value, so the initial value is
                               // never reported.
                               DordanorRequestState state = DordanorRequestState.ExecutedButNotCompleted;
                               if (result1.IsFaulted)
                               {
                                   state = DordanorRequestState.Failed;
                               }
                               else if (result1.IsCanceled)
                               {
                                   state = DordanorRequestState.Cancelled;
                               }
                               else
                               {
                                   state = DordanorRequestState.ExecutedButNotCompleted;
                               }

                               // The percentage uses the count as it is when this continuation
                               // runs, scaled to at most 75, which leaves the last quarter for the
                               // final report.
                               ReportFileDownloadProgress(ref _progress, ctd.Content.Description, ReportProgressPercentage(nfileProcessed, totalFiles, 75), state);
                               nfileProcessed++;
                           });
                            // A null task would make the later wait and result loop throw, so only
                            // real tasks are kept.
                            if (result != null)
                                progressTokens.Add(result);

                            CompletedRequests++;
                            #endregion
                        }
                        else if( ctd.IsNewContent && ctd.Content.ContentTypeDetail.ContentType == ContentType.LicenseFileTemplate)
                        {
                            #region  Get the Local Contents  (for license key files only)

                            // The key file goes under a temp folder named after the serial number.
                            // The .dat suffix is what later routes this content to
                            // CreateLicensePackage.
                            string fileNname = Path.Combine(Path.GetTempPath(), uniqueSerialNumber, Helper.GetLicenseContentName(uniqueSerialNumber, ctd.Content.Id)) + ".dat";
                            string licenseKey = String.Empty;
                           
                                // The key comes from the first detail item's value when items
                                // exist. Otherwise it is the file name without extension, or the
                                // description when there is no file name. An empty items array
                                // throws and is recorded as this content's failure.
                                if (ctd.Content.ContentTypeDetail.Items != null)
                                {
                                    licenseKey = ctd.Content.ContentTypeDetail.Items[0].Value;
                                }
                                else
                                {
                                    licenseKey = Path.GetFileNameWithoutExtension(ctd.Content.FileName != null ? ctd.Content.FileName : ctd.Content.Description);
                                }
                                Helper.CreateTextFile(fileNname, licenseKey, true);
                                // Edits here change the Content copied by ParsePayload, not the
                                // request's own content objects.
                                Content content = ctd.Content;
                                // The original Id is kept as AppId before Id is replaced with the
                                // key file's base name.
                                content.AppId=ctd.Content.Id;
                                content.FileName=Path.GetFileName(fileNname);
                                content.Id=Path.GetFileNameWithoutExtension(fileNname);
                                content.Location=fileNname;
                                content.Publisher=ctd.Content.Publisher;
                                // The detail is replaced with a single LicenseKey item, so any
                                // other items from the request are dropped.
                                content.ContentTypeDetail = new ContentTypeDetail{
                                        ContentType=ContentType.LicenseFileTemplate,
                                        Items= new Data[]{
                                            new Data
                                            {
                                                Key="LicenseKey",
                                                Value=licenseKey
                                            }
                                        }
                                    };
                                // License key files skip the download and go straight into the
                                // packaging list.
                                contents.Add(content);
                            // Reported at once, since there is no download to wait for.
                            ReportFileDownloadProgress(ref _progress, ctd.Content.Description, ReportProgressPercentage(nfileProcessed, totalFiles, 75), DordanorRequestState.ExecutedButNotCompleted);
                            nfileProcessed++;
                            #endregion
                        }
                        else if (ctd.IsNewContent && ctd.Content.ContentTypeDetail.ContentType == ContentType.Documentation)
                        {
                            // New documentation is also not downloaded; it is queued for packaging
                            // with its detail items kept.
                            Content tmp = ctd.Content;
                            // A new detail object is made with the same type and items, so the
                            // content no longer shares the copied detail instance.
                            tmp.ContentTypeDetail = new ContentTypeDetail
                            {
                                ContentType = ContentType.Documentation,
                                Items = ctd.Content.ContentTypeDetail.Items,
                                
                            };
                            contents.Add(tmp);

                            ReportFileDownloadProgress(ref _progress, ctd.Content.Description, ReportProgressPercentage(nfileProcessed, totalFiles, 75), DordanorRequestState.ExecutedButNotCompleted);
                            nfileProcessed++;



                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors raised while setting up this content are recorded and logged; the
                        // loop continues.
                        responseStatus.Add(DordanorResponseMessages.FailedMessageData(ex));
                        _logger.LogException(_infoId, ex);
                    }

                }

                try
                {
                   // WhenAll throws if any download faulted or was cancelled. That is only logged
                   // here, because each task's outcome is read one by one below.
                   await Task.WhenAll(progressTokens.ToArray());
                }
                catch (Exception ex)
                {
                    _logger.LogException(_infoId, ex);
                }
                
                // Reading Result on a faulted or cancelled task throws an AggregateException,
                // which the catch below turns into a status entry.
                foreach (var token in progressTokens)
                {
                    try
                    {
                        // Only a non-null result whose exact runtime type is Content is accepted;
                        // anything else counts as a failed download.
                        if (token.Result != null && token.Result.GetType() == typeof(Content))
                        {
                            contents.Add(token.Result);
                        }
                        else
                        {
                            // This exception has no inner exception, so the catch records it
                            // through the generic failed-download branch.
                            throw new Exception(DordanorResponseMessages.FailedToDownloadContent.Code);
                        }
                    }
                    catch (Exception ex)
                    {
                        // For a task that failed, the inner exception is the download's own error.
                        // If its text carries the failed-download code, its message becomes the
                        // status; otherwise the generic failed-download message is used.
                        if (ex.InnerException != null)
                        {
                            responseStatus.Add(ex.InnerException.ToString().Contains(DordanorResponseMessages.FailedToDownloadContent.Code) ?
                                DordanorResponseMessages.FailedMessageData(ex.InnerException.Message) :
                                DordanorResponseMessages.FailedMessageData(DordanorResponseMessages.ParseCode(DordanorResponseMessages.FailedToDownloadContent)));
                        }
                        else
                        {
                            responseStatus.Add(DordanorResponseMessages.FailedMessageData(DordanorResponseMessages.ParseCode(DordanorResponseMessages.FailedToDownloadContent)));
                        }
                        _logger.LogException(_infoId, ex);
                    }
                }

                //Transform each content using transcriber

               ITranscriberService transcriberService = new TranscriberService();

               // Second pass: each gathered content is packaged, checked, and then moved or
               // revised into place.
               foreach (var content in contents)
               {
                   // Set false by any packaging or re-read failure, which skips the move step for
                   // this content.
                   bool IsSuccess = true;

                   // A content with no type is treated as a package, so it takes the revision path
                   // below.
                   if (content.ContentTypeDetail.ContentType == ContentType.NotSpecified) { content.ContentTypeDetail.ContentType = ContentType.VelledexPackage; }
                   // A new repository per content; its ConnectionString is the root under which
                   // license packages are built.
                   ActivationRepo activationRepository = new ActivationRepo()
                   {
                       PlatformId = uniqueSerialNumber
                   };

                   #region PackageTransformations

                   //Transform Content here
                   if (content.ContentTypeDetail.ContentType == ContentType.LicenseActivationTemplate && Helper.DordanorStringContains(content.Location, ".dat"))
                   {
                       // The key file name must be set on the repository before the activation
                       // package is created.
                       activationRepository.ActivationKeyFileName = content.FileName;

                       // Returns the package name, or a message that contains ':' followed by the
                       // invalid-license code when the key is rejected.
                       string activationKeyPackageName = await activationRepository.CreateActivationKeyPackage(content, uniqueSerialNumber);

                       // Rejection is detected only by that substring; the whole returned text
                       // becomes the failure message.
                       if (activationKeyPackageName.Contains(":" + DordanorResponseMessages.InvalidLicenseKey.Code))
                       {
                           responseStatus.Add(DordanorResponseMessages.FailedMessageData(activationKeyPackageName));
                           IsSuccess = false;
                       }
                       else
                       {
                           // The package path is the repository root, then the serial number, then
                           // the returned name; FileName and Id are derived from that name.
                           content.Location = Path.Combine(activationRepository.ConnectionString, uniqueSerialNumber, activationKeyPackageName);
                           content.FileName = Path.GetFileName(activationKeyPackageName);
                           content.Id = Path.GetFileNameWithoutExtension(activationKeyPackageName);
                       }
                   }
                   else if (content.ContentTypeDetail.ContentType == ContentType.LicenseFileTemplate && Helper.DordanorStringContains(content.Location, ".dat"))
                   {
                       // Same flow as the activation key: a package name, or a message with the
                       // invalid-license code.
                       string licesenPackageName = await activationRepository.CreateLicensePackage(content, uniqueSerialNumber);

                       if (licesenPackageName.Contains(":" + DordanorResponseMessages.InvalidLicenseKey.Code))
                       {
                           responseStatus.Add(DordanorResponseMessages.FailedMessageData(licesenPackageName));
                           IsSuccess = false;
                       }
                       else
                       {
                           content.Location = Path.Combine(activationRepository.ConnectionString, uniqueSerialNumber, licesenPackageName);
                           content.FileName = Path.GetFileName(licesenPackageName);
                           content.Id = Path.GetFileNameWithoutExtension(licesenPackageName);
                       }
                   }
                   else if(content.ContentTypeDetail.ContentType ==ContentType.Documentation)
                   {
                       // The returned value is not used; the re-read and revision below use
                       // content.Location as it is after this call.
                       await activationRepository.CreateServiceContractPackage(content,activationRepository.ConnectionString);
                   }
                   #endregion

                   if (IsSuccess)
                   {
                       //Re-read contnet to ensure revision has valid metadata
                       if (content.ContentTypeDetail.ContentType != ContentType.LicenseFileTemplate && content.ContentTypeDetail.ContentType != ContentType.LicenseActivationTemplate )
                       {
                           // The re-read list serves only as a check that the package can be read;
                           // its contents are not used.
                           List<Content> templist = null;
                           try
                           {
                               templist = await Helper.ReadCmsPackage(Path.GetFileName(content.Location), Path.GetDirectoryName(content.Location), Path.GetDirectoryName(content.Location));
                           }
                           catch (Exception ex)
                           {
                               _logger.LogException(_infoId, ex);
                           }

                           // A read that threw or returned null fails this content, with the type
                           // and id appended after the code text as " Type:Id".
                           if (templist == null)
                           {
                               string err = DordanorResponseMessages.ParseCode(DordanorResponseMessages.FailedToReadContent);
                               err = String.Format(err + " {0}:{1}", content.ContentTypeDetail.ContentType, content.Id);
                               responseStatus.Add(DordanorResponseMessages.FailedMessageData(err));
                               IsSuccess = false;
                           }
                       }

                       if (IsSuccess)
                       {
                           try
                           {
                               #region Move to target location
                               // Cleared when revision yields no package, which leaves this
                               // content out of the result without adding a status entry.
                               bool managedSuccess = true;
                               string targetLocationProper = String.Empty;
                               bool IsTargetLocation = false;
                               // A target location is used only when it is non-empty and differs,
                               // ignoring case, from the IPS repository root; otherwise contents
                               // go into the IPS store.
                               if (!String.IsNullOrEmpty(targetLocation) && targetLocation.ToLower() != ipsContentRepository.ConnectionString.ToLower())
                               {
                                   // The copy keeps the content's last folder name and file name
                                   // under the target location.
                                   targetLocationProper = Path.Combine(targetLocation, Helper.GetLastFolderNameFromPath(content.Location), Path.GetFileName(content.Location));
                                   IsTargetLocation = true;
                               }


                               // License packages are placed as they are, with no revision.
                               if (content.ContentTypeDetail.ContentType == ContentType.LicenseActivationTemplate
                                   || content.ContentTypeDetail.ContentType == ContentType.LicenseFileTemplate)
                               {
                                    if (!IsTargetLocation)
                                    {
                                        // The moved object is cast to Content, and its Id is reset
                                        // from the file name it was stored under.
                                        var newContent = (Content)await ipsContentRepository.MoveObjectFileToIPS(content, content.Location, true);
                                        newContent.Id = Path.GetFileNameWithoutExtension(newContent.FileName);
                                        ContentsAdded.Add(newContent);
                                    }
                                    else {
                                        // After the copy, Location is set to the target root
                                        // rather than to the copied file's full path.
                                        Helper.InsertToTargetLoaction(content.Location, targetLocationProper, true);
                                        content.Location = targetLocation;
                                        content.Id = Path.GetFileNameWithoutExtension(content.FileName);
                                        ContentsAdded.Add(content);
                                    }

                               }
                               else
                               {
                                   //Revize package.
                                   string targetRoot;
                                   // Revised packages go either under the target location or under
                                   // the IPS root in a folder named after the serial number.
                                   if (IsTargetLocation)
                                   {
                                       targetRoot = Path.GetDirectoryName(targetLocationProper);
                                   }
                                   else
                                   {
                                       targetRoot = Path.Combine(ipsContentRepository.ConnectionString, uniqueSerialNumber);
                                   }
                                   // A non-empty result is the path of the revised package; empty
                                   // means the revision failed.
                                   string transformedPackage = transcriberService.Revise(content.Location, targetRoot);

                                   if (!String.IsNullOrEmpty(transformedPackage))
                                   {
                                       // The source package is deleted only after a successful
                                       // revision, and Location then points at the revised copy.
                                       FileHelper.Delete(content.Location);
                                       content.Location = transformedPackage;
                                   }
                                   else
                                   {
                                       managedSuccess = false;
                                       // A failed revision is only logged here; no status entry is
                                       // added, so the overall status can still be success.
                                       _logger.LogError(_infoId, String.Format(DordanorResponseMessages.FailedToTransformPackage + " {0}", content.Location));
                                   }

                                   if (managedSuccess)
                                   {
                                       // This read blocks on Result, unlike the awaited calls
                                       // above, and only its first package is returned. An empty
                                       // list throws here and is caught below as a logged error
                                       // and a failed status entry.
                                       List<Content> reaCms = Helper.ReadCmsPackage(Path.GetFileName(content.Location), Path.GetDirectoryName(content.Location), Path.GetDirectoryName(content.Location)).Result;

                                       ContentsAdded.Add(reaCms[0]);
                                   }
                               }
                               #endregion
                           }
                           catch(Exception ex)
                           {
                               // Any error while moving, revising or re-reading is recorded for
                               // this content, and the loop continues with the next one.
                               responseStatus.Add(DordanorResponseMessages.FailedMessageData(ex));
                               _logger.LogException(_infoId, ex);
                           }
                       }
                   }
               }
                

                // The caller's request is changed too, so its install base now lists only the
                // contents that got through.
                requestSpecifier.Payload.InstallBase.Contents = ContentsAdded;
                response.Payload = new DordanorGetContentResponsePayload()
                {
                    InstallBase = new RegistrationInformation()
                    {
                        Contents = ContentsAdded,
                        PlatformInformation = requestSpecifier.Payload.InstallBase.PlatformInformation,
                        SystemId = requestSpecifier.Payload.InstallBase.SystemId,
                    },
                };


                // The status is success only when no entry was collected in either pass; otherwise
                // all entries are combined into one failed status.
                response.Status = responseStatus.Count == 0 ? DordanorResponseMessages.SuccessfulMessageData() : DordanorResponseMessages.FailedMessageData(responseStatus);

            }
            catch (Exception ex)
            {
                // Reached for errors outside the per-content handlers, such as a bad payload cast,
                // an empty content list or cancellation.
                response.Status = DordanorResponseMessages.FailedMessageData(ex);
                _logger.LogException(_infoId, ex);
            }

            if (response.Header == null) { response.Header = header; }
            // The final report is sent whether the request succeeded or failed, with the log id in
            // place of a file name.
            ReportFileDownloadProgress(ref _progress, _infoId, 100, DordanorRequestState.ExecutedAndCompleted);
            response.Header.IsComplete = true;

            return response;
        }

        /// <summary>
        /// Builds the fetch list from the install base and the registration information, and flags
        /// each entry as new unless the registration file already holds the same id, type and
        /// serial.
        /// </summary>
        private List<ContentsToDownload> ParsePayload(DordanorGetContentRequestPayload requestPayload)
        {
            //Prepare for output data 
            List<ContentsToDownload> comparedContents = new List<ContentsToDownload>();
            // Contents requested by the install base and by each registration information entry,
            // each tagged with its resolved parent serial.
            List<ContentsToDownload> newfiles = new List<ContentsToDownload>();
            // First holds the request's registration sources; it is reused for the registration
            // file's mapped entries.
            List<RegistrationInformation> regInfoList = new List<RegistrationInformation>();
            List<ContentsToDownload> contentsToDownload = new List<ContentsToDownload>();

            //Add into list both Install Base 
            if (requestPayload.InstallBase != null)
            {
                regInfoList.Add(requestPayload.InstallBase);
            }
            //And RegistrationIformation To be proceseed
            if (requestPayload.RegistrationInformation != null)
            {
                regInfoList.AddRange(requestPayload.RegistrationInformation);
            }

            foreach (RegistrationInformation regInfo in regInfoList)
            {
                // Requested contents are tagged with the parent serial, while registration file
                // entries below keep the serial exactly as mapped; the comparison uses both as
                // they stand.
                string serialNumber = Helper.ResolveToParentSerialNumber(regInfo.PlatformInformation.SerialNumber);
                //Add the contents from regInfo into the to download list
                newfiles.AddRange(regInfo.Contents.Select(c => new ContentsToDownload()
                {
                    Content = new Content() { AppId = c.AppId, Description = c.Description, Id = c.Id, FileName=c.FileName, Version = c.Version, ContentTypeDetail = c.ContentTypeDetail , Publisher = c.Publisher},
                    SerialNumber = serialNumber
                }));
            }

            //Contents contained in the RegFile object, used for the comparison below
            if (requestPayload.RegistrationFile != null)
            {
                // The mapped registration file replaces the list, since the request sources have
                // already been read.
                regInfoList = DataMapper.MapRegFileToRegInfo(requestPayload.RegistrationFile);


                foreach (RegistrationInformation ri in regInfoList)
                {
                    // These copies are used only for comparison and are never returned.
                    comparedContents.AddRange(ri.Contents.Select(rf => new ContentsToDownload()
                    {
                        Content = new Content() { AppId = rf.AppId, FileName=rf.FileName,Description = rf.Description, Id = rf.Id, Version = rf.Version, ContentTypeDetail = rf.ContentTypeDetail ,  Publisher=rf.Publisher},
                        SerialNumber = ri.PlatformInformation.SerialNumber
                    }));
                }
            }

            //Compare and set the boolean 'IsNewContent' field to True, determining if this is new content or already installed content
            if (newfiles.Any())
            {
                foreach (ContentsToDownload cm in newfiles)
                {
                    bool IsCtdNew = false;

                    // An entry counts as new unless the registration file has one with the same
                    // id, content type and serial. For example, a request for id A, type X, serial
                    // S against a file that holds A, X and S is not new. With no registration
                    // file, every entry is new.
                    IsCtdNew = !comparedContents.Any(
                        x => x.Content.Id == cm.Content.Id 
                            && x.Content.ContentTypeDetail.ContentType == cm.Content.ContentTypeDetail.ContentType
                            && x.SerialNumber == cm.SerialNumber);

                    contentsToDownload.Add(new ContentsToDownload
                    {
                        SerialNumber = cm.SerialNumber,
                        Content = cm.Content,
                        IsNewContent = IsCtdNew
                    });
                }
            }

            // Empty when nothing was requested, in which case the loop in ProcessTask does nothing
            // and the response lists no contents.
            return contentsToDownload;
        }

        /// <summary>
        /// Reports progress when downloding content asyncronously 
        /// </summary>
        /// <param name="progress"></param>
        /// <param name="filename"></param>
        /// <param name="percentComplete"></param>
        /// <param name="state"></param>
        private void ReportFileDownloadProgress(ref IProgress<DordanorRequestProgress> progress, string filename, double percentComplete, DordanorRequestState state)
        {
            // Every exception from reporting is swallowed, including the NullReferenceException
            // raised when no progress handler was passed.
            try
            {
                progress.Report(new DordanorRequestProgress(filename, percentComplete, state));
            }
            catch (Exception)
            {
                // reporting should not break the job
            }
        }

        #endregion

        #region DomainObjects

        /// <summary>
        /// Value type, so an entry built without setting IsNewContent has it false.
        /// </summary>
        struct ContentsToDownload
        {
            public string SerialNumber;
            /// <summary>
            /// ProcessTask modifies this content in place when building license and documentation
            /// entries.
            /// </summary>
            public Content Content;
            public bool IsInstalled;
            /// <summary>
            /// Set only by ParsePayload; the license key and documentation branches handle only
            /// entries where it is true.
            /// </summary>
            public bool IsNewContent;
        }

        #endregion
    }
}
