/*
 * Keeps an in-memory cache of service contract records per platform serial number. It fills the
 * cache from the DORDANOR service contract service and builds a content package when a platform's
 * contract is newer or missing. It then installs that package on a connected platform through the
 * orchestrator. RefreshPlatformServiceContract reads the cache and does nothing unless a cached
 * contract exists, so GetPlatformServiceContractFromDordanor must run first for a platform.
 * GetUpdatedServiceContract decides whether to replace the contract, creates the package and sends
 * it. SendServiceContractToTrex re-reads and re-caches the contract before InstallSc marks the
 * cached entry as installed.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.Services.IPS.DORDANOR.Service;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Application.Fred.Common.Helpers;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models;
using ApplicationConstants = Velledex.InPlant.Application.Fred.Common.Helpers.ApplicationConstants;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.Progress;
using System.Linq;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Types;
using System.Reflection;
using ContentType = Velledex.InPlant.Common.DataTransferObjects.Types.ContentType;
using Content = Velledex.InPlant.Common.DataTransferObjects.Content;
using PlatformContentType = Velledex.InPlant.Application.Fred.Common.Interfaces.Types.Content;

namespace Velledex.InPlant.Application.Fred.DataAccessServices
{
    /// <summary>
    /// Most public methods catch every exception, log it and return their default value, so callers
    /// get empty or false results rather than exceptions.
    /// </summary>
    public class PlatformSupportService : IPlatformSupportService
    {
        /// <summary>
        /// Created per instance and used both to fetch contract details and to write content
        /// packages into the IPS content folder.
        /// </summary>
        private readonly DordanorServiceContractService _scService = new DordanorServiceContractService();

        private readonly ILogger _logger = new FredLog4NetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private Velledex.InPlant.Common.Configurations.ISettings _settings;

        /// <summary>
        /// Cache entries are identified by ServiceContract.SerialNumber. Lookups use
        /// SingleOrDefault, so two entries for one serial make those lookups throw;
        /// AddServiceContractToCache and GetServiceContractFromDordanor remove any old entry before
        /// adding.
        /// </summary>
        private List<ServiceContractDetailsList> _serviceContractList = new List<ServiceContractDetailsList>();

        private readonly IOrchestratorService _orchestratorService;
        /// <summary>
        /// The orchestrator service is kept for InstallSc, which runs the install request through
        /// it.
        /// </summary>
        public PlatformSupportService(IOrchestratorService orchestratorService,
                                        IPlatformConnectionService connectionService )
        {
            _orchestratorService = orchestratorService;
        }

        /// <summary>
        /// Exposes the same list instance the private methods use, so changes made through the
        /// property and the field are the same changes. The setter replaces the whole cache and may
        /// set it to null.
        /// </summary>
        public List<ServiceContractDetailsList> ServiceContractList
        {
            get { return _serviceContractList; }
            set { _serviceContractList = value; }
        }

        /// <summary>
        /// Returns a freshly constructed ServiceContractDetailsList when the cache is empty or
        /// null, or when the lookup throws. If the cache has entries but none match,
        /// SingleOrDefault returns null, so callers can receive null here.
        /// </summary>
        public ServiceContractDetailsList GetServiceContractFromCache(string platformId)
        {
            // Platform ids are mapped to serial numbers because cache entries are keyed by the
            // contract's serial number, not by platform id.
            var serialNumber = IpsDataResolver.ResolveToSerialNumber(platformId);
            var serviceContractDetailsList = new ServiceContractDetailsList();

            try
            {
                if (_serviceContractList != null)
                {
                    if (_serviceContractList.Count > 0)
                    {
                        // Matching uses Contains, a substring test, not equality. For example, a
                        // resolved serial "123" also matches a cached "AB1234". More than one
                        // match, or an entry whose ServiceContract is null, throws, and the catch
                        // below leaves the fresh instance as the result.
                        serviceContractDetailsList =
                                 _serviceContractList.SingleOrDefault(sc => sc.ServiceContract.SerialNumber.Contains(serialNumber));
                    }
                }
                else
                {
                    // A null cache, for example after the setter was given null, is replaced with
                    // an empty list so later Add and RemoveAll calls work.
                    _serviceContractList = new List<ServiceContractDetailsList>();
                }
            }
            catch (Exception)
            {
                _logger.Error("Failed to get cached service contract.");
            }

            return serviceContractDetailsList;
        }

        public async Task GetPlatformServiceContractFromDordanor(string platformId)
        {
            var platformIds = new List<string> { platformId };
            // The null-conditional check below covers both results the cache lookup can return on
            // a miss: null, and an entry with no contract.
            var scd = GetServiceContractFromCache(platformId);

            //If SC not cached, get sc from dordanor 
            if (scd?.ServiceContract == null)
            {
                // Only the single requested platform is fetched; GetServiceContractFromDordanor
                // itself skips serials that are already cached.
                await GetServiceContractFromDordanor(platformIds);
            }
        }

        /// <summary>
        /// Reads contracts for each id, returns those found and puts each one into the cache with
        /// IsPackageCreated true. If an exception escapes the loop, the ids after it are skipped
        /// and only the contracts read so far are returned.
        /// </summary>
        public async Task<List<ServiceContractDetails>> GetServiceContractFromLocal(List<string> platformIds)
        {
            var serviceContractList = new List<ServiceContractDetails>();
            // Empty user name and empty secure password; GetServiceContractDetails converts these
            // and passes them on as empty credentials.
            var fUser = new FredUser { UserName = string.Empty, SecurePassword = new SecureString() };
            IUserAccount userAccount = fUser;

            try
            {
                foreach (var pId in platformIds)
                {
                    var sc = await GetServiceContractDetails(pId, userAccount);
                    if (sc != null)
                    {
                        serviceContractList.Add(sc);
                        // Contracts read through this path are cached with IsPackageCreated set to
                        // true, while contracts fetched by GetServiceContractFromDordanor are cached
                        // with it set to false.
                        AddServiceContractToCache(new ServiceContractDetailsList
                        {
                            ServiceContract = sc,
                            IsPackageCreated = true
                        });

                    }
                }
            }
            catch (Exception)
            {
                _logger.Error("Failed to get service contract form repository.");
            }

            return serviceContractList;
        }

        /// <summary>
        /// Returns the platform's contract and whether a package was installed on it during this
        /// call. The starting tuple holds a new empty ServiceContractDetails and false. If the
        /// cache lookup returns null, reading its ServiceContract throws, the exception is logged,
        /// and that starting tuple is returned.
        /// </summary>
        public async Task<Tuple<ServiceContractDetails, bool>> RefreshPlatformServiceContract(IPlatform platform)
        {
            var updated = false;
            var serviceContractDetailsTuple = new Tuple<ServiceContractDetails, bool>(new ServiceContractDetails(), false);
            try
            {
                ServiceContractDetails scDetails = null;
                _logger.Info("Get SC:" + platform.Id);
                var scd = GetServiceContractFromCache(platform.Id);
                // On a cache miss with an empty entry, Item1 here becomes that entry's null
                // contract and nothing else runs.
                serviceContractDetailsTuple = new Tuple<ServiceContractDetails, bool>(scd.ServiceContract, false);
                if (scd.ServiceContract != null)
                {
                    // This flag only decides whether the package is sent.
                    // GetUpdatedServiceContract still replaces the platform's contract and creates
                    // a package when the platform is disconnected or dis-enrolled.
                    var shouldRefresh = platform.ConnectionState == PlatformConnectionState.Connected
                                        && platform.EnrollmentState != PlatformFleetEnrollmentState.DisEnrolled;
                    serviceContractDetailsTuple = await GetUpdatedServiceContract(scd.ServiceContract, platform, shouldRefresh);
                    platform.ServiceContractDetails = serviceContractDetailsTuple.Item1;
                    updated = serviceContractDetailsTuple.Item2;
                    if (serviceContractDetailsTuple.Item2)
                    {
                        scDetails = serviceContractDetailsTuple.Item1;
                    }
                }

                // scDetails is set only when Item2 was true, and platform.ServiceContractDetails
                // was just set to Item1, so the rebuilt tuple has the same two values.
                if (scDetails != null)
                {
                    serviceContractDetailsTuple = new Tuple<ServiceContractDetails, bool>(platform.ServiceContractDetails, updated);
                }
            }
            catch (Exception exception)
            {
                _logger.Error(exception.Message);
            }

            return serviceContractDetailsTuple;
        }

        /// <summary>
        /// Returns an empty string when the contract is null, its ServiceDescription is empty, or
        /// the mapper finds no text for its AppId. Otherwise it returns the mapped description, the
        /// expiration label and the short date, with a trailing space.
        /// </summary>
        public string SetServiceContractText(ServiceContractDetails serviceContractDetails)
        {
            var scText = string.Empty;
            try
            {
                scText = $"{string.Empty}";
                if (serviceContractDetails != null)
                {
                    if (string.IsNullOrEmpty(serviceContractDetails.ServiceDescription))
                    {
                        scText = $"{string.Empty}";
                    }
                    else
                    {
                        var serviceDescription = ResourceMessageMapper.GetSupportDescription(serviceContractDetails.AppId);
                        // Formatting with "s" and parsing again drops fractional seconds. The "d"
                        // format used below renders the date in the current culture's short date
                        // pattern.
                        var expirationDate = IpsDataResolver.ParseToDateTime(serviceContractDetails.EndDate.ToString("s"));
                        scText = string.IsNullOrEmpty(serviceDescription)
                                     ? string.Empty
                                     : $"{serviceDescription} {LanguageResources.MainResources.ServiceContractExpiration} {expirationDate.ToString("d")} ";

                    }
                }
            }
            catch (Exception)
            {
                _logger.Error("Failed to set service contract text.");
            }

            return scText;
        }

        /// <summary>
        /// Returns true when the whole days left until EndDate are at or below the threshold; a
        /// null contract gives false.
        /// </summary>
        public bool IsAlertExpiration(ServiceContractDetails serviceContractDetails, int alertExpirationDays)
        {
            if (serviceContractDetails == null)
                return false;

            var alert = false;
            try
            {
                var currentDateTime = DateTime.UtcNow;
                // TimeSpan.Days truncates toward zero. An end date 30 days and 5 hours away gives
                // 30, so a threshold of 30 alerts. An already expired contract gives zero or a
                // negative value, so it always alerts for any non-negative threshold. EndDate is
                // subtracted from UTC now without regard to its DateTimeKind.
                if (serviceContractDetails.EndDate.Subtract(currentDateTime).Days <= alertExpirationDays)
                {
                    alert = true;
                }
            }
            catch (Exception)
            {
                _logger.Error("Failed to check service contract expiration.");
            }

            return alert;
        }

        /// <summary>
        /// Uses the logged-in DORDANOR user's credentials when available, otherwise empty ones. For
        /// each platform whose serial is not yet cached, it fetches the contract and caches it with
        /// IsPackageCreated false.
        /// </summary>
        private async Task GetServiceContractFromDordanor(List<string> platformIds)
        {
            var userName = string.Empty;
            var password = new SecureString();

            try
            {
                var dordanorUserAccount = DordanorConnectionInfo.DORDANORUser;
                var progress = new Progress<DordanorRequestProgress>();
                if (dordanorUserAccount != null && DordanorConnectionInfo.DORDANORUserIsLoggedIn)
                {
                    userName = dordanorUserAccount.UserName;
                    password = dordanorUserAccount.SecurePassword;
                }

                var fUser = new FredUser { UserName = userName, SecurePassword = password };
                IUserAccount userAccount = fUser;

                foreach (var pId in platformIds)
                {
                    ServiceContractDetails scd = null;

                    // All is true for an empty cache, so every platform is fetched then. This test
                    // uses exact serial equality, while GetServiceContractFromCache uses Contains.
                    // An entry with a null ServiceContract throws here and ends the loop.
                    if (_serviceContractList.All(sc => sc.ServiceContract.SerialNumber != IpsDataResolver.ResolveToSerialNumber(pId)))
                    {
                        scd = await GetServiceContractDetails(pId, userAccount);
                        if (scd != null)
                        {
                            // Removing before adding keeps at most one entry per serial.
                            _serviceContractList.RemoveAll(c => c.ServiceContract.SerialNumber == IpsDataResolver.ResolveToSerialNumber(pId));
                            _serviceContractList.Add(new ServiceContractDetailsList { ServiceContract = scd, IsPackageCreated = false });
                        }
                    }
                }
            }
            catch (Exception)
            {
                _logger.Error("Failed to get service contract from DORDANOR.");
            }
        }

        /// <summary>
        /// Replaces the platform's contract with the fetched one when the fetched one has a
        /// description and the platform has no contract, has no description, or has an earlier
        /// StartDate. Only then does it create a package and, if allowed, send it. The returned
        /// bool is true only when the cached entry ends up marked installed after the send, not
        /// merely when a package was created.
        /// </summary>
        private async Task<Tuple<ServiceContractDetails, bool>> GetUpdatedServiceContract(ServiceContractDetails dordanorSc, IPlatform model,
                                                                                  bool isPlatformConnected)
        {
            var updateContent = false;
            var isPackageCreated = false;
            Tuple<Status, Content> contentTuple = null;
            try
            {
                // A fetched contract without a description never replaces anything, so the method
                // returns the platform's current contract with false.
                if (!string.IsNullOrEmpty(dordanorSc.ServiceDescription))
                {
                    if (model.ServiceContractDetails == null)
                    {
                        model.ServiceContractDetails = dordanorSc;
                        updateContent = true;
                    }
                    else if (model.ServiceContractDetails != null)
                    {
                        // When the start dates are equal, or the fetched start date is earlier,
                        // the platform keeps its contract and no package is built.
                        if (model.ServiceContractDetails.ServiceDescription == null)
                        {
                            model.ServiceContractDetails = dordanorSc;
                            updateContent = true;
                        }
                        else if (dordanorSc.StartDate.CompareTo(model.ServiceContractDetails.StartDate) > 0)
                        {
                            model.ServiceContractDetails = dordanorSc;
                            updateContent = true;
                        }
                    }
                }

                // Without a replacement no package is created or sent.
                if (!updateContent)
                    return new Tuple<ServiceContractDetails, bool>(model.ServiceContractDetails, false);
                else //if sc update create contnet pkg
                {
                    contentTuple = null;
                    _logger.Info("CreateSC " + model.Id);
                    contentTuple = await CreateServiceContractPackage(dordanorSc);
                }

                // "is { }" is a non-null test on the created content. CreateServiceContractPackage
                // always returns a content object, even after a failure, so the status is checked
                // as well before a send.
                if (isPlatformConnected && contentTuple != null && contentTuple.Item1 != null && contentTuple.Item1.IsSuccessful && contentTuple.Item2 is { })
                {
                    _logger.Info("SendSC " + model.Id);
                    // The lookup can return null on a miss, hence the guard before resetting the
                    // flag.
                    var cachedSc = GetServiceContractFromCache(model.Id);
                    if (cachedSc != null)
                    {
                        // Clearing IsInstalled first makes the read after the send reflect only
                        // this attempt.
                        cachedSc.IsInstalled = false;
                    }
                    // The send re-caches the contract as a new entry, which starts with its own
                    // IsInstalled value. InstallSc sets that entry's flag to true only when the
                    // orchestrator call finishes within its timeout.
                    await SendServiceContractToTrex(model);
                    isPackageCreated = GetServiceContractFromCache(model.Id)?.IsInstalled == true;
                }
            }
            catch (Exception exception)
            {
                // Failures here are logged at Info level with the stack trace, and the method
                // still returns the platform's current contract with the flag computed so far.
                _logger.Info("Failed to update service contract..." + exception.Message + exception.StackTrace);
            }

            return new Tuple<ServiceContractDetails, bool>(model.ServiceContractDetails, isPackageCreated);
        }

        /// <summary>
        /// Re-reads the platform's contract with empty credentials, which also replaces its cache
        /// entry. For each contract found it builds an update content item aimed at the platform
        /// resolved from the contract's serial number. The bool returned by InstallSc is not
        /// checked, so success shows up only as IsInstalled on the cached entry.
        /// </summary>
        public async Task SendServiceContractToTrex(IPlatform connectedPlatform)
        {
            List<string> connectedId = new List<string> { connectedPlatform.Id };
            var cd = await GetServiceContractFromLocal(connectedId);
            foreach (var sc in cd)
            {
                var targetPlatformId = string.Empty;
                // Each contract has its own try block, so one failed send is logged and the loop
                // goes on to the next.
                try
                {
                    //Create DTO
                    targetPlatformId = IpsDataResolver.ResolveToPlatformId(sc.SerialNumber);
                    var scContent = new UpdateContent
                    {
                        ContentType = PlatformContentType.ServiceContractUpdate,
                        Id = sc.ContentId,
                        Location = sc.ContentLocation,
                        Name = sc.ContentName,
                        Version = "0.0",
                        TargetPlatform = targetPlatformId
                    };

                    await InstallSc(targetPlatformId, scContent);
                }
                catch (Exception)
                {
                    _logger.Error(string.IsNullOrEmpty(targetPlatformId)
                                      ? "Empty service contract targetplatform id"
                                      : $"Failed to send service contract to {targetPlatformId}");
                }
            }
        }

        /// <summary>
        /// Sends one content item to a platform through the orchestrator and waits at most 15
        /// seconds. It returns true and marks the platform's cached entry installed only when the
        /// orchestrator task finishes before the delay does. On timeout it returns false and does
        /// not wait for the request any longer.
        /// </summary>
        private async Task<bool> InstallSc(string platformId, IContent scContent)
        {
            var serviceSent = false;
            try
            {
                _logger.Info("Installing sc to:" + platformId);
                serviceSent = false;

                var scContentList = new List<IContent> { scContent };
                var cancellationTokenSource = new CancellationTokenSource();
                var serviceRequestId = Guid.NewGuid();
                //Create service request specifier
                var serviceRequestSpecifier = new ServiceRequestSpecifier
                {
                    ServiceRequestId = serviceRequestId,
                    UseCaseWorkItem = "EuDoPlatformInstallation",
                    PlatformId = platformId,
                    ServiceRequestPayload = scContentList as object,
                    UserAccount = DordanorConnectionInfo.DORDANORUser
                };

                var cancellationToken = cancellationTokenSource;
                _logger.Info("Sending SC Info for install...");
                var serviceRequestOperation =
                    _orchestratorService.ExecuteOrchestratorAsync(serviceRequestSpecifier, cancellationToken.Token,
                                                                    new Progress<ServiceRequestProgressResult>(Orchestrator_InstallProgress));

                // 15 seconds: hours, minutes and seconds are passed to this TimeSpan constructor
                // in that order.
                var operationTimeOut = new TimeSpan(0, 0, 15);

                // Whichever task completes first wins. The orchestrator task is not awaited
                // afterwards, so it counts as finished here however it ended.
                var completedServiceTask =
                    await Task.WhenAny(serviceRequestOperation, Task.Delay(operationTimeOut, cancellationToken.Token));
                if (completedServiceTask == serviceRequestOperation)
                {
                    // Exact serial match this time. If no entry exists, scItem is null and the
                    // next line throws; the catch logs it and the method returns false.
                    var scItem = ServiceContractList.SingleOrDefault(sc => sc.ServiceContract.SerialNumber == IpsDataResolver.ResolveToSerialNumber(platformId));

                    // The entry is removed and added back, which moves it to the end of the cache
                    // list.
                    ServiceContractList.RemoveAll(sc => sc.ServiceContract.SerialNumber == scItem.ServiceContract.SerialNumber);
                    if (scItem.ServiceContract != null)
                    {
                        scItem.IsInstalled = true;
                        ServiceContractList.Add(scItem);
                    }

                    serviceSent = true;
                }
            }
            catch (Exception exception)
            {
                _logger.Exception(exception);
            }

            return serviceSent;
        }

        /// <summary>
        /// Builds a content record of key-value data from the contract and asks the DORDANOR
        /// service to write the package into the IPS content folder. The defaults are a status
        /// built with true and empty text, plus a new Content, so the returned content is never
        /// null even after a failure.
        /// </summary>
        private async Task<Tuple<Status, Content>> CreateServiceContractPackage(ServiceContractDetails serviceContractDetails)
        {
            var status = new Status("", StatusType.Information, true);
            var content = new Content();
            var targetedPlatformId = string.Empty;
            try
            {
                // The first two dash-separated parts of ServiceName are joined to form the id, so
                // "AB-12-X" gives "AB12". A name with fewer than two parts throws
                // IndexOutOfRangeException, which the catch turns into a failed status.
                var serviceNameArr = serviceContractDetails.ServiceName.Split('-');
                var serviceId = $"{serviceNameArr[0]}{serviceNameArr[1]}";
                targetedPlatformId = IpsDataResolver.ResolveToPlatformId(serviceContractDetails.SerialNumber);
                var detailData = new[]
                {
                    new Data {Key = ApplicationConstants.ConstantNames.AppId, Value = serviceId},
                    new Data {Key = ApplicationConstants.ConstantNames.SerialNumber, Value = serviceContractDetails.SerialNumber},
                    new Data
                    {
                        Key =ApplicationConstants.ConstantNames.DurationDays,
                        Value = serviceContractDetails.Duration.ToString("D")
                    },
                    new Data
                    {
                        Key = ApplicationConstants.ConstantNames.StartDate,
                        Value = serviceContractDetails.StartDate.ToString("s")
                    },
                    new Data
                    {
                        Key = ApplicationConstants.ConstantNames.EndDate,
                        Value = serviceContractDetails.EndDate.ToString("s")
                    },
                    new Data {Key = ApplicationConstants.ConstantNames.ContractNumber, Value = serviceContractDetails.ContractNumber},
                    new Data {Key = ApplicationConstants.ConstantNames.CoverageName, Value = serviceContractDetails.CoverageName},
                    new Data {Key = ApplicationConstants.ConstantNames.ScsCode, Value = serviceContractDetails.ScsCode},
                    new Data {Key = ApplicationConstants.ConstantNames.ServiceDescription, Value = serviceContractDetails.ServiceDescription},
                    new Data { Key = ApplicationConstants.ConstantNames.ServiceName, Value = serviceContractDetails.ServiceName}
                };

                // CreationDate uses the current culture's short date format of the UTC date.
                var serviceContractContent = new Content
                {
                    ContentDetails = detailData,
                    ContentType = ContentType.ServiceContract,
                    CreationDate = DateTime.UtcNow.ToShortDateString(),
                    Id = serviceId,
                    IsUpdate = true,
                    PartNumber = serviceContractDetails.ServiceName,
                    TargetedPlatformId = targetedPlatformId
                };

                var repoPath = ApplicationConstants.Repositories.IpsContentFolder;
                // The service's own status and content replace the defaults, so its result decides
                // whether GetUpdatedServiceContract sends the package.
                var contentData = await _scService.CreateServiceContractPackage(serviceContractContent, repoPath);
                status = contentData.Item1;
                content = contentData.Item2;
            }
            catch (Exception exception)
            {
                // The exception message becomes the status text; the content stays the empty
                // default.
                status = new Status(exception.Message, StatusType.Information, false);
                _logger.Error("Failed to create service contract package for " + targetedPlatformId);
            }

            return new Tuple<Status, Content>(status, content);
        }

        /// <summary>
        /// Passed to the orchestrator as the progress handler; progress reports are received and
        /// discarded.
        /// </summary>
        private void Orchestrator_InstallProgress(ServiceRequestProgressResult progress)
        {
        }

        /// <summary>
        /// Builds an entitlement item from the first contract read for the platform. Reading it
        /// also refreshes that platform's cache entry. It returns null when no contract is found or
        /// an exception occurs.
        /// </summary>
        public async Task<IContent> GetServiceContractEntitlement(string platformId)
        {
            DragonContent entitlement = null;

            try
            {
                var serviceContractDetails = await GetServiceContractFromLocal(new List<string> { platformId });
                if (serviceContractDetails != null && serviceContractDetails.Count > 0)
                {
                    entitlement = new DragonContent
                    {
                        Id = serviceContractDetails[0].AppId,
                        Name = serviceContractDetails[0].ContentName,
                        ContentType = PlatformContentType.ServiceContract,
                        Version = string.Empty,
                        Protocol = CommunicationProtocol.Filesystem,
                        Details = "information not available",
                        Location = serviceContractDetails[0].ContentLocation,
                        IsAnUpdate = true,
                        TargetPlatform = IpsDataResolver.ResolveToPlatformId(platformId)
                    };
                }
            }
            catch (Exception exception)
            {
                _logger.Exception(exception);
            }

            return entitlement;
        }

        /// <summary>
        /// Fetches contract content from the DORDANOR service and maps its key-value details onto a
        /// ServiceContractDetails. It returns null when the service returns nothing, reports
        /// failure, has no content details, or the mapping throws. The password conversion runs
        /// outside the try block, so an exception there reaches the caller.
        /// </summary>
        private async Task<ServiceContractDetails> GetServiceContractDetails(string pId, IUserAccount userAccount)
        {
            ServiceContractDetails serviceContractDetails = null;
            var userName = userAccount.UserName;
            // The service call takes a plain string, so the secure password is converted here; a
            // null secure password becomes an empty string.
            var password = userAccount.SecurePassword == null ? string.Empty : new StringToolkit().ConvertToUnSecureString(userAccount.SecurePassword);

            try
            {
                //update service contract info
                var progress = new Progress<DordanorRequestProgress>();

                // A default CancellationToken is never cancelled, so the request cannot be
                // cancelled from here.
                var cancellationToken = new CancellationToken();
                var tupleSc = await _scService.GetServiceContractDetails(pId, userName, password, cancellationToken, progress);

                if (tupleSc != null)
                {
                    if (tupleSc.Item1.IsSuccessful && tupleSc.Item2.ContentDetails != null)
                    {
                        serviceContractDetails = new ServiceContractDetails();
                        var contentDetailList = tupleSc.Item2.ContentDetails.ToList();
                        serviceContractDetails.AppId = IpsDataResolver.GetDataFromContentDetails(contentDetailList, ApplicationConstants.ConstantNames.AppId).Value;
                        serviceContractDetails.CoverageName = IpsDataResolver.GetDataFromContentDetails(contentDetailList, ApplicationConstants.ConstantNames.CoverageName).Value;
                        serviceContractDetails.ContractNumber = IpsDataResolver.GetDataFromContentDetails(contentDetailList, ApplicationConstants.ConstantNames.ContractNumber).Value;
                        serviceContractDetails.StartDate = IpsDataResolver.ParseToDateTime(IpsDataResolver.GetDataFromContentDetails(contentDetailList, ApplicationConstants.ConstantNames.StartDate).Value);
                        // The duration goes through Convert.ToInt16. A value above 32767 throws
                        // OverflowException, which the catch logs, and the method returns null.
                        serviceContractDetails.Duration = (int)Convert.ToInt16(IpsDataResolver.GetDataFromContentDetails(contentDetailList, ApplicationConstants.ConstantNames.DurationDays).Value);

                        // EndDate is computed rather than read: for example, a start at 08:00 with
                        // a duration of 365 gives an end 365 days later at 08:00. It is then
                        // formatted with "s" and parsed again, which drops fractional seconds.
                        var serviceEndDate = serviceContractDetails.StartDate.AddDays(serviceContractDetails.Duration);
                        serviceContractDetails.EndDate = IpsDataResolver.ParseToDateTime(serviceEndDate.ToString("s"));
                        serviceContractDetails.ScsCode = IpsDataResolver.GetDataFromContentDetails(contentDetailList, ApplicationConstants.ConstantNames.ScsCode).Value;
                        serviceContractDetails.ServiceDescription = IpsDataResolver.GetDataFromContentDetails(contentDetailList, ApplicationConstants.ConstantNames.ServiceDescription).Value;
                        serviceContractDetails.ServiceName = IpsDataResolver.GetDataFromContentDetails(contentDetailList, ApplicationConstants.ConstantNames.ServiceName).Value;
                        serviceContractDetails.SerialNumber = IpsDataResolver.GetDataFromContentDetails(contentDetailList, ApplicationConstants.ConstantNames.SerialNumber).Value;
                        serviceContractDetails.ContentLocation = tupleSc.Item2.Location;
                        serviceContractDetails.ContentId = tupleSc.Item2.Id;
                        serviceContractDetails.ContentName = tupleSc.Item2.Name;
                    }
                    _logger.Info($"Get service contract {tupleSc.Item1.StatusData}");
                }
                else
                {
                    _logger.Info($"Failed to get support info for {pId}");
                }
            }
            catch (Exception exception)
            {
                _logger.Exception(exception);
            }

            return serviceContractDetails;
        }

        /// <summary>
        /// First drops entries without a contract. It then removes any entry with the same serial
        /// as the new one and appends the new entry, so the newest record for a serial replaces the
        /// older one. On an exception the failure is logged at Info level.
        /// </summary>
        public void AddServiceContractToCache(ServiceContractDetailsList scd)
        {
            try
            {
                // This count check only skips RemoveAll on an empty list; the result would be the
                // same without it.
                if (_serviceContractList.Count > 0)
                {
                    //remove all null service contracts
                    ServiceContractList.RemoveAll(sc => sc.ServiceContract == null);
                }

                // Old entries are removed only when some cached entry has a non-null serial. When
                // every cached serial is null, the new entry is appended without removing
                // anything.
                if (ServiceContractList.Where(sc => sc.ServiceContract.SerialNumber != null).ToList().Count > 0)
                {
                    _serviceContractList.RemoveAll(scItem => scItem.ServiceContract.SerialNumber == scd.ServiceContract.SerialNumber);
                }

                ServiceContractList.Add(scd);
            }
            catch (Exception)
            {
                _logger.Info("Failed add service contract to cache");
            }
        }
    }
}
