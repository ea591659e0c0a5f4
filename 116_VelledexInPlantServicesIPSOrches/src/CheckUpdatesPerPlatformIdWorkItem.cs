/*
 * Finds available updates for a list of platform ids. It loads cached registration files and adds
 * a placeholder file for each id missing from the cache. It then sends one DORDANOR CheckUpdates
 * request per file, all at once, and collects their statuses and targeted contents. Firmware
 * contents are then filtered against each file's swappables, and duplicates are removed.
 * ProcessAsync has to be the entry point, because it sets _userContext for the cache lookup, and
 * WorkItemProgress is set before any request reports progress.
 */
using System;
using System.Collections.Generic;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.DataTransferObjects.Types;
using Velledex.InPlant.Common.Logging.Interfaces;
using Velledex.InPlant.Common.Status;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.Orchestrator.Common;
using Unity;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    public class CheckUpdatesPerPlatformIdWorkItem : OrchestratorWorkItemBase
    {
        /// <summary>
        /// Set on each ProcessAsync call and read later by GetCachedRF, so the instance holds
        /// per-call state.
        /// </summary>
        private UserContext _userContext;
        public CheckUpdatesPerPlatformIdWorkItem(IUnityContainer container, ILogger logger) : base(container, logger)
        {
        }

        public override async Task<OrchestratorWorkItemResultBase> ProcessAsync(OrchestratorWorkItemSpecifierBase specifier, object userContext,
            CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            // Both casts throw InvalidCastException if the caller passes another context or
            // specifier type.
            _userContext = (UserContext) userContext;
            return await ProcessInternalAsync((CheckUpdatesPerPlatformIdWorkItemSpecifier)specifier, userContext, cancellationToken, progress);
        }

        private async Task<OrchestratorWorkItemResultBase> ProcessInternalAsync(CheckUpdatesPerPlatformIdWorkItemSpecifier specifier, object userContext,
            CancellationToken cancellationToken, IProgress<OrchestratorProgressInfo> progress)
        {
            // A zero delay with an already cancelled token throws before any work starts.
            await Task.Delay(0, cancellationToken);
            // Stored so that ReportWorkItemProgress can forward request progress to the caller.
            WorkItemProgress = progress;

            #region Get Cached Registration Files

            var platformIds = specifier.PlatformIds.ToList();
            var registrationFiles = await GetCachedRF(platformIds);

            if (registrationFiles != null)
            {
                var cachedIds = registrationFiles.Select(s => s.SystemId).ToList();
                // Except also drops duplicate ids, so ids [A, B, B] with A cached give one
                // placeholder for B.
                var missingIds = platformIds.Except(cachedIds);
                foreach (var missingId in missingIds)
                {
                    var registrationFile = new RegistrationFile();
                    registrationFile.SystemId = missingId;
                    // The placeholder's serial number is the id itself, and its empty parent makes
                    // its contents target that id.
                    registrationFile.SystemAttributes = new SystemAttribute { ParentPlatformId = string.Empty, SerialNumber = missingId };
                    registrationFile.Software = new Software();
                    registrationFiles.Add(registrationFile);
                }
            }
            #endregion

            #region DORDANOR

            cancellationToken.ThrowIfCancellationRequested();
            var dordanorRequestSender = Container.Resolve<IDordanorRequestSender>();

            List<Content> contents = new List<Content>();
            var statusAll = new Status(null, StatusType.wsItemUpdated);
            var rfs = registrationFiles;

            var result = string.Empty;
            List<Status> status = new List<Status>();

            if (rfs.Any())
            {
                var requests = new List<Task<DordanorResponse>>();
                var dordanorContents = new List<Content>();
                foreach (var rf in rfs)
                {
                    var installBase = OrchestratorMapper.MapRegistrationFileToRegistrationInformation(rf);
                    // Files the mapper cannot convert are skipped and get no request.
                    if (installBase == null) continue;

                    var request = new DordanorCheckUpdatesRequestSpecifier
                    {
                        Header = new DordanorRequestHeader
                        {
                            RequestId = Guid.NewGuid(),
                            RequestType = DordanorRequestType.CheckUpdates,
                            AuthenticationCredentials = OrchestratorMapper.MapUserContextToDordanorAuthenticationCredentials(userContext),
                            IsResposeRequired = true,
                            TimeStamp = DateTime.Now
                        },
                        Payload = new DordanorCheckUpdatesRequestPayload
                        {
                            InstallBase = installBase
                        }
                    };

                    // Requests are started without being awaited, so they run concurrently.
                    var task = dordanorRequestSender.ProcessRequest(request, cancellationToken,
                        new Progress<DordanorRequestProgress>(ReportWorkItemProgress));

                    requests.Add(task);
                }
                // If any request faults or is cancelled, the await rethrows and the method ends
                // without a result.
                await Task.WhenAll(requests.ToArray()).ConfigureAwait(false);
                var failedCount = 0;
                foreach (var r in requests)
                {
                    if (r.IsCompleted)
                    {
                        var ret = r.Result;
                        // A failed response adds its status and counts toward the failure message
                        // but gives no contents.
                        if (!ret.Status.IsSuccessful)
                        {
                            failedCount++;
                            status.Add(ret.Status);
                            continue;
                        }

                        status.Add(ret.Status);

                        if (ret.Payload == null) continue;

                        var pid = ret.Payload.InstallBase.PlatformInformation.SerialNumber;
                        // Contents are retargeted to the parent platform when the matching file
                        // has one, so serial S with parent P yields contents for P.
                        var parentPid = rfs.Where(x => x.SystemAttributes.SerialNumber == ret.Payload.InstallBase.PlatformInformation.SerialNumber).Select(y => y.SystemAttributes.ParentPlatformId).FirstOrDefault();
                        if (!string.IsNullOrEmpty(parentPid))
                        {
                            pid = parentPid;
                        }

                        var targetedContents = OrchestratorMapper.MapContentImsToTargetedContents(ret.Payload.InstallBase.Contents, pid);
                        contents.AddRange(targetedContents);
                    }
                }
                // With no format arguments, the result is either the failure message or an empty
                // string.
                result = string.Format(failedCount > 0 ? "Failed to get updates for some serial numbers." : string.Empty);
            }

            // The overall status carries every per-request status, or an empty list when no
            // request was sent.
            statusAll = new Status(result, StatusType.wsItemUpdated, status);

            foreach (var rf in rfs)
            {
                // Only firmware aimed at this file's own serial number is checked. ToList takes a
                // snapshot, so removing items from contents inside the loop is allowed.
                var serialNumberContents = contents.Where(x => x.ContentType.Equals(ContentType.Firmware) && x.TargetedPlatformId.Equals(rf.SystemAttributes.SerialNumber)).ToList();
                if(rf.Swappables!=null)
                foreach (var swapable in rf.Swappables)
                {
                    foreach (var fwApp in serialNumberContents)
                    {
                        #region Remove Programmer Not a laser (it should update only with swap)
                        // Firmware is removed when a swappable app has the same id and major-minor
                        // version. It is also removed when no swappable app has its id. It stays
                        // only when the id matches with a different major-minor version. For
                        // example, with swappable app X 1.2, firmware X 1.3 stays and firmware Y
                        // is removed.
                        if (swapable.Applications.Any(swapApp => swapApp.Id == fwApp.Id
                            && OrchestratorWorkItemHelper.GetVersionMajorMinor(swapApp.Version) == OrchestratorWorkItemHelper.GetVersionMajorMinor(fwApp.Version)))
                        {
                            contents.Remove(fwApp);
                            continue;
                        }
                        else
                        {
                            var ids = swapable.Applications.Select(app => app.Id);
                            if (ids.All(x => x != fwApp.Id))
                            {
                                contents.Remove(fwApp);
                            }
                        }
                        #endregion
                    }
                }
            }

            var workItemResult = new CheckUpdatesPerPlatformIdWorkItemResult();
            workItemResult.Status = statusAll;
            // Only the first content is kept for each combination of target, id, version and type.
            workItemResult.Contents = contents.GroupBy(x => new { x.TargetedPlatformId, x.Id, x.Version, x.ContentType }).Select(s => s.First()).ToArray();
            return workItemResult;
            #endregion
        }

        /// <summary>
        /// Forwards the request's percentage under this work item's ServiceRequestId. Nothing is
        /// sent when no progress reporter was given.
        /// </summary>
        private void ReportWorkItemProgress(DordanorRequestProgress obj)
        {
            if(WorkItemProgress != null)
                WorkItemProgress.Report(new OrchestratorProgressInfo(ServiceRequestId, "CheckUpdatesWorkItem", obj.PercentCompletedValue));
        }

        private async Task<List<RegistrationFile>> GetCachedRF(List<string> platformIds)
        {
            var ret = new List<RegistrationFile>();
            try
            {
                #region get cached registration files
                // A nested cache work item with an empty request id does the lookup. Its progress
                // goes to GetRfHandler.
                var viewLocalContentsWorkItem = new GetCachedPlatformsRfWorkItem(Container, Logger)
                {
                    ServiceRequestId = (default(Guid))
                };

                var specifier = new GetCachedPlatformsRfWorkItemSpecifier()
                {
                    PlatformIds = platformIds
                };
                
                // Uses the context stored by ProcessAsync. It passes a default token, so this
                // lookup cannot be cancelled.
                var viewRegistrationFileResult = await viewLocalContentsWorkItem.ProcessAsync(specifier, _userContext, default(CancellationToken), new Progress<OrchestratorProgressInfo>(GetRfHandler));

                // A result of another type throws here, is caught below, and gives an empty list.
                var result = (ViewLocalContentsWorkItemResult)viewRegistrationFileResult;
                if (result != null)
                {
                    if (result.Status.IsSuccessful && result.RegistrationFiles != null)
                    {
                        foreach (var registrationFile in result.RegistrationFiles)
                        {
                            // Only files whose SystemId was asked for are returned.
                            if (platformIds.Any(pid => pid == registrationFile.SystemId))
                            {
                                ret.Add(registrationFile);
                            }
                        }
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so the caller receives whatever was collected,
                // and every missing id then gets a placeholder.
                Logger.Log(new LogEntry(ex.Message + ex.StackTrace, System.Diagnostics.TraceEventType.Error));
            }

            return ret;
        }

        /// <summary>
        /// Discards progress from the nested cache lookup.
        /// </summary>
        private void GetRfHandler(OrchestratorProgressInfo obj)
        {
        }
    }
}
