/*
 * Uploads locally stored Trex registration files and install-base content statuses through an
 * IDordanorRequestSender resolved from the Unity container, and reports percentage progress to a
 * caller-supplied IProgress. Both uploads read their input from one DordanorContentRepo. A
 * registration file is deleted after its request completes. Each install base is rewritten so that
 * it keeps only the contents whose status upload failed. RisToSync and GetAllSyncRFs query the
 * same repository so callers can tell whether work remains, and the Report methods pass progress
 * on to event subscribers.
 */
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Helpers;
using Velledex.InPlant.InformationModel.Platform;
using Velledex.InPlant.Services.IPS.DORDANOR.Common;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
using Unity;
using Unity.Lifetime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Content = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.Content;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Service
{
    public class DordanorSynchronization
    {
        private readonly IUnityContainer _serviceContainer;
        private IDordanorLogger _logger;
        /// <summary>
        /// Created once per instance and used by every upload and query method;
        /// UploadTrexInstallBase also sets its PlatformId before each save.
        /// </summary>
        private readonly DordanorContentRepo _repo = new DordanorContentRepo();

        public DordanorSynchronization(IUnityContainer container)
        {
            // Serves as the logger only until the container-resolved instance replaces it at the
            // end of the constructor.
            _logger = new DordanorLogger();
            _serviceContainer = container;

            if (!_serviceContainer.IsRegistered<DordanorLogger>())
            {
                // The mapping is registered for the interface with a container-controlled
                // lifetime, so every resolve of IDordanorLogger shares one instance.
                _serviceContainer.RegisterType<IDordanorLogger, DordanorLogger>(new ContainerControlledLifetimeManager());
            }

            // Resolves the concrete DordanorLogger type and overwrites the instance created above,
            // so the field holds whatever the container supplies.
            _logger = _serviceContainer.Resolve<DordanorLogger>();
        }

        public async Task UploadTrexRegistrationFile(string userName, string password, CancellationToken cancellationToken,
            IProgress<DordanorRequestProgress> progress)
        {
            // A random number from 10000 to 99999 tags every log line of this run; the N0 format
            // adds the current culture's group separator, so 12345 may print as 12,345.
            var logId = new Random().Next(10000, 99999).ToString("N0");
            // This id goes into the shared header and every progress report, so all files of one
            // run report under it.
            var requestId = Guid.NewGuid();
            try
            {
                var rFs = await _repo.GetAllRfs(string.Empty);

                // A single header instance is shared by every request of this run.
                var header = new DordanorRequestHeader
                {
                    RequestId = requestId,
                    RequestType = DordanorRequestType.UploadRegistrationFiles,
                    AuthenticationCredentials = new DordanorAuthenticationCredentials
                    {
                        UserName = userName,
                        Password = password
                    }
                };

                var service = _serviceContainer.Resolve<IDordanorRequestSender>();

                var total = rFs.Count();
                var ctr = 0;
                var percentComplete = (double)0;

                // With no files nothing is logged, and because the loop never runs, no progress is
                // reported either.
                if (total > 0)
                {
                    _logger.LogInfo(logId, "Registering Trex RegistrationFiles...");
                }

                foreach (var rf in rFs)
                {
                    var serialNumber = rf.SystemAttributes.SerialNumber;
                    var registerSpecifier = new DordanorRegisterComponentsRequestSpecifier
                    {
                        Header = header,
                        Payload = new DordanorRegisterComponentsRequestPayload
                        {
                            RegistrationFile = new List<RegistrationFile>() { rf },
                            InstallBase = null
                        }
                    };

                    // Each request runs on the thread pool with its own unused progress object, so
                    // the sender's internal progress never reaches the caller, who sees only the
                    // per-file percentages below. Nothing awaits these tasks, so the method
                    // returns once all requests are started and the continuations finish later.
                    var tRf = Task.Run(() => service.ProcessRequest(registerSpecifier, cancellationToken, new Progress<DordanorRequestProgress>()));
                    tRf.ContinueWith((rRf) =>
                        
                    {
                        // Only a completed request deletes the local file, so a faulted file stays
                        // on disk for the next run; a canceled request is neither logged nor
                        // deleted, but it still counts toward progress.
                        if (rRf.Status == TaskStatus.RanToCompletion)
                        {
                            _logger.LogInfo(logId,string.Format("Syncd RF {0}", serialNumber));
                            FileHelper.Delete(rf.Location);
                        }
                        else if (rRf.IsFaulted)
                        {
                            _logger.LogInfo(logId, string.Format("RF Sync Failed {0}", serialNumber));
                        }
                        
                        ctr++;
                        // Example: with 4 files the reports read 25, 50 and 75, then 100, which is
                        // sent as Completed instead of InProgress.
                        percentComplete = (double)ctr / total * 100;
                        if (percentComplete >= 100)
                        {
                            progress.Report(new DordanorRequestProgress(requestId.ToString(), 100, DordanorRequestState.Completed));
                        }
                        else
                        {
                            progress.Report(new DordanorRequestProgress(requestId.ToString(), percentComplete, DordanorRequestState.InProgress));
                        }
                    }).ConfigureAwait(continueOnCapturedContext: false);
                }
            }
            catch (Exception e)
            {
                // Catches failures from reading the repository or resolving the sender; faults
                // inside the continuations are handled there, not here.
                _logger.LogException(logId, e);
            }
        }

        public async Task UploadTrexInstallBase(string userName, string password, CancellationToken cancellationToken,
            IProgress<DordanorRequestProgress> progress)
        {
            var logId = new Random().Next(10000, 99999).ToString("N0");
            var requestId = Guid.NewGuid();
            try
            {
                var systemRis = await _repo.GetAllRis(string.Empty);
                // The header carries a fresh Guid while progress reports use requestId, so here
                // the two ids differ.
                var header = new DordanorRequestHeader
                {
                    RequestId = Guid.NewGuid(),
                    RequestType = DordanorRequestType.ContentDeliveryStatus,
                    AuthenticationCredentials = new DordanorAuthenticationCredentials
                    {
                        UserName = userName,
                        Password = password
                    }
                };

                if (systemRis.Any())
                {
                    var service = _serviceContainer.Resolve<IDordanorRequestSender>();

                    var systemRisCnt = 0;
                    double rcPercentComplete = 0;

                    foreach (var ri in systemRis)
                    {
                        var installBase = ri;
                        var contents = new List<Content>();

                        var serialNumber = installBase.PlatformInformation.SerialNumber;

                        // Duplicates with the same file name and version collapse to the last
                        // occurrence: the earlier match is removed and the newer one appended, so
                        // A1, B1, A1 becomes B1, A1. Removing before adding keeps SingleOrDefault
                        // from ever finding two matches.
                        if (installBase.Contents.Any())
                        {
                            _logger.LogInfo(logId, string.Format("Sync Installbase:{0}:{1}", serialNumber, installBase.Contents.Count));
                           
                            foreach (var c in installBase.Contents)
                            {
                                var ci = c;
                                var content = contents.SingleOrDefault(x => x.FileName == ci.FileName && x.Version == ci.Version);
                                if (content != null) contents.Remove(content);
                                contents.Add(ci);
                            }
                        }
                        else
                        {
                            // An install base without contents has its file deleted here, and it
                            // still passes through the save below with an empty content list.
                            FileHelper.Delete(ri.Location);
                        }

                        var installBaseContentCnt = 0;
                        if (contents.Any())
                        {
                            installBaseContentCnt = installBaseContentCnt + installBase.Contents.Count;
                        }

                        var failedContents = new List<Content>();
                        var tasks = new List<Task>();
                        foreach (var c in contents)
                        {
                            // Id is set to the file name for the request and the log lines; the
                            // failed contents are renumbered after the batch.
                            c.Id = c.FileName;
                            // Each content goes in its own request that carries only the serial
                            // number and that one content; the delivery status type is cast
                            // directly from the content's stored status value.
                            var deliveryStatusSpecifier = new DordanorContentdeliveryStatusRequestSpecifier
                                {
                                    ContentDeliveryStatusType = (DordanorContentDeliveryStatusTypes)c.ContentStatus,
                                    Header = header,
                                    Payload = new DordanorContentdeliveryStatusRequestPayload
                                        {
                                            InstallBase = new RegistrationInformation
                                                {
                                                    PlatformInformation = new PlatformInformation { SerialNumber = serialNumber },
                                                    Contents = new List<Content>() { c }
                                                }
                                        }
                                };
                            // The requests for one install base are started without Task.Run and
                            // run concurrently, all sharing the same header instance.
                            var tRi = service.ProcessRequest(deliveryStatusSpecifier, cancellationToken, new Progress<DordanorRequestProgress>());
                            var tReport = tRi.ContinueWith(reporter1 =>
                            {
                                // A content counts as failed when the request completed but
                                // reported an unsuccessful status, or when it faulted; a canceled
                                // request lands in neither case, so its content is dropped from
                                // the saved install base.
                                if (reporter1.Status == TaskStatus.RanToCompletion && !tRi.Result.Status.IsSuccessful)
                                {
                                    failedContents.Add(c);
                                    _logger.LogInfo(logId, string.Format("Sync failed {0}: {1} {2}", installBase.PlatformInformation.SerialNumber, c.Id, c.Version));

                                }
                                if (reporter1.Status == TaskStatus.Faulted)
                                {
                                    failedContents.Add(c);
                                    _logger.LogInfo(logId, string.Format("Sync failed {0}: {1} {2}", installBase.PlatformInformation.SerialNumber, c.Id, c.Version));
                                }
                            });

                           tasks.Add(tReport);
                        }
                        // Waits on the continuations, not the requests; a continuation finishes
                        // even when its request faults, so this await does not throw for failed
                        // uploads and every failure is in failedContents before the rewrite below.
                        await Task.WhenAll(tasks.ToArray()).ConfigureAwait(continueOnCapturedContext: false);

                        // After the batch the original file is deleted and the install base is
                        // saved again with only the failed contents, their ids renumbered 0, 1, 2
                        // and so on, so a later run retries just those.
                        _repo.PlatformId = installBase.PlatformInformation.SerialNumber;
                        FileHelper.Delete(ri.Location);
                        for (var i = 0; i < failedContents.Count; i++)
                        {
                            failedContents[i].Id = i.ToString();
                        }
                        installBase.Contents = failedContents;

                        _repo.SaveRegistrationInformation(installBase);

                        systemRisCnt++;
                        // Progress advances once per install base, after all its requests settle;
                        // with 3 install bases it reports about 33.3 and 66.7, then 100 as
                        // Completed.
                        rcPercentComplete = (double)systemRisCnt / systemRis.Count() * 100;
                        if (rcPercentComplete >= 100)
                        {
                            progress.Report(new DordanorRequestProgress(requestId.ToString(), 100, DordanorRequestState.Completed));
                        }
                        else
                        {
                            progress.Report(new DordanorRequestProgress(requestId.ToString(), rcPercentComplete, DordanorRequestState.InProgress));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An exception stops processing of the remaining install bases; the ones already
                // processed stay saved.
                _logger.LogException(logId, e);
            }
        }

        public event Action<DordanorRequestProgress> OnSyncRIProgressChange;

        public event Action<DordanorRequestProgress> OnSyncRFProgressChange;

        /// <summary>
        /// Returns an empty list instead of throwing when the repository read fails; only a fixed
        /// message is logged, not the exception itself.
        /// </summary>
        public async Task<List<RegistrationFile>> GetAllSyncRFs()
        {
            var result = new List<RegistrationFile>();
            try
            {
                var contents = await _repo.GetAllRfs(string.Empty);

                result = contents.ToList();
            }
            catch
            {
                _logger.Log("Failed to get RFs from DORDANOR Repo.");
            }

            return result;
        }

        /// <summary>
        /// Raises OnSyncRIProgressChange only when it has subscribers; with none, the report is
        /// ignored.
        /// </summary>
        public void ReportRIProgress(DordanorRequestProgress progress)
        {
            if (OnSyncRIProgressChange != null)
                OnSyncRIProgressChange(progress);
        }

        /// <summary>
        /// Raises OnSyncRFProgressChange only when it has subscribers; with none, the report is
        /// ignored.
        /// </summary>
        public void ReportRFProgress(DordanorRequestProgress progress)
        {
            if (OnSyncRFProgressChange != null)
                OnSyncRFProgressChange(progress);
        }

        /// <summary>
        /// Returns 1 when any registration file exists or any install base has at least one
        /// content, and 0 otherwise; both repository reads run before either check, and null
        /// Contents counts as nothing to sync.
        /// </summary>
        public async Task<int> RisToSync()
        {
            var systemRis = await _repo.GetAllRis(string.Empty);
            var systemDcs = await _repo.GetAllRfs(string.Empty);
            if (systemDcs.Any())
            {
                return 1;
            }

            var result = 0;
            if (systemRis.Any())
            {
                foreach (var ri in systemRis)
                {
                    if (ri.Contents != null && ri.Contents.Count > 0)
                    {
                        result = 1;
                        break;
                    }
                }
            }

            return result;
        }
    }
}
