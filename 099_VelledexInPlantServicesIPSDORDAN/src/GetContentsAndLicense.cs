/*
 * Downloads the requested contents for one platform from cloud services, gets licenses for what
 * was downloaded, and moves everything into the local IPS package repository. It returns the moved
 * contents with one combined status. ProcessTask starts a DownloadContent task for each
 * non-license item, awaits them together and keeps only the results that completed as Content.
 * Those contents go through CheckContentLicense, and each license it returns is written as a .dat
 * file holding its key, then converted by ActivationRepo. Each item is then moved with
 * IpsContentRepo, and a failure at any stage becomes a status entry instead of ending the request.
 */
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using Velledex.InPlant.InformationModel.Platform;
using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
using System.Collections.Generic;
using Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Proxy;
using Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Proxy.VelledexCloudServices;
using Unity;
using ContentType = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.ContentType;

namespace Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Tasks
{
    /// <summary>
    ///  Has methods to get the contents
    /// </summary>
    public class GetContentsAndLicense : IGetContents
    {
        private IDordanorLogger _logger;
        /// <summary>
        /// Holds the log id of the current request. It is set at the start of each ProcessTask call
        /// and used for every log and final progress entry, so one instance serves one request at a
        /// time.
        /// </summary>
        string _infoId = string.Empty;
        IUnityContainer _container;

        /// <summary>
        /// With this constructor _container stays null, and that null is what DownloadContent and
        /// CheckContentLicense receive.
        /// </summary>
        public GetContentsAndLicense(IDordanorLogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// The logger is resolved from the container, and the container is kept to build the
        /// download and license helpers.
        /// </summary>
        public GetContentsAndLicense(IUnityContainer container)
        {
            _container = container;
            _logger = _container.Resolve<IDordanorLogger>();
        }

        /// <summary>
        /// Process get content request
        /// </summary>
        /// <param name="requestSpecifier"></param>
        /// <param name="userContext"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        public async Task<DordanorResponse> ProcessTask(DordanorGetContentRequestSpecifier requestSpecifier, DordanorUserContext userContext, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {
            // ResponseId stays Guid.Empty and IsComplete stays false until the end of the method.
            // If the work fails, the outer catch keeps this same header on the response.
            _infoId = requestSpecifier.Header.LogId;
            DordanorResponseHeader header = new DordanorResponseHeader()
            {
                ResponseId = Guid.Empty,
                RequestId = requestSpecifier.Header.RequestId,
                IsComplete = false
            };
            DordanorResponse response = new DordanorResponse() { Header = header };

            try
            {
                cancellationToken.ThrowIfCancellationRequested();
                // The serial number is replaced in place with the parent's serial. The result is
                // systemId, which names the repository platform and the temporary license folder.
                requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber = Helper.ResolveToParentSerialNumber(requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber);
                var systemId = requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber;
                var ipsContentRepo = new IpsContentRepo() { PlatformId = systemId };
                // Setting the type on the shared header also affects the check-updates specifier
                // below, because it reuses the same Header object.
                requestSpecifier.Header.RequestType = DordanorRequestType.GetContent;
                var request = CloudServicesObjectMapper.MapRequest(requestSpecifier, userContext);
                // InstallBase here is the same object as the request's InstallBase, so later
                // changes to its Contents show up in both places.
                var checkUpdateRequestSpecifier = new DordanorCheckUpdatesRequestSpecifier()
                {
                    Header = requestSpecifier.Header,
                    Payload = new DordanorCheckUpdatesRequestPayload()
                    {
                        InstallBase = requestSpecifier.Payload.InstallBase,
                        RegistrationFile = DataMapper.MapRegInfoToRegFile(new List<RegistrationInformation>() { requestSpecifier.Payload.InstallBase })
                    }
                };
                var status = new List<Status>();
                List<Task<Content>> getContentTaskList = new List<Task<Content>>();
                List<Content> responseContents = new List<Content>();
                List<Content> contentList = requestSpecifier.Payload.InstallBase.Contents;
                int count = 0; // count of contents downloaded
                List<Content> contents = new List<Content>();
                int totalCount = contentList.Count;
                int currCount = 0;
                //Download the Contents
                foreach (var content in contentList)
                {
                    // A fresh single-item RequestSystemInformation is built for each content and
                    // passed with that item's download.
                    var deviceId = request.RequestPayLoad.SystemInformation.SerialNumber;
                    var systemInfo = new RequestSystemInformation()
                    {
                        SerialNumber = deviceId,
                        RequestContents = new RequestContent[]
                        {
                            new RequestContent()
                            {
                                Name = Helper.MapContentName(content),
                                Version = content.Version,
                                CloudServicesContentType = CloudServicesObjectMapper.MapContentTypeToComponentType
                                    (content.ContentTypeDetail.ContentType)
                            }
                        }
                    };
                    try
                    {
                        //License is taken care
                        if (content.ContentTypeDetail.ContentType!=ContentType.License)
                        {
                            // Download content 
                            var fileRequest = new FileRequest()
                            {
                                AuthenticationInformation = request.AuthenticationInformation,
                                SerialNumber = request.RequestPayLoad.SystemInformation.SerialNumber,
                                ApplicationName = Helper.MapContentName(content),
                                ApplicationVersion = content.Version,
                                ContentType = CloudServicesObjectMapper.
                                MapContentTypeToComponentType(content.ContentTypeDetail.ContentType)
                            };
                            var task = new DownloadContent(_container).Download(fileRequest, systemInfo,
                                request.AuthenticationInformation, request.UserContext,progress);
                            // Only started tasks are awaited. A failure to build or start a
                            // download is caught below instead.
                            if (task != null)
                            {
                                getContentTaskList.Add(task);
                            }
                            count++;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure for one item is recorded and the loop goes on to the next
                        // item.
                        status.Add(DordanorResponseMessages.FailedMessageData(ex));
                        
                    }
                    // Progress reaches at most 75 percent across the loop. With 4 contents the
                    // reported values are 0, 18.75, 37.5 and 56.25, because currCount is raised
                    // after each report.
                    double percentComplete = (((double)currCount / (double)totalCount) * 75);
                    ReportFileDownloadProgress(ref progress, "Donloaded Contents", percentComplete, DordanorRequestState.InProgress);
                    currCount++;
                }
                try
                {
                    // WhenAll throws when any task faults. The exception is dropped here so that
                    // each task can be checked one by one below.
                    await Task.WhenAll(getContentTaskList.ToArray());
                }
                catch (Exception) { }
                foreach (var task in getContentTaskList)
                {
                    try
                    {
                        // The exact type must be Content, so null results and subclass instances
                        // are both left out.
                        if (task.Result!=null && task.Result.GetType()==typeof(Content))
                        {
                            contents.Add(task.Result);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Reading Result on a faulted task throws an AggregateException, whose
                        // InnerException holds the real error. If that error mentions the download
                        // failure code, its own message is kept; otherwise the generic download
                        // failure is recorded.
                        if(ex.InnerException.ToString().Contains(DordanorResponseMessages.FailedToDownloadContent.Code))
                        {
                            status.Add(DordanorResponseMessages.FailedMessageData(ex.InnerException.Message));
                        }
                        else
                        {
                            status.Add(DordanorResponseMessages.FailedMessageData(DordanorResponseMessages.FailedToDownloadContent));
                            
                        }
                    }
                }

                List<Content> packageContents = new List<Content>();
                var getContentResponse = new DordanorResponse();
                foreach (var resp in contents)
                {
                    packageContents.Add(resp);
                }
                //request for the license according to the CRS file we have.
                if (contents.Count>0)
                {
                    // Because InstallBase is shared, this also replaces the request's own content
                    // list with the downloaded contents. The list is set again near the end of the
                    // method.
                    checkUpdateRequestSpecifier.Payload.InstallBase.Contents = contents;
                    getContentResponse = await new CheckContentLicense(_container).ProcessTask(checkUpdateRequestSpecifier, userContext, cancellationToken, progress);
                    // After the loop currCount equals totalCount, so this always reports exactly
                    // 85 percent. The block only runs when at least one content downloaded, so
                    // totalCount is never zero here.
                    double percentComplete = (((double)currCount / (double)totalCount) * 85);
                    ReportFileDownloadProgress(ref progress, "Creating License", percentComplete, DordanorRequestState.InProgress);
                    if (getContentResponse.Payload != null && getContentResponse.Payload.InstallBase.Contents != null)
                    {
                        if (getContentResponse.Payload.InstallBase.Contents != null)
                        {
                            //Create .dat for the license contents.
                            foreach (var content in getContentResponse.Payload.InstallBase.Contents)
                            {
                                // The license is written to a path built from the temp folder, a
                                // systemId subfolder and the license name, ending in .dat.
                                string location = System.IO.Path.Combine(System.IO.Path.GetTempPath(),
                                    systemId, Helper.GetLicenseContentName(systemId, content.Id)) + ".dat";
                                // The key is the file name without its extension. When FileName is
                                // null, the description is used instead.
                                var licenseKey = System.IO.Path.GetFileNameWithoutExtension(content.FileName != null ? content.FileName : content.Description);
                                Helper.CreateTextFile(location, licenseKey, true);

                                // The original Id is kept in AppId, and Id becomes the .dat file
                                // name stem so that it matches the file on disk.
                                content.AppId = content.Id;
                                content.FileName = System.IO.Path.GetFileName(location);
                                content.Id = System.IO.Path.GetFileNameWithoutExtension(location);
                                content.Location = location;
                                var data = new Data[]
                            {
                            new Data()
                            {
                                Key = "LicenseKey",
                                Value = licenseKey
                            }
                            };
                                // The item is rebuilt as a License carrying its key, so the
                                // conversion step below picks it up by type and by its .dat
                                // location.
                                content.ContentTypeDetail = new ContentTypeDetail() { Items = data, ContentType = ContentType.License };
                                packageContents.Add(content);
                            }
                        }
                    }
                }
                //Move objects to IPS package format
                var activationRepo = new ActivationRepo();
                foreach (var content in packageContents)
                {
                    // This stays true for every item except a license whose conversion reports an
                    // invalid key, and that item is left out of the response.
                    bool licenseFound = true;
                    // Treat unknown content as Diagnostics
                    if (content.ContentTypeDetail.ContentType == ContentType.Unknown)
                    {
                        // An item with Unknown type is stored as Diagnostics.
                        content.ContentTypeDetail.ContentType = ContentType.Diagnostics;
                    }
                    // license from ODS (.dat file with license key) needs to be converted to valid .lic file by licensing service
                    if (content.ContentTypeDetail.ContentType == ContentType.License && content.Location.DordanorStringContains(".dat"))
                    {
                        var licenseFileResponse = await activationRepo.CreateLicensePackage(content, systemId);
                        // The response is treated as an error only when it contains a colon
                        // followed by the invalid license key code. Any other text is taken as the
                        // name of the package file.
                        if (licenseFileResponse.Contains(":" + DordanorResponseMessages.InvalidLicenseKey.Code))
                        {
                            status.Add(DordanorResponseMessages.FailedMessageData(licenseFileResponse));
                            licenseFound = false;
                        }
                        else
                        {
                            // The location is rebuilt from the repository's ConnectionString
                            // folder, systemId and the returned file. FileName and Id are then
                            // taken from that same returned value.
                            content.Location = Path.Combine(activationRepo.ConnectionString, systemId, licenseFileResponse);
                            content.FileName = Path.GetFileName(licenseFileResponse);
                            content.Id = Path.GetFileNameWithoutExtension(licenseFileResponse);
                        }
                    }
                    if (licenseFound)
                    {
                        try
                        {
                            // Move failures are logged and recorded as a failed status entry.
                            var result = await ipsContentRepo.MoveObjectFileToIPS(content, content.Location, true);
                            // The Id is reset from the stored FileName, so the response uses the
                            // name given to the item in the IPS repository.
                            Content tempContent = (Content)result;
                            tempContent.Id = System.IO.Path.GetFileNameWithoutExtension(tempContent.FileName);
                            responseContents.Add(tempContent);
                        }
                        catch (Exception ex)
                        {
                          
                            status.Add(DordanorResponseMessages.FailedMessageData(ex));
                            _logger.LogException(_infoId, ex);
                        }
                    }
                }
                // The request's content list now points at the moved contents, the same list
                // placed in the response payload.
                requestSpecifier.Payload.InstallBase.Contents = responseContents;
                response.Payload = new DordanorGetContentResponsePayload()
                {
                    InstallBase = new RegistrationInformation()
                    {
                        Contents = responseContents,
                        PlatformInformation = requestSpecifier.Payload.InstallBase.PlatformInformation,
                        SystemId = requestSpecifier.Payload.InstallBase.SystemId
                    }
                };
                // Success is reported only when no step added a status entry. Otherwise every
                // entry is combined into one failed status, even when some contents were moved.
                response.Status = status.Count == 0 ? DordanorResponseMessages.SuccessfulMessageData():DordanorResponseMessages.FailedMessageData(status);
            }
            catch (Exception ex)
            {
                // Errors outside the per-item handlers, including cancellation at the start, end
                // up here. The payload is then left unset and only the failure status is returned.
                response.Status = DordanorResponseMessages.FailedMessageData(ex);
                _logger.LogException(_infoId, ex);
            }
            if (response.Header == null)
            {
                response.Header = header;
            }
            // The final 100 percent report uses the log id as its label and is sent even when the
            // request failed.
            ReportFileDownloadProgress(ref progress, _infoId, 100, DordanorRequestState.InProgress);
            // IsComplete is set only here, after all work and reporting are done.
            response.Header.IsComplete = true;
            return response;
        }

        /// <summary>
        /// Any exception from Report is swallowed, including when progress is null, so reporting
        /// can never fail the request.
        /// </summary>
        void ReportFileDownloadProgress(ref IProgress<DordanorRequestProgress> progress, string filename, double percentComplete, DordanorRequestState state)
        {
            try
            {
                progress.Report(new DordanorRequestProgress(filename, percentComplete, state));
            }
            catch (Exception)
            {

            }
        }
    }
}
