/*
 * Keeps an in-memory list of content items, filled by running the "EuCheckLocalRepo" use case
 * through the orchestrator service and then edited by AddContents and RemoveContents. Both
 * GetContents overloads hand out field-by-field copies, so callers get new objects rather than the
 * cached items. The list stays null until a refresh completes or AddContents runs, and reads on a
 * null list return an empty list. ComparePlatformEntitlementAsync does not touch the cached list;
 * it filters a candidate list against a base list and keeps the highest version per id.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.Progress;
using Velledex.InPlant.Application.Fred.CustomUserControls;
using Velledex.InPlant.Application.Fred.DataAccessServices;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;

namespace UpgradeStudio.Managers
{
    public class ContentManager : IContentManager
    {
        #region Class Fields

        private IOrchestratorService _orchestratorService;
        private IPlatformCollectionChangedNotifier _platformCollectionChangedNotifier;
        /// <summary>
        /// Cached content list. It is null until the first completed refresh or AddContents call,
        /// and each completed refresh replaces it wholesale rather than merging into it.
        /// </summary>
        private List<IContent> Contents { get; set; }
        private ManualResetEvent _initializeResetEvt = new ManualResetEvent(false);
        ILogger _logger = new FredLog4NetLogger(typeof(ContentManager));
        private readonly object _lockCompare = new object();

        #endregion

        #region Constructors

        public ContentManager(IOrchestratorService orchestratorService)
        {
            if (orchestratorService == null)
            {
                throw new ArgumentNullException(nameof(orchestratorService));
            }
            _orchestratorService = orchestratorService;
        }

        #endregion

        public List<IContent> GetContents()
        {
            return CloneContents(Contents);
        }

        /// <summary>
        /// Both the item's trimmed TargetPlatform and the argument go through ResolveToPlatformId
        /// and are compared ignoring case with the invariant culture. Items with a null
        /// TargetPlatform are skipped, and an item whose resolution throws is logged and left out,
        /// so one bad item does not empty the result.
        /// </summary>
        public List<IContent> GetContents(string targetPaltform)
        {
            List<IContent> contents = new List<IContent>();

            if (Contents != null)
            {
                foreach (IContent content in Contents)
                {
                    try
                    {
                        if (content.TargetPlatform != null && String.Compare(IpsDataResolver.ResolveToPlatformId(content.TargetPlatform.Trim()),
                            IpsDataResolver.ResolveToPlatformId(targetPaltform), true, CultureInfo.InvariantCulture) == 0)
                        {
                            contents.Add(content);
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex.Message);
                    }
                }
            }
            return CloneContents(contents);
        }

        /// <summary>
        /// Upserts: an incoming item replaces a cached one with equal Id, TargetPlatform, Version
        /// and ContentType, otherwise it is appended. On the first call the items are added as
        /// given, with no duplicate check. TargetPlatform is compared as stored here, unlike the
        /// resolved comparison in RemoveContents.
        /// </summary>
        public void AddContents(List<IContent> contents)
        {
            if (Contents == null)
            {
                Contents = new List<IContent>();
                Contents.AddRange(contents);
            }
            else
            {
                foreach (IContent cnt in contents)
                {
                    try
                    {
                        // SingleOrDefault throws when more than one cached item matches; the catch
                        // below then skips the incoming item, so it is neither added nor does it
                        // replace anything.
                        IContent existingCnt = Contents.SingleOrDefault(oc => oc.Id == cnt.Id && oc.TargetPlatform == cnt.TargetPlatform
                                                                       && oc.Version == cnt.Version && oc.ContentType == cnt.ContentType);
                        if (existingCnt != null)
                        {
                            Contents.Remove(existingCnt);
                        }
                        Contents.Add(cnt);
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
        }

        public void RemoveContents(List<IContent> contents)
        {
            try
            {

                if (contents != null)
                {
                    foreach (IContent content in contents)
                    {
                        // Writes "0.0" onto the caller's own item, matching how empty cached
                        // versions are read in the predicate below, so an item without a version
                        // removes cached items without a version.
                        if (string.IsNullOrEmpty(content.Version))
                        {
                            content.Version = "0.0";
                        }
                        try
                        {
                            if (Contents != null)
                            {
                                // Non-device items need Id, normalized version and resolved
                                // platform id to match. Digital devices match on Id and type
                                // alone, so every cached version of that device on every platform
                                // is removed.
                                if (content.ContentType != Velledex.InPlant.Application.Fred.Common.Interfaces.Types.Content.DigitalDevice)
                                {
                                    Contents.RemoveAll(c => c.Id == content.Id
                                                            && (string.IsNullOrEmpty(c.Version) ? "0.0" : c.Version) == content.Version
                                                            && IpsDataResolver.ResolveToPlatformId(c.TargetPlatform) == IpsDataResolver.ResolveToPlatformId(content.TargetPlatform));
                                }
                                else // remove digital devices
                                {
                                    Contents.RemoveAll(c => c.Id == content.Id && c.ContentType == Velledex.InPlant.Application.Fred.Common.Interfaces.Types.Content.DigitalDevice);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            _logger.Error("CM failed to remove contents.");
                        }
                    }
                }
            }
            catch (Exception)
            {
                _logger.Error("CM failed to remove contents.");
            }
        }

        public async Task RefreshPlatformContentsAsync()
        {
            await PopulateContentsAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Runs the orchestrator with an empty platform id and a token that is never cancelled.
        /// Only a Completed result replaces the cache; any other state, or an exception such as a
        /// failed cast of ResultContainer, leaves the previous list in place.
        /// </summary>
        async Task PopulateContentsAsync()
        {

            var tokenSource = new CancellationTokenSource();

            ServiceRequestSpecifier serviceRequestSpecifier = new ServiceRequestSpecifier()
            {
                ServiceRequestId = Guid.NewGuid(),
                PlatformId = string.Empty,
                UseCaseWorkItem = "EuCheckLocalRepo"
            };

            try
            {
                ServiceRequestResult serviceRequestResult = await _orchestratorService.ExecuteOrchestratorAsync(serviceRequestSpecifier, tokenSource.Token,
                new Progress<ServiceRequestProgressResult>(ReportOrchestratorProgress)).ConfigureAwait(false);

                if (serviceRequestResult.RequestState == Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States.ServiceRequestState.Completed)
                {
                    Contents = (List<IContent>)serviceRequestResult.ResultContainer;
                    // Dropping nulls here keeps the lambdas in the other methods, which read item
                    // properties, from failing on a null entry.
                    Contents.RemoveAll(c => c == null);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Always returns a new list, empty for null or empty input. A null item becomes a null
        /// entry, and so does an item whose copy fails, because CloneContent catches its own
        /// exceptions and returns null.
        /// </summary>
        private List<IContent> CloneContents(List<IContent> contents)
        {
            List<IContent> clonedContents = new List<IContent>();
            try
            {
                if (contents != null && contents.Count > 0)
                {
                    clonedContents = new List<IContent>();
                    foreach (IContent content in contents)
                    {
                        try
                        {
                            clonedContents.Add(CloneContent(content));
                        }
                        catch (Exception ex)
                        {
                            _logger.Exception(ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }

            return clonedContents;
        }

        private IContent CloneContent(IContent content)
        {
            IContent clonedContent = null;
            try
            {
                if (content != null)
                {
                    // Version is blanked when the content type maps to the digital device type, so
                    // copies of devices carry no version even if the cached item has one.
                    clonedContent = new DragonContent
                    {
                        Id = content.Id,
                        PartNumber = content.PartNumber,
                        ContentType = content.ContentType,
                        IsSelected = content.IsSelected,
                        IsCertified = content.IsCertified,
                        TargetPlatform = content.TargetPlatform,
                        Name = content.Name,
                        Version = IpsDataResolver.GetForeignType(content.ContentType) == Velledex.InPlant.Common.DataTransferObjects.Types.ContentType.DigitalDevice ? string.Empty : content.Version,
                        Manufacturer = content.Manufacturer,
                        Model = content.Model,
                        DdDetails = content.DdDetails,
                        Protocol = content.Protocol,
                        Details = content.Details,
                        Location = content.Location,
                        IsAnUpdate = content.IsAnUpdate,
                        DeleteAfterOperation = content.DeleteAfterOperation,
                        LastUpdateDate = content.LastUpdateDate,
                        InstalledDate = content.InstalledDate,
                        ExpirationDate = content.ExpirationDate,
                        CreationDate = content.CreationDate,
                        Size = content.Size,
                        HumanReadableFileSize = content.HumanReadableFileSize,
                        SourceObject = content.SourceObject,
                        InstallType = content.InstallType,
                        ContentStatus = content.ContentStatus,
                    };
                }
            }
            catch (Exception ex)
            {
                _logger.Exception(ex);
            }

            return clonedContent;
        }

        /// <summary>
        /// Progress callback handed to the orchestrator in PopulateContentsAsync; reports are not
        /// acted on.
        /// </summary>
        private void ReportOrchestratorProgress(ServiceRequestProgressResult progressResult)
        {
        }

        /// <summary>
        /// Runs synchronously despite its name and edits contentsToCompare in place, removing its
        /// digital devices. A candidate is kept when baseContents has no match for it, when it is a
        /// general purpose file or security item, or when it passes the version checks below; the
        /// kept list is then reduced to one item per key.
        /// </summary>
        public List<IContent> ComparePlatformEntitlementAsync(string targetPlatformId, List<IContent> baseContents, List<IContent> contentsToCompare)
        {
            List<IContent> existedContents = new List<IContent>();
            List<IContent> results = new List<IContent>();
            try
            {
                List<IContent> tmpContents = new List<IContent>();
                List<IContent> tmp = baseContents;

                if (contentsToCompare != null)
                {
                    contentsToCompare.RemoveAll((c) => c.ContentType == Velledex.InPlant.Application.Fred.Common.Interfaces.Types.Content.DigitalDevice);

                    foreach (var c in contentsToCompare)
                    {
                        // Overwrites the caller's item, so every returned item carries the serial
                        // number resolved from targetPlatformId.
                        c.TargetPlatform = IpsDataResolver.ResolveToSerialNumber(targetPlatformId);

                        string cId = c.Id;
                        // "Newest" is the highest parsed version, so "10.1" is above "9.5".
                        var existed = tmp
                                .Where(x => x.Id == c.Id && x.ContentType == c.ContentType)
                                .OrderByDescending(o => IpsDataResolver.GetVersion(o.Version))
                                .FirstOrDefault();

                        if (c.ContentType == Velledex.InPlant.Application.Fred.Common.Interfaces.Types.Content.Firmware || c.ContentType == Velledex.InPlant.Application.Fred.Common.Interfaces.Types.Content.LanguagePack)
                        {
                            // Firmware and language pack ids are compared without their last three
                            // characters, and base items are then matched on trimmed id regardless
                            // of content type. For example "FW1234_01" and "FW1234_02" both trim
                            // to "FW1234". An id shorter than three characters makes Remove throw,
                            // which ends in the catch with an empty result.
                            cId = c.Id.Remove(c.Id.Count() - 3, 3);
                            existed = tmp.Where(x => x.Id.Remove(x.Id.Count() - 3, 3) == cId).OrderByDescending(o => IpsDataResolver.GetVersion(o.Version)).FirstOrDefault();
                        }

                        if (existed == null)
                        {
                            tmpContents.Add(c);
                        }
                        else if (c.ContentType == Velledex.InPlant.Application.Fred.Common.Interfaces.Types.Content.GeneralPurposeFile || c.ContentType == Velledex.InPlant.Application.Fred.Common.Interfaces.Types.Content.Security)
                        {
                            tmpContents.Add(c);
                        }
                        else // Comparing
                            #region compare
                        {
                            bool isNewVersion = false;
                            // Firmware counts as new when its parsed version is equal to or above
                            // the highest matching base version: 2.1 against 2.0 passes, 2.0
                            // against 2.0 passes, 1.9 against 2.0 is dropped. Other types that
                            // have a base match always pass this check.
                            if (c.ContentType == Velledex.InPlant.Application.Fred.Common.Interfaces.Types.Content.Firmware)
                            {
                                isNewVersion = 0 <= IpsDataResolver.GetVersion(c.Version).CompareTo(IpsDataResolver.GetVersion(existed.Version));
                            }
                            else
                            {
                                isNewVersion = true;
                            }

                            if (isNewVersion)
                            {
                                if (tmpContents.Count == 0)
                                {
                                    tmpContents.Add(c);
                                }
                                else
                                {
                                    // A passing candidate is added when no kept item has Id equal
                                    // to cId, or when its version is strictly above the highest
                                    // such item. For example, with 2.0 already kept, another 2.0
                                    // under the same id is dropped here while 2.1 is added.
                                    var tmpExisted = tmpContents.Where(ac => ac.Id == cId).ToList();
                                    if (tmpExisted.Count == 0)
                                    {
                                        tmpContents.Add(c);
                                    }
                                    else if (tmpExisted.Count > 0)
                                    {
                                        var tmpInFinal = tmpExisted.OrderByDescending(o => IpsDataResolver.GetVersion(o.Version)).First();
                                        if (0 < IpsDataResolver.GetVersion(c.Version).CompareTo(IpsDataResolver.GetVersion(tmpInFinal.Version)))
                                        {
                                            tmpContents.Add(c);
                                        }
                                    }
                                }
                            }
                        }
                        #endregion
                    }
                }
                // Keeps one item per id and content type, taking the first after a descending
                // sort of the parsed version, which is the highest version.
                var nonDd = tmpContents
                         .Where(c => c.ContentType != Velledex.InPlant.Application.Fred.Common.Interfaces.Types.Content.Firmware
                                  && c.ContentType != Velledex.InPlant.Application.Fred.Common.Interfaces.Types.Content.LanguagePack)
                         .OrderBy(o => o.Id)
                         .ThenByDescending(d => IpsDataResolver.GetVersion(d.Version))
                         .GroupBy(f => new { id = f.Id, f.ContentType })
                         .Select(s => s.First())
                         .ToList();

                _logger.Info($"Compare Entitlement--{targetPlatformId} tmpContents:{tmpContents.Count()}/nonDd:{nonDd.Count()}");

                // Firmware and language packs are collapsed by trimmed id alone, so only one
                // suffix variant per base id survives, the highest parsed version.
                var allDd = tmpContents
                        .Where(c => c.ContentType == Velledex.InPlant.Application.Fred.Common.Interfaces.Types.Content.Firmware || c.ContentType == Velledex.InPlant.Application.Fred.Common.Interfaces.Types.Content.LanguagePack)
                        .OrderBy(o => o.Id.Remove(o.Id.Count() - 3, 3))
                        .ThenByDescending(d => IpsDataResolver.GetVersion(d.Version))
                        .GroupBy(f => new { id = f.Id.Remove(f.Id.Count() - 3, 3) })
                        .Select(s => s.First())
                        .ToList();
                _logger.Info($"Compare Entitlement--{targetPlatformId} tmpContents:{tmpContents.Count()}/allDd:{allDd.Count()}");
                if (nonDd != null)
                {
                    // Results list the grouped non-firmware items first, then the grouped firmware
                    // and language packs.
                    results.AddRange(nonDd);
                }
                if (allDd != null)
                {
                    results.AddRange(allDd);
                }
                // With a null contentsToCompare this line throws, so the catch returns an empty
                // list. A null baseContents does the same once there is at least one candidate.
                _logger.Info($"Entitlement {targetPlatformId} {contentsToCompare.Count}/{results.Count}");

            }
            catch (Exception ex)
            {
                _logger.Exception(ex);
                // existedContents is never filled, so every failure returns an empty list rather
                // than partial results.
                results = existedContents;
                _logger.Info($"Error CM compare entitlement:{targetPlatformId}-{existedContents.Count}");
            }
            return results;

        }
    }
}
