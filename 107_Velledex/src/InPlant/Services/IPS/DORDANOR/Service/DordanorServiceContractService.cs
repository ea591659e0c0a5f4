/*
 * Two async service-contract operations, each returning a Tuple of Status and Content. The first
 * sends a check-updates request for a platform's parent serial number and copies the first
 * returned install-base content into a DTO. The second turns a DTO's key/value details into a
 * license file in the temp folder and packs that file as a CMS package under a target location.
 * Both start from a failure status that only their success path replaces, and both log exceptions
 * instead of throwing them. A Unity container supplies the logger that both operations share, and
 * both constructors run Initialize to set it up before either operation is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.InformationModel.Platform;
using Velledex.InPlant.Services.IPS.DORDANOR.Common;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
using Unity;
using Unity.Lifetime;
using CmsPackageBase = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase;
using Content = Velledex.InPlant.Common.DataTransferObjects.Content;
using Data = Velledex.InPlant.Common.DataTransferObjects.Data;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Service
{
    public class DordanorServiceContractService
    {
        /// <summary>
        /// Identifier passed to every logger call. Initialize replaces it with a random number from
        /// 10000 to 99998 formatted with "N0", so 12345 becomes "12,345" under an en-US culture.
        /// </summary>
        private string _infoId = "DordanorServiceContractService";
        private IUnityContainer _serviceContainer;
        private IDordanorLogger _logger;

        public DordanorServiceContractService()
        {
            Initialize();
        }

        /// <summary>
        /// A null container is ignored, so Initialize creates a fresh one, just as the
        /// parameterless constructor does.
        /// </summary>
        public DordanorServiceContractService(IUnityContainer container)
        {
            if (container != null) _serviceContainer = container;
            Initialize();
        }

        /// <summary>
        /// Makes sure a container exists and that a logger is registered with a
        /// container-controlled lifetime only if none is registered yet. It then resolves the
        /// logger into _logger.
        /// </summary>
        public void Initialize()
        {
            if (_serviceContainer == null) _serviceContainer = new UnityContainer();
            if (_serviceContainer.IsRegistered<DordanorLogger>() == false)
            {
                _serviceContainer.RegisterType<IDordanorLogger, DordanorLogger>(new ContainerControlledLifetimeManager());
            }
            _logger = _serviceContainer.Resolve<DordanorLogger>();

            _infoId = new Random().Next(10000, 99999).ToString("N0");
        }

        /// <summary>
        /// The result stays a failure warning unless the sender's status replaces it. Content is
        /// filled only when that status is successful and the payload carries at least one content
        /// item, and only the first item is used.
        /// </summary>
        public async Task<Tuple<Status, Content>> GetServiceContractDetails(string platformId, string userName,
            string password, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {
            // A new GUID per call serves as the request id.
            var transactionId = Guid.NewGuid();
            var scContent = new Content();
            var scStatus = new Status(DordanorResponseMessages.FailedMessageData(
                DordanorResponseMessages.ParseCode(DordanorResponseMessages.FailedToGetServiceContract)),
                StatusType.W, false);

            try
            {
                var requestHdr = new DordanorRequestHeader
                {
                    RequestId = transactionId,
                    RequestType = DordanorRequestType.GetServiceContract,
                    AuthenticationCredentials = new DordanorAuthenticationCredentials
                    {
                        UserName = userName,
                        Password = password
                    }
                };
                var service = new DordanorRequestSender();

                #region "SPECIFIER"

                var platformType = "TREX";
                // The request carries the resolved parent serial number, while the caller's
                // platformId is kept separately as TargetedPlatformId.
                var serialNumber = Helper.ResolveToParentSerialNumber(platformId);
                var platformInformation = new PlatformInformation()
                {
                    SerialNumber = serialNumber
                };

                var checkSc = new DordanorCheckUpdatesRequestSpecifier()
                {
                    Header = requestHdr,
                    Payload = new DordanorCheckUpdatesRequestPayload()
                    {
                        InstallBase = new RegistrationInformation()
                        {
                            PlatformInformation = platformInformation
                        },
                        PlatformType = platformType
                    }
                };

                #endregion

                #region "GET PACKAGE FROM CMS"

                // ProcessRequest runs on the thread pool. The cancellation token and progress
                // reporter go to ProcessRequest itself, not to Task.Run.
                var upd = await Task.Run(() => service.ProcessRequest(checkSc, cancellationToken, progress));
                // The sender's status is adopted before any payload checks, so a failed request
                // returns its own status with an empty Content.
                scStatus = upd.Status;

                if (scStatus.IsSuccessful && upd.Payload != null && upd.Payload.InstallBase != null &&
                    upd.Payload.InstallBase.Contents != null)
                {
                    Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.Content
                    content = new CmsPackageBase.Content.Content();

                    // An empty Contents list returns a successful status with an unfilled Content.
                    if (upd.Payload.InstallBase.Contents.Count > 0)
                    {
                        content = upd.Payload.InstallBase.Contents[0];

                        content.FileName = Helper.GetLicenseContentName(platformId, scContent.Id);

                        scContent.Id = content.Id;

                        scContent.Version = content.Id;

                        scContent.ContentType = DataMapper.MapRiContentType(content.ContentTypeDetail.ContentType);

                        scContent.Version = "0.0";

                        // The content type detail items are mapped into the DTO's detail array.
                        scContent.ContentDetails = DataMapper.MapRIContentDetailsToRFContentDetails(
                            content.ContentTypeDetail.Items.ToList()).ToArray();

                        scContent.TargetedPlatformId = platformId;

                        scContent.Location = content.Location;
                    }
                }

                #endregion
            }
            catch (Exception ex)
            {
                // The exception is swallowed. The caller gets a failure status and whatever content
                // fields were set so far.
                _logger.LogException(_infoId, ex);
                // Any exception, including one from mapping a content that has no type detail,
                // resets the status to the initial failure warning.
                scStatus = new Status(DordanorResponseMessages.FailedMessageData(
                    DordanorResponseMessages.ParseCode(DordanorResponseMessages.FailedToGetServiceContract)),
                    StatusType.W, false);
            }

            return new Tuple<Status, Content>(scStatus, scContent);
        }

        /// <summary>
        ///     creates the service contract license file and packs it as a cms package
        /// </summary>
        public async Task<Tuple<Status, Content>> CreateServiceContractPackage(Content dtoContent, string targetLocation)
        {
            // A null dtoContent or ContentDetails throws here, outside both try blocks, so the
            // caller sees the exception.
            var scDetails = dtoContent.ContentDetails.ToList();
            var scData = new List<CmsPackageBase.Content.Data>();
            var sc = new CmsPackageBase.Content.Content();
            // Gates the packaging phase. If building the license file fails, packaging is skipped
            // and the failure status comes back with dtoContent unchanged.
            var createScFile = true;
            var serialNumber = string.Empty;
            var pakageStatus = new Status(DordanorResponseMessages.FailedMessageData(
                DordanorResponseMessages.ParseCode(DordanorResponseMessages.FailedToGetServiceContract)),
                StatusType.W, false);

            try
            {
                scData.AddRange(scDetails.Select(d => new CmsPackageBase.Content.Data { Key = d.Key, Value = d.Value }));

                // A missing duration value defaults to "0" before conversion.
                var duration = DataMapper.GetDataFromContentDetails(scData, "DurationDays").Value ?? "0";

                //Assign the correct SC Name
                var scName = DataMapper.ConvertScServiceName(
                    DataMapper.GetDataFromContentDetails(scData, "ServiceName").Value, Convert.ToInt32(duration));
                // The service name is split on '-' and its first two segments are joined, so
                // "AB-CD-EF" yields "ABCD". A name with fewer than two segments throws, and that
                // exception lands in the catch below.
                var split = scName.Split('-');

                //Make the serial number compatible
                var dveSN = string.Concat(split[0], split[1]);

                serialNumber = DataMapper.GetDataFromContentDetails(scData, "SerialNumber").Value;

                var durationDays = DataMapper.GetDataFromContentDetails(scData, "DurationDays").Value;

                var startDate = DataMapper.GetDataFromContentDetails(scData, "StartDate").Value;

                // License path is temp folder, then the serial number, then the license content
                // name plus the license extension. Each serial number gets its own temp subfolder.
                var path = Path.Combine(Path.GetTempPath(), serialNumber,
                               Helper.GetLicenseContentName(serialNumber, dveSN)) +
                           Helper.LicenseFileExtension;

                // Key generation gets the joined service id, the serial number, the duration in
                // days and the start date converted from their string values.
                var fileData = await new ActivationRepo().GenerateLicenseKey(dveSN, serialNumber,
                    Convert.ToInt32(durationDays), Convert.ToDateTime(startDate));

                // The file is written before the package fields are set, so Location always names
                // a file that was created.
                Helper.CreateTextFile(path, fileData, true);

                sc.AppId = dveSN;

                sc.FileName = Path.GetFileName(path);

                sc.Description = DataMapper.GetDataFromContentDetails(scData, "ServiceDescription").Value;

                // The content id is the license file name without its extension.
                sc.Id = Path.GetFileNameWithoutExtension(path);

                sc.Location = path;

                sc.Version = "0.0";

                // Every detail key/value pair is stored as an item of the packaged content.
                sc.ContentTypeDetail = new CmsPackageBase.Content.ContentTypeDetail()
                {
                    ContentType = CmsPackageBase.Content.ContentType.AppSerializedObject,
                    Items = scData.ToArray()
                };
            }
            catch (Exception ex)
            {
                createScFile = false;
                _logger.LogError(_infoId, "Error generating Service Contract data file.");
                _logger.LogException(_infoId, ex);
            }

            if (createScFile)
                try
                {
                    // A null or empty target falls back to the content repository's connection
                    // string.
                    if (string.IsNullOrEmpty(targetLocation))
                        targetLocation = new IpsContentRepo().ConnectionString;

                    // Packages are grouped in a subfolder named after the serial number.
                    var destinationName = Path.Combine(targetLocation, serialNumber);

                    // The license file's temp directory is the source for the package.
                    var packageName = await Helper.CreateCmsPackage(sc, serialNumber, destinationName,
                        Path.GetDirectoryName(sc.Location));

                    // dtoContent is changed in place, and only its Location, only when packaging
                    // succeeds.
                    dtoContent.Location = Path.Combine(destinationName, packageName);

                    // Success is reported with StatusType.W and a true flag.
                    pakageStatus = new Status(DordanorResponseMessages.Successful, StatusType.W, true);
                }
                catch (Exception ex)
                {
                    _logger.LogError(_infoId, "Error creating Service Contract package.");
                    _logger.LogException(_infoId, ex);
                }

            // The same dtoContent instance the caller passed in is returned.
            return new Tuple<Status, Content>(pakageStatus, dtoContent);
        }
    }

    /// <summary>
    /// Carries one DordanorRequestProgress value to event handlers. It is read-only after construction.
    /// </summary>
    public class DordanorSupportEventArgs : EventArgs
    {
        private readonly DordanorRequestProgress _dordanorRequestProgress;

        /// <summary>
        /// The progress value is stored as given, including null, and SupportProgress returns it
        /// unchanged.
        /// </summary>
        public DordanorSupportEventArgs(DordanorRequestProgress progress)
        {
            _dordanorRequestProgress = progress;
        }

        public DordanorRequestProgress SupportProgress
        {
            get { return _dordanorRequestProgress; }
        }
    }
}
