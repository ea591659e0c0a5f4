/*
 * Fetches one content item from the cloud service and stores it in a per-serial-number folder
 * under the system temp path, returning a Content record that points at the stored file. Download
 * first asks the cryptography proxy for the file. Package types arrive as a URL inside a "CFDL"
 * response message and are fetched by DownloadFileTaskAsync over WebClient. Activation content
 * arrives as inline bytes, fetched in byte-offset chunks and then renamed. Progress goes through
 * ReportFileDownloadProgress, and failures are logged and rethrown as an exception carrying a
 * download-failed message.
 */
using Velledex.InPlant.Common.Configurations;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel;
using CmsPackageBase = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase;
using Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Proxy;
using Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Proxy.VelledexCloudServices;
using Velledex.InPlant.Services.IPS.DORDANOR.Common;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
using Unity;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using DordanorResponseMessages = Velledex.InPlant.Services.IPS.DORDANOR.Messages.DordanorResponseMessages;
using Helpers = Velledex.InPlant.Common.Helpers;
using System.ComponentModel;

namespace Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Tasks
{
    public class DownloadContent
    {
        /// <summary>
        /// Logger set by either constructor; every failure path writes to it before throwing.
        /// </summary>
        private IDordanorLogger _logger;
        /// <summary>
        /// Container used to resolve CloudServicesCryptography on each Download call.
        /// </summary>
        private IUnityContainer _container;
        /// <summary>
        /// Settings from the Dordanor configuration, read only by the two private setting helpers
        /// at the end of the class.
        /// </summary>
        private readonly ISettings _dordanorSettings = new AppConfigSettings(Configuration.Dordanor);
        /// <summary>
        /// Source id passed to every logger call in this class except the progress handler.
        /// </summary>
        private const string _infoId = "DownloadContent";

        public DownloadContent(IDordanorLogger logger)
        {
            _container = new UnityContainer();
            _logger = logger;
        }

        public DownloadContent(IUnityContainer container)
        {
            _container = container;
            // The container must already have an IDordanorLogger registered, or construction fails
            // here.
            _logger = container.Resolve<IDordanorLogger>();
        }

        public async Task<CmsPackageBase.Content.Content> Download(FileRequest fileRequest, RequestSystemInformation systemInformation,
                                                                   AuthenticationInformation authenticationInformation, UserContext userContext, IProgress<DordanorRequestProgress> progress)
        {
            CmsPackageBase.Content.Content packageContent = null;

            // Starting status placed in the delivery-status request below; it changes only on the
            // activation-content failure path.
            ContentDeliveryStatusType responseStatus = ContentDeliveryStatusType.Failed;
            SendDownloadStatusUpdate();
            string failedMessage = DordanorResponseMessages.ParseCode(DordanorResponseMessages.FailedToDownloadContent);
            // Appends type and name to the parsed message, e.g. ContentType DevicePackage and name
            // Foo.zip give "<parsed text> DevicePackage:Foo.zip"; every failure leaving Download
            // is thrown with this text.
            failedMessage = string.Format(failedMessage + " {0}:{1}", fileRequest.ContentType, fileRequest.ApplicationName);

            // Built up front so the activation path can report FailedDownload to the server with
            // the caller's authentication, user context and system information.
            var deliveryStatusRequest = new ContentDeliveryStatusRequest
            {
                ContentDeliveryStatusType = responseStatus,
                Request = new Request
                {
                    RequestHeader = new RequestHeader { RequestDate = DateTime.UtcNow },
                    AuthenticationInformation = authenticationInformation,
                    UserContext = userContext,
                    RequestPayLoad = new RequestPayLoad
                    {
                        SystemInformation = systemInformation
                    }
                },
            };

            // An instance built with only a logger builds the service from a container of its
            // own.
            var proxyCloudServices = _container.Resolve<CloudServicesCryptography>();

            try
            {
                // Any exception from here to the end of the try, including those from
                // ThrowFailedDownload, is caught below and replaced with a plain exception holding
                // failedMessage.
                _logger.LogInfo(_infoId, string.Format("FileRequest [{0}] {1}:{2}", fileRequest.ContentType, fileRequest.ApplicationName, fileRequest.ApplicationVersion));
                var responseStart = 0;
                // The first request always starts at byte 0; the activation path advances this
                // offset for later chunks.
                fileRequest.ByteStart = responseStart;
                string contentLocation = string.Empty;
                ResponseFile response = await proxyCloudServices.ProcessGetContent(fileRequest);
                // Content types other than ActivationContent and ContentData get a URL, not bytes.
                // ActivationContent is handled inline further down. ContentData matches neither
                // branch, so its response is not used and null is returned.
                if (fileRequest.ContentType != ContentType.ActivationContent && fileRequest.ContentType != ContentType.ContentData)
                {
                    // With no response messages this block is skipped and Download returns null
                    // without throwing.
                    if (response.ResponseMessages != null)
                    {
                        bool isDownloaded = false;
                        Exception exception = new Exception();
                        // SingleOrDefault throws if more than one CFDL message is present, which
                        // ends in the outer catch.
                        var message = response.ResponseMessages.SingleOrDefault(x => x.MessageCode == "CFDL");
                        if (message != null)
                        {
                            // A null version becomes empty so the file name below gets no version
                            // suffix.
                            string packageVersion = fileRequest.ApplicationVersion ?? string.Empty;
                            string packageName = Path.GetFileNameWithoutExtension(fileRequest.ApplicationName);
                            string requestUrl = String.Empty;

                            try
                            {
                                // Files are grouped by the request's serial number; the folder is
                                // created on first use.
                                string tempDir = Path.Combine(Path.GetTempPath(), fileRequest.SerialNumber);
                                if (!Directory.Exists(tempDir))
                                    Directory.CreateDirectory(tempDir);

                                string packageNameVersion = String.IsNullOrEmpty(packageVersion) ? packageVersion : Helper.GetPackageFilenameVersion(packageVersion);
                                // For name "Tool.zip" and version "1.2" this gives "Tool_" plus
                                // the helper's formatted version; with no version it is just
                                // "Tool".
                                string cmsPackageName = packageName + (String.IsNullOrEmpty(packageNameVersion) ? String.Empty : ("_" + packageNameVersion));
                                if (fileRequest.ContentType == ContentType.DevicePackage)
                                {
                                    // Device packages ignore the version and take their name from
                                    // the packaging tool's constants.
                                    cmsPackageName = Application.DdPackagingTool.Constants.GetDeviceCmsPackageName(packageName);
                                }
                                string cmsPackagepath = Path.Combine(tempDir, cmsPackageName + Helper.CmsPackageExtention);
                                // An earlier file at the same path is removed so the download
                                // writes a fresh copy.
                                if (File.Exists(cmsPackagepath))
                                    Helpers.FileHelper.Delete(cmsPackagepath);

                                // The CFDL message's MessageInfo carries the address the package
                                // is fetched from.
                                requestUrl = message.MessageInfo;

                                // Returns the target path on success and throws on any failure, so
                                // contentLocation is set only when the file was written.
                                contentLocation = await DownloadFileTaskAsync(requestUrl, cmsPackagepath, progress);
                            }
                            catch (Exception e)
                            {
                                exception = e;
                                _logger.LogException(_infoId, e);
                                // Always throws, so the Content record below is built only after a
                                // successful download.
                                ThrowFailedDownload(exception.Message);
                            }

                            packageContent = new CmsPackageBase.Content.Content
                            {
                                AppId = fileRequest.ApplicationId,
                                FileName = fileRequest.ApplicationName,
                                Location = contentLocation,
                                ContentTypeDetail = new CmsPackageBase.Content.ContentTypeDetail(CloudServicesObjectMapper.MapComponentTypeToContentType(fileRequest.ContentType)),
                                Version = fileRequest.ApplicationVersion,
                            };
                            // Marks success so the check below does not throw.
                            isDownloaded = true;
                        }

                        // Log an exception if there was are problems
                        if (!isDownloaded)
                        {
                            // Reached only when no CFDL message was found, since download errors
                            // already threw above; the exception logged is the empty placeholder
                            // created earlier.
                            _logger.LogException(_infoId, exception);
                            ThrowFailedDownload(exception.Message);
                        }
                    }
                }
                // Activation Content
                else if (fileRequest.ContentType == ContentType.ActivationContent)
                {
                    var tempDir = Path.Combine(Path.GetTempPath(), fileRequest.SerialNumber);
                    if (!Directory.Exists(tempDir))
                        Directory.CreateDirectory(tempDir);

                    // The variable now holds the file path inside the serial-number folder, named
                    // from the server's file name.
                    tempDir = Path.Combine(tempDir, Path.GetFileName(response.FileName));
                    if (File.Exists(tempDir))
                        Helpers.FileHelper.Delete(tempDir);

                    var fileStream = new FileStream(tempDir, FileMode.OpenOrCreate, FileAccess.Write);

                    // A null byte array, or an empty one when the server declares a non-zero
                    // length, counts as a failed download.
                    if (response.ResponseBytes == null || (response.ResponseBytes.Length == 0 && response.FileLengthInBytes > 0))
                    {
                        responseStatus = ContentDeliveryStatusType.FailedDownload;
                        deliveryStatusRequest.ContentDeliveryStatusType = responseStatus;
                        _logger.LogInfo(_infoId, string.Format("Sending DownloadDeliveryStatus: FailedDownload {0}:{1}", fileRequest.ContentType, fileRequest.ApplicationName));

                        try
                        {
                            // The status report is best effort: its own errors are only logged,
                            // and the download failure is thrown either way.
                            await proxyCloudServices.ProcessDeliveryStatus(deliveryStatusRequest);
                        }
                        catch (Exception e)
                        {
                            _logger.LogException(_infoId, e);
                        }

                        ThrowFailedDownload(failedMessage);
                    }

                    // Report progress.
                    ReportFileDownloadProgress(ref progress, fileRequest.ApplicationName, response.FileLengthInBytes, response.ResponseBytes.Length, DordanorRequestState.Progress);

                    // Output the file content to the FileStream.
                    var length = response.ResponseBytes.Length;
                    // Total size declared by the server; the first response may hold only part of
                    // it.
                    long fileLength = response.FileLengthInBytes;

                    // Clips the write when the server sent more bytes than it declared, e.g. 1000
                    // bytes received with 800 declared writes 800.
                    if (fileLength < length)
                        length = (int)fileLength;

                    // First chunk written at offset 0 of the new file.
                    fileStream.Write(response.ResponseBytes, 0, length);

                    // Verify that the file length has been downloaded fully, if not it downloads the remaining part of the file.
                    if (fileLength > length)
                    {
                        // Counts the remaining requests from the first chunk's size. For 2500
                        // declared bytes and a 1000-byte first chunk: ceil(2.5) - 1 = 2 more
                        // requests, starting at byte 1000 and then byte 2000.
                        var partsToDownload = Math.Ceiling((double)fileLength / length) - 1; // Subtract 1 since the first part has already been downloaded.
                        var currentCount = 0d;
                        while (currentCount < partsToDownload)
                        {
                            // Offsets step by the first chunk's length, so each later response is
                            // appended as if it began where the previous one ended.
                            responseStart = responseStart + length;
                            fileRequest.ByteStart = responseStart;
                            // Sends back the RequestId from the latest response, so later chunk
                            // requests are tied to the same server request.
                            fileRequest.RequestId = response.RequestId;

                            // Report progress.
                            ReportFileDownloadProgress(ref progress, fileRequest.ApplicationName, fileLength, responseStart, DordanorRequestState.Progress);

                            // Each later chunk replaces response; a null or empty chunk is skipped
                            // but still counts toward partsToDownload.
                            response = await proxyCloudServices.ProcessGetContent(fileRequest);
                            if (response.ResponseBytes != null)
                                if (response.ResponseBytes.ToArray().Count() > 0)
                                {
                                    fileStream.Write(response.ResponseBytes, 0, response.ResponseBytes.Length);
                                    // Report progress.
                                    ReportFileDownloadProgress(ref progress, fileRequest.ApplicationName, fileLength, responseStart, DordanorRequestState.Progress);
                                }

                            currentCount = currentCount + 1;
                        }
                    }

                    // The stream must be closed before the file is moved below.
                    fileStream.Close();

                    string applicationId = Path.GetFileNameWithoutExtension(fileRequest.ApplicationName);
                    var directory = Path.GetDirectoryName(fileStream.Name);
                    // The final name comes from the system information's serial number, not from
                    // the server's file name.
                    var path = LocalRepository.Helper.GetActivationContentName(systemInformation.SerialNumber);
                    path = Path.Combine(directory, path);

                    if (File.Exists(path))
                        Helpers.FileHelper.Delete(path);

                    // Renames the downloaded file in place after removing any earlier file with
                    // the final name.
                    File.Move(fileStream.Name, path);

                    // Save 
                    packageContent = new CmsPackageBase.Content.Content
                    {
                        Id = Path.GetFileNameWithoutExtension(path).Replace(".dat", ""),
                        AppId = applicationId,
                        FileName = Path.GetFileName(path),
                        Description = applicationId + " License",
                        Location = path,
                        Version = fileRequest.ApplicationVersion,
                        ContentTypeDetail = new CmsPackageBase.Content.ContentTypeDetail(CloudServicesObjectMapper.MapComponentTypeToContentType(fileRequest.ContentType))
                    };
                }
            }
            catch (Exception e)
            {
                _logger.LogException(_infoId, e);
                // Callers see only failedMessage; the original exception, including any Data entry
                // added by ThrowFailedDownload, survives only in the log.
                throw new Exception(failedMessage);
            }

            // Final report at 100 of 100, i.e. 100 percent, in the End state; it is sent only when
            // no exception was thrown.
            ReportFileDownloadProgress(ref progress, fileRequest.ApplicationName, 100, 100, DordanorRequestState.End);

            return packageContent;
        }

        /// <summary>
        ///     Method that downloads a file and emits progress reports.
        /// </summary>
        /// <param name="requestUrl"></param>
        /// <param name="downloadFullFilePath"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        private async Task<string> DownloadFileTaskAsync(string requestUrl, string downloadFullFilePath, IProgress<DordanorRequestProgress> progress)
        {
            // Set by the completion handler to the target path, and returned as the method's
            // result.
            string downloadedFile = null;
            int currentRetryCount = 0;
            int retryCount = 0;
            var retry = retryCount > currentRetryCount;
            var isDownloaded = true;
            var msgstr = string.Empty;
            var contentName = Path.GetFileName(downloadFullFilePath);
            // Sets the service security protocol before the WebClient opens any connection.
            DordanorServicesHelper.SetServiceSEcurityProtocol();

            var client = new WebClient();
            // A null proxy makes the client connect directly instead of using the system proxy.
            client.Proxy = null;
            DownloadProgressChangedEventHandler progressEvent = null;
            AsyncCompletedEventHandler completedEvent = null;

            try
            {
                _logger.LogInfo(_infoId, string.Format("Downloading [{0}]:{1} (CFDL) {1}", contentName, currentRetryCount, requestUrl));

                /* Notify Application that Cloud is attempting retrieval of Content */
                progressEvent = (sender, e) => WebClient_DownloadProgressChanged(sender, e, progress, downloadFullFilePath, DordanorRequestState.Progress);
                // Every progress event from the client is forwarded through
                // ReportFileDownloadProgress, named by the full target path.
                client.DownloadProgressChanged += progressEvent;

                /* Download file */
                client.UseDefaultCredentials = true;

                // The handler decides success: an error or a file under 200 bytes clears
                // isDownloaded, and anything else sets it; the await below then throws or returns.
                completedEvent = (sender, e) =>
                {
                    downloadedFile = downloadFullFilePath;
                    if (e.Error != null)
                    {
                        msgstr = string.Format("Download Failed: (CFDL) {0}", contentName);
                        _logger.LogInfo(_infoId, msgstr);
                        msgstr = string.Format("{0} {1} {2}", e.Error.Source, e.Error.Message, downloadedFile);
                        _logger.LogInfo(_infoId, msgstr);
                        isDownloaded = false;
                    }
                    else
                    {
                        var info = new FileInfo(downloadedFile);
                        // Files under 200 bytes are treated as failed even though the download
                        // finished without error.
                        if (info.Length < 200)
                        {
                            msgstr = string.Format("Download Failed: (CFDL), {0} file size is 0.", contentName);
                            _logger.LogInfo(_infoId, msgstr);
                            isDownloaded = false;
                        }
                        else
                        {
                            msgstr = string.Format("Download Successful: (CFDL) {0}", contentName);
                            _logger.LogInfo(_infoId, msgstr);
                            isDownloaded = true;
                            retry = false;
                        }
                    }
                };
                client.DownloadFileCompleted += completedEvent;

                try
                {
                    // A WebException here also clears isDownloaded; either way a false flag
                    // becomes the exception thrown just below.
                    await client.DownloadFileTaskAsync(new Uri(requestUrl), downloadFullFilePath);
                }
                catch (WebException e)
                {
                    msgstr = string.Format("Download Failed - WebException: (CFDL) {0}", contentName);
                    _logger.LogInfo(_infoId, msgstr);
                    msgstr = string.Format("{0} {1} {2}", e.Source, e.Message, e.InnerException);
                    isDownloaded = false;
                }

                if (!isDownloaded)
                    throw new Exception(msgstr);
            }
            catch (Exception e)
            {
                // Every failure is logged here and leaves the method by an exception; callers
                // receive no failure return value.
                msgstr = string.Format("Download Failed: (CFDL) {0}", contentName);
                _logger.LogException(_infoId, e);

                if (msgstr.Contains("file size is 0"))
                {
                    throw new Exception(msgstr);
                }
                else
                {
                    throw e;
                }
            }

            // Reached only on success; the returned path is the file the client wrote.
            client.Dispose();

            return downloadedFile;
        }

        /// <summary>
        ///     This is a progress event wrapper for the asynchronous download file operation.
        /// </summary>
        private void ReportFileDownloadProgress(ref IProgress<DordanorRequestProgress> progress, string filename, double totalFileSize, double seekPosition, DordanorRequestState state)
        {
            try
            {
                var progressPercentage = 0d;
                // A percentage is computed only when both values are positive, e.g. 500 of 2000
                // gives 25; otherwise the report shows 0.
                if (seekPosition > 0 && totalFileSize > 0)
                {
                    progressPercentage = (seekPosition / totalFileSize) * 100;
                }
                // Any exception from reporting, including a null progress, is swallowed, so
                // progress reports can never stop a download.
                progress.Report(new DordanorRequestProgress(filename, progressPercentage, state));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Converts WebClient byte counts into the same progress reports; when the client reports a
        /// non-positive total the percentage sent is 0.
        /// </summary>
        private void WebClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e, IProgress<DordanorRequestProgress> progress, string filename, DordanorRequestState state)
        {
            try
            {
                var totalBytes = e.TotalBytesToReceive;
                var downloadBytes = e.BytesReceived;

                ReportFileDownloadProgress(ref progress, filename, (double)totalBytes, (double)downloadBytes, state);
            }
            catch (Exception ex)
            {
                _logger.LogException("Client_DownloadProgressChanged Error", ex);
            }
        }

        /// <summary>
        /// Clears the Data dictionary and stores the message under the FailedToDownloadContent
        /// code, so a handler can pick out download failures by that key.
        /// </summary>
        private void ThrowFailedDownload(string failedDownloadMessage)
        {
            var exception = new Exception(failedDownloadMessage);
            exception.Data.Clear();
            exception.Data.Add(DordanorResponseMessages.FailedToDownloadContent.Code, failedDownloadMessage);
            throw exception;
        }

        // Get a retry count from the configuration file
        private int DownloadRetryCount()
        {
            // Missing or non-numeric "DownloadRetry" values give 0, since TryParse leaves 0 on
            // failure.
            int retryCount = 0;
            string key = "DownloadRetry";
            if (_dordanorSettings.GetValue(key) != null)
            {
                Int32.TryParse((_dordanorSettings.GetValue(key)), out retryCount);
            }
            return retryCount;
        }

        // Notify if there's a download status update should be sent to cloud server
        private bool SendDownloadStatusUpdate()
        {
            string key = "SendDownloadStatusUpdate";
            if (_dordanorSettings.GetValue(key) != null)
            {
                // Only the text "true", in any letter case, turns the setting on; a missing key or
                // any other value gives false.
                if (_dordanorSettings.GetValue(key).ToLower() == "true")
                    return true;
            }
            return false;
        }
    }
}
