/*
 * Runs an update check for one device: the request's install base goes to the cloud service
 * through CloudServicesCryptography, and the reply is cut to the newest entry per content Id.
 * License-check results from CheckContentLicense and service contracts from CheckContractDetails
 * are then added. When the caller sent registered contents, entries already held at an equal or
 * higher version are dropped. The remaining list passes through the downloaded and installed
 * special-version handlers and is cut to entries flagged IsUpdate. Exceptions inside ProcessTask's
 * main block become a failed status instead of being thrown, and progress is reported in stages up
 * to 100 percent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Common.Status;

using Velledex.InPlant.InformationModel.Platform;
using Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Proxy;
using Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Proxy.VelledexCloudServices;
using Velledex.InPlant.Services.IPS.DORDANOR.Common;
using Velledex.InPlant.Services.IPS.DORDANOR.ContentHandler.SpecialVersion;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
using Unity;

using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using ContentType = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.ContentType;

namespace Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Tasks
{
    /// <summary>
    /// Apart from _infoId, the fields are set only by a constructor, so one instance can serve
    /// several calls, but each ProcessTask call overwrites _infoId.
    /// </summary>
    public class CheckUpdates : ICheckUpdates
    {
        private IDordanorLogger _logger;
        private IUnityContainer _container;
        private CloudServicesCryptography _crypto;
        /// <summary>
        /// Log id of the latest ProcessTask call on this instance; GetServiceContract's failure log
        /// line also uses it.
        /// </summary>
        private string _infoId = string.Empty;

        /// <summary>
        /// Leaves _container and _crypto null, so ProcessTask on an instance built this way throws
        /// once it reaches the cloud call and returns a failed status from its catch block.
        /// </summary>
        public CheckUpdates(IDordanorLogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Resolves the logger and the cryptography proxy once and keeps the container so
        /// CheckContentLicense and CheckContractDetails can be built from it on each call.
        /// </summary>
        public CheckUpdates(IUnityContainer container)
        {
            _container = container;
            _logger = container.Resolve<IDordanorLogger>();
            _crypto = container.Resolve<CloudServicesCryptography>();
        }

        /// <summary>
        /// Returns a response whose Header.IsComplete is set on every path; success or failure
        /// shows only in Status.
        /// </summary>
        public async Task<DordanorResponse> ProcessTask(DordanorCheckUpdatesRequestSpecifier requestSpecifier, DordanorUserContext userContext, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {
            _infoId = requestSpecifier.Header.LogId;

            // YSP Logging
            int totalContents = 0;
            int assemblies = 0;
            int relatedContents = 0;
            string appId = string.Empty;

            // Kept as a fallback: if the mapped cloud response comes back without a header, this
            // one is put back near the end.
            var responseHeader = new DordanorResponseHeader
            {
                ResponseId = Guid.Empty,
                RequestId = requestSpecifier.Header.RequestId,
                IsComplete = false
            };

            var dordanorResponse = new DordanorResponse
            {
                Header = responseHeader
            };

            try
            {
                var isSuccessful = true;

                cancellationToken.ThrowIfCancellationRequested();

                //Update progress
                progress.Report(new DordanorRequestProgress(requestSpecifier.Header.RequestId.ToString(), 1, DordanorRequestState.Pending));

                // Copy of the caller's install base used only to build the license-check request
                // below; its Contents are replaced with the cloud results before that call.
                var installBase = new RegistrationInformation
                {
                    Contents = requestSpecifier.Payload.InstallBase.Contents ?? null,
                    PlatformInformation = requestSpecifier.Payload.InstallBase.PlatformInformation
                };

                //Get updates
                var updateSpecifier = new DordanorCheckUpdatesRequestSpecifier
                {
                    Header = requestSpecifier.Header,
                    Payload = new DordanorCheckUpdatesRequestPayload
                    {
                        InstallBase = installBase,
                        RegistrationFile = DataMapper.MapRegInfoToRegFile(new List<RegistrationInformation>
                            {
                                installBase
                            })
                    }
                };

                //Update status
                progress.Report(new DordanorRequestProgress(requestSpecifier.Header.RequestId.ToString(), 25, DordanorRequestState.Pending));

                var updates = new List<Content>();

                // Changes the caller's own header, and MapResponse later reads this request type.
                requestSpecifier.Header.RequestType = DordanorRequestType.QueryForUpdates;
                // The caller's registered contents, kept as the baseline that the filtering after
                // the contract query compares versions against.
                var userRegistration = requestSpecifier.Payload.InstallBase.Contents;
                var other = new List<Content>();

                string serialnumber = string.Empty;

                if (requestSpecifier.Payload != null && requestSpecifier.Payload.InstallBase != null)
                {
                    // Replaces the caller's serial with its parent serial before validation, so
                    // the cloud query, logs, contract query and firmware match all use the
                    // resolved value.
                    requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber = Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository.Helper.ResolveToParentSerialNumber(requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber);
                    Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository.Helper.ValidateSerialNumber(requestSpecifier.Payload.InstallBase.PlatformInformation, true);

                    serialnumber = requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber;
                    _logger.LogInfo(_infoId,
                        $"Start Check Updates:{serialnumber}");

                    var requestContent = new RequestContent[] { };
                    var cloudServicesRequest = CloudServicesObjectMapper.MapRequest(requestSpecifier, userContext);
                    // Any request contents the mapper produced are swapped for an empty array, so
                    // the query sends none.
                    if (cloudServicesRequest.RequestPayLoad.SystemInformation.RequestContents != null)
                    {
                        cloudServicesRequest.RequestPayLoad.SystemInformation.RequestContents = requestContent;
                    }

                    cloudServicesRequest.RequestHeader.RequestType = RequestType.QueryForUpdates;
                    // A failure in this call is caught by the outer catch and ends as a failed
                    // status.
                    var proxyResponse = await _crypto.ProcessRequest(cloudServicesRequest);

                    _logger.LogInfo(_infoId,
                        $"End Check Updates:{serialnumber}");

                    progress.Report(new DordanorRequestProgress(requestSpecifier.Header.RequestId.ToString(), 50, DordanorRequestState.Pending));
                    // Replaces the working response entirely, header included; responseHeader is
                    // restored later only if this one has none.
                    dordanorResponse = CloudServicesObjectMapper.MapResponse(requestSpecifier.Header.RequestType, proxyResponse);
                    if (dordanorResponse.Payload != null
                        && dordanorResponse.Payload.InstallBase != null
                        && dordanorResponse.Payload.InstallBase.Contents != null)
                    {
                        // Count before de-duplication, written as the first bracketed number in
                        // the Entitlement log line.
                        totalContents = dordanorResponse.Payload.InstallBase.Contents.Count;

                        // Groups by Id after sorting Id then Version descending, so First() keeps
                        // the highest-version entry per Id. Version is parsed through
                        // DataMapper.GetVersion, so ordering follows the parsed version's
                        // comparison. Example: Id A at versions 2 and 3 leaves only the 3 entry.
                        var sortContents = dordanorResponse.Payload.InstallBase.Contents.OrderByDescending(ord => ord.Id).ThenByDescending(ord => DataMapper.GetVersion(ord.Version)).GroupBy(grp => new { grp.Id }).Select(ci => ci.First()).ToList();

                        assemblies = sortContents.Count;

                        dordanorResponse.Payload.InstallBase.Contents = sortContents;   // Added to avoid duplicates in response data
                    }


                    // The status message becomes the StatusData of the last inner status: with
                    // inner statuses A then B it is B, and with none it is empty. A null
                    // InnerStatuses throws here and ends in the catch block.
                    string status = "";
                    foreach (Status st in dordanorResponse.Status.InnerStatuses)
                    {
                        status = st.StatusData.ToString();
                    }
                    dordanorResponse.Status = new Status(status, dordanorResponse.Status.StatusType
                        , dordanorResponse.Status.InnerStatuses, dordanorResponse.Status.IsSuccessful);

                    dordanorResponse.Header.IsComplete = true;
                    // A failed cloud status skips the license check, the contract query and the
                    // registration filter, but the IsUpdate filter at the end still runs.
                    isSuccessful = dordanorResponse.Status.IsSuccessful;
                }

                if (isSuccessful)
                {
                    // IsComplete is only set in the cloud branch above, so this block runs only
                    // after a cloud call.
                    if (dordanorResponse.Header.IsComplete && dordanorResponse.Payload != null && dordanorResponse.Payload.InstallBase != null)
                    {
                        // Copies the de-duplicated cloud list; a null Contents makes this
                        // constructor throw, ending in the catch block.
                        updates = new List<Content>(dordanorResponse.Payload.InstallBase.Contents);
                        // The license check gets the cloud results as its install base and shares
                        // this call's token and progress reporter.
                        var specifier = new CheckContentLicense(_container);
                        updateSpecifier.Payload.InstallBase.Contents = dordanorResponse.Payload.InstallBase.Contents;
                        var updateResponse = new DordanorResponse();

                        //Update progress
                        updateResponse = await specifier.ProcessTask(updateSpecifier, userContext, cancellationToken, progress);

                        //Update status
                        progress.Report(new DordanorRequestProgress(requestSpecifier.Header.RequestId.ToString(), 75, DordanorRequestState.Complete));
                        if (updateResponse.Payload != null && updateResponse.Payload.InstallBase.Contents != null && (updateResponse.Payload.InstallBase.Contents != null))
                        {
                            // License-check results are flagged IsUpdate so they survive the final
                            // filter.
                            foreach (var c in updateResponse.Payload.InstallBase.Contents)
                            {
                                c.IsUpdate = true;
                                c.Publisher =
                                 other.Where(
                                   x =>
                                   x.ContentTypeDetail.ContentType == ContentType.Assembly &&
                                   x.Id == c.AppId).Select(
                                     y => y.Publisher).FirstOrDefault();
                            }

                            // Count written as the second bracketed number in the Entitlement log
                            // line.
                            relatedContents = updateResponse.Payload.InstallBase.Contents.Count;   // Adding this content count for YSP Logging
                            updates.AddRange(updateResponse.Payload.InstallBase.Contents); //Add closed updates to our open updates
                        }

                        foreach (var update in updates)
                        {
                            // Firmware entries whose file name contains "cipkg" are retyped as
                            // Assembly, which also moves them out of the firmware branch of the
                            // registration filter below.
                            if (update.ContentTypeDetail.ContentType == ContentType.FirmwareUpdate && update.FileName.DordanorStringContains("cipkg"))
                            {
                                update.ContentTypeDetail.ContentType = ContentType.Assembly;
                            }
                        }

                        dordanorResponse.Payload.InstallBase.Contents = updates;
                    }

                    // Task.Run unwraps the async lambda, so this awaits the contract list itself;
                    // GetServiceContract catches its own exceptions and returns an empty list on
                    // failure.
                    var contractResponse = await Task.Run(() => GetServiceContract(serialnumber, requestSpecifier.Header.AuthenticationCredentials, userContext, cancellationToken, progress));

                    // Contracts are added only when at least one other content is present, so with
                    // no updates they are discarded; the first contract's AppId goes to the log
                    // line.
                    if (contractResponse != null && contractResponse.Count > 0 && dordanorResponse.Payload.InstallBase.Contents.Count > 0)
                    {
                        dordanorResponse.Payload.InstallBase.Contents.AddRange(contractResponse);
                        appId = contractResponse[0].AppId;
                    }

                    other = new List<Content>();
                    // Sorted by type, then Id, then ascending version, so within one Id older
                    // entries are checked first and each version above the registered one is kept.
                    var contracts = dordanorResponse.Payload.InstallBase.Contents.OrderBy(x => x.ContentTypeDetail.ContentType)
                        .ThenBy(x => x.Id)
                        .ThenBy(x => DataMapper.GetVersion(x.Version)).ToList();

                    var useContracts = false;
                    // With no registration, null or empty, every content passes except those
                    // marked Not_Activated; with a registration, Not_Activated entries are not
                    // removed.
                    if (userRegistration != null)
                    {
                        if (userRegistration.Count > 0)
                        {
                            foreach (var c in contracts)
                            {
                                if (c.ContentTypeDetail.ContentType ==
                                    ContentType.FirmwareUpdate)
                                {//Firmware Updates should pass through
                                    // Firmware passes unless already registered, with no version
                                    // compare; matching is by substring on both Id and serial, and
                                    // SingleOrDefault throws if two registered entries match,
                                    // ending in the catch block.
                                    var exists =
                                        userRegistration.SingleOrDefault(
                                            x => x.Id.Contains(c.Id) && x.Id.Contains(serialnumber) &&
                                                 x.ContentTypeDetail.ContentType ==
                                                 ContentType.FirmwareUpdate);
                                    if (exists == null)
                                    {
                                        other.Add(c);
                                    }
                                }
                                else if (c.ContentTypeDetail.ContentType == ContentType.ActivationContent)
                                {  //Activation Content, Most current version for Content/Special handling. We want to return the most recent version of the contract
                                    // Drops the last three characters of the Id, so for example
                                    // PKG001 and PKG002 both become PKG and share one key; an Id
                                    // shorter than three characters makes Remove throw.
                                    var cId = c.Id.Remove(c.Id.Count() - 3, 3);
                                    var exists =
                                       userRegistration.Where(
                                            x => x.Id.Remove(x.Id.Count() - 3, 3) == cId);

                                    // Compares against the highest registered version under that
                                    // key, so c is kept only if it is newer than all of them.
                                    var exist = exists.OrderByDescending(o => DataMapper.GetVersion(o.Version)).FirstOrDefault();

                                    if (exist == null)
                                    {
                                        other.Add(c);
                                    }
                                    else
                                    {
                                        if (DataMapper.GetVersion(c.Version).CompareTo(DataMapper.GetVersion(exist.Version)) > 0)
                                            other.Add(c);
                                    }
                                }
                                else
                                {//Normal situation. Service Contracts for Services, Tier 2 Support etc
                                    // Matches on the exact Id and compares only against the first
                                    // registered match; a higher response version is kept, an
                                    // equal or lower one is dropped.
                                    var exists =
                                        userRegistration.Where(
                                            x => x.Id == c.Id).ToList();
                                    if (exists.Count == 0)
                                    {
                                        other.Add(c);
                                    }
                                    else
                                    {
                                        if (DataMapper.GetVersion(c.Version).CompareTo(DataMapper.GetVersion(exists[0].Version)) > 0) //Add the contracts from the response which have a higher version
                                        {
                                            other.Add(c);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            useContracts = true;
                            other = contracts;
                        }
                    }
                    else
                    {
                        useContracts = true;
                        other = contracts;
                    }

                    if (useContracts)
                    {
                        other = other.Where(x => x.ContentStatus != ContentStatus.Not_Activated).ToList();
                    }

                    // Rebuilds the install base with only the serial and the filtered list,
                    // dropping the cloud platform details; PlatformType is copied back from the
                    // request further down.
                    dordanorResponse.Payload.InstallBase = new RegistrationInformation
                    {
                        PlatformInformation = new PlatformInformation
                        {
                            SerialNumber = serialnumber
                        },
                        Contents = other
                    };

                    List<Content> alreadyActiveSpecialVersionContents = null;

                    // The downloaded handler's result feeds the installed handler. If the second
                    // call throws, the first result is still kept and applied below; if the first
                    // throws, the filtered list stays unchanged.
                    try
                    {
                        DownloadedHandler downloadedHandler = new DownloadedHandler();
                        InstalledHandler installedHandler = new InstalledHandler();
                        alreadyActiveSpecialVersionContents = await downloadedHandler.SetListException(serialnumber, dordanorResponse.Payload.InstallBase.Contents);
                        alreadyActiveSpecialVersionContents = await installedHandler.SetListException(serialnumber, alreadyActiveSpecialVersionContents);
                    }
                    catch (Exception ex)
                    {
                        // Needs to be logged but doesn't require an exception
                        _logger.LogInfo(_infoId, ex.Message);
                    }


                    if (alreadyActiveSpecialVersionContents != null)
                    {
                        dordanorResponse.Payload.InstallBase.Contents = alreadyActiveSpecialVersionContents;
                    }
                }

                if (dordanorResponse.Payload != null)
                {
                    if (dordanorResponse.Payload.InstallBase != null)
                    {
                        dordanorResponse.Payload.InstallBase.PlatformInformation.PlatformType = requestSpecifier.Payload.InstallBase.PlatformInformation.PlatformType;
                    }

                    // Only entries flagged IsUpdate are returned; this code sets the flag on
                    // license-check results and service contracts, while cloud entries keep
                    // whatever the mapper set.
                    if (dordanorResponse.Payload.InstallBase.Contents.Count >= 0)
                    {
                        dordanorResponse.Payload.InstallBase.Contents = dordanorResponse.Payload.InstallBase.Contents.Where(c => c.IsUpdate).ToList();
                        assemblies = dordanorResponse.Payload.InstallBase.Contents.Count;
                        _logger.LogInfo(_infoId, $"Entitlement:{assemblies} [{totalContents}-{relatedContents}-{appId}");
                    }
                }
            }
            catch (Exception ex)
            {
                // The response may already hold the mapped cloud payload, so a failure after the
                // cloud call can still return contents alongside a failed status.
                dordanorResponse.Status = DordanorResponseMessages.FailedMessageData(ex);
                _logger.LogException(_infoId,
                    ex);
            }

            // Guards against a mapped response without a header, so IsComplete can be set on every
            // path, failures included.
            if (dordanorResponse.Header == null)
            {
                dordanorResponse.Header = responseHeader;
            }
            dordanorResponse.Header.IsComplete = true;

            //Update progress
            progress.Report(new DordanorRequestProgress(requestSpecifier.Header.RequestId.ToString(), 100, DordanorRequestState.Complete));

            return dordanorResponse;

        }

        /// <summary>
        /// Queries service contracts for one serial through CheckContractDetails and retypes each
        /// returned entry as a ServiceContract with IsUpdate set. Any exception is logged at info
        /// level and the entries collected so far are returned, so the caller never sees it throw.
        /// </summary>
        private async Task<List<Content>> GetServiceContract(string serialNumber, DordanorAuthenticationCredentials credentials, DordanorUserContext userContext, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {
            var contentsResponse = new List<Content>();

            try
            {

                // The header carries only the credentials and request type, not the caller's
                // request id or log id.
                var updateSpecifier = new DordanorCheckUpdatesRequestSpecifier
                {
                    Header = new DordanorRequestHeader
                    {
                        AuthenticationCredentials = credentials,
                        RequestType = DordanorRequestType.QueryForServiceContract
                    },
                    Payload = new DordanorCheckUpdatesRequestPayload
                    {
                        InstallBase = new RegistrationInformation
                        {
                            PlatformInformation = new PlatformInformation
                            {
                                SerialNumber = serialNumber
                            }
                        }
                    }

                };

                var checkUpdatesResponse = await new CheckContractDetails(_container).ProcessTask(updateSpecifier, userContext, cancellationToken, progress);

                if (checkUpdatesResponse.Payload != null
                    && checkUpdatesResponse.Payload.InstallBase != null
                    && checkUpdatesResponse.Payload.InstallBase.Contents != null)
                {
                    foreach (var content in checkUpdatesResponse.Payload.InstallBase.Contents)
                    {
                        content.IsUpdate = true;

                        // Entries are forced to ServiceContract whatever type the query returned,
                        // so in ProcessTask they take the exact-Id version-compare branch.
                        content.ContentTypeDetail.ContentType = ContentType.ServiceContract;

                        contentsResponse.Add(content);
                    }
                }
            }
            catch (Exception)
            {
                _logger.LogInfo(_infoId, "Failed to get Service Contract");
            }

            return contentsResponse;
        }

    }
}
