/*
 * Publishes the current list of connected platforms to subscriber applications over memory-mapped
 * files and raises local events for it. Clients register or unregister by sending a
 * RegistrationInfo to a receiver named after the app id, and each registration creates a
 * per-client sender that immediately gets the stored list. Report calls are queued, and a worker
 * thread waits three seconds, taking the newest pending list if more reports arrived.
 * ReportPlatforms then filters, sorts and compares that list with the stored one, and broadcasts
 * only when it differs. Subscriber map changes run inside Sync calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Infrastructure.Common.DataTransfer;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Platforms
{
    /// <summary>
    /// Supports platform reporting using MMF transport.
    /// </summary>
    public class MmfConnectedPlatformsService : DisposableResourceBase, IConnectedPlatformsService, IConnectedPlatformsClient
    {
        /// <summary>
        /// Occurs when one of clients subscribes/unsubscribes to announcements.
        /// </summary>
        public event EventHandler<ClientSubscriptionChangedEventArgs> ClientSubscriptionChanged;

        /// <summary>
        /// Occurs when clients receive new list of available platforms.
        /// </summary>
        public event EventHandler<ConnectedPlatformsReportedEventArgs> ConnectedPlatformsReported;


        /// <summary>
        /// Receives objects from clients; only RegistrationInfo instances are acted on.
        /// </summary>
        private readonly IObjectReceiver _regInfoObjectReceiver;
        /// <summary>
        /// Keyed by client app id; an entry is replaced on re-registration and removed on
        /// unregistration or a failed send.
        /// </summary>
        private readonly Dictionary<string, IObjectSender> _subscribers = new Dictionary<string, IObjectSender>();
        /// <summary>
        /// Last list that passed the change check; new reports are compared with it, and new
        /// subscribers are sent a copy.
        /// </summary>
        private readonly List<PlatformInfo> _currentPlatformInfos;
        private readonly object _reportLock = new object();
        /// <summary>
        /// Holds the latest list passed to Report while a worker is sleeping; each later call
        /// overwrites it.
        /// </summary>
        private readonly List<PlatformInfo> _pendingPlatformInfos = new List<PlatformInfo>();
        private readonly CallbackQueueProcessor _queueReportProcessor = new CallbackQueueProcessor();
        /// <summary>
        /// True from the start of a worker until it has picked its list, so only one worker sleeps
        /// at a time.
        /// </summary>
        private bool _processingPlatformChange;
        /// <summary>
        /// Set when a Report arrived during the worker's sleep, telling the worker to use the
        /// pending list instead of its own argument.
        /// </summary>
        private bool _pendingWork;
        #region Public methods

        /// <summary>
        /// Initializes a new instance of the <see cref="MmfConnectedPlatformsService"/> class.
        /// </summary>
        /// <param name="appId">The application id.</param>
        /// <exception cref="T:System.ArgumentNullException"><c>appId</c> is null.</exception>
        public MmfConnectedPlatformsService(string appId)
        {
            if (appId == null) throw new ArgumentNullException("appId");

            // For appId "A" this gives "MMF_CON_REG_A".
            var regInfoMmfName = string.Format("MMF_CON_REG_{0}", appId);
            _currentPlatformInfos = new List<PlatformInfo>();

            _regInfoObjectReceiver = new BinaryObjectReceiver(new MmfDataReceiver(regInfoMmfName));
            _regInfoObjectReceiver.SubscribeForDataReceiving(RegistrationInfoCallback);

            Sync.FinishInitialization();
        }

        /// <inheritdoc/>
        public void Connect()
        {
        }

        /// <inheritdoc/>
        public void Report(IEnumerable<PlatformInfo> platformInfos)
        {
            // Example: Report(L1) starts a worker; Report(L2) and Report(L3) within three seconds
            // leave only L3 pending, so the worker sends L3 and L1 and L2 are never reported.
            _queueReportProcessor.Enqueue(() =>
            {
                lock (_reportLock)
                {
                    if (!_processingPlatformChange)
                    {
                        _processingPlatformChange = true;

                        var thread = new Thread(() => ReportWorker(platformInfos)) { Name = "REPORT_WORKER" };
                        thread.Start();
                    }
                    else
                    {
                        _pendingWork = true;
                        _pendingPlatformInfos.Clear();
                        _pendingPlatformInfos.AddRange(platformInfos);
                    }
                }
            });
        }

        private void ReportWorker(IEnumerable<PlatformInfo> platformInfos)
        {
            try
            {
                // Debounce window during which further reports only replace the pending list.
                Thread.Sleep(3000);

                var list = new List<PlatformInfo>();
                lock (_reportLock)
                {
                    if (!_pendingWork)
                    {
                        // The argument is enumerated here, after the sleep, not when Report was
                        // called.
                        list = platformInfos.ToList();
                    }
                    else
                    {
                        _pendingWork = false;
                        list.AddRange(_pendingPlatformInfos);
                    }
                    // Cleared under the same lock, so any Report after this point starts a new
                    // worker.
                    _processingPlatformChange = false;
                }
                // Runs outside the lock; an exception from it is logged by the catch below.
                ReportPlatforms(list);
            }
            catch (Exception ex)
            {
                LogManager.Logger.Error(string.Format("Exception in ReportWorker. {0}{1}", ex.Message, ex.StackTrace));
            }
        }

        
        /// <inheritdoc/>
        public void ReportPlatforms(IEnumerable<PlatformInfo> platformInfos)
        {
            if (platformInfos == null) throw new ArgumentNullException("platformInfos");

            Sync.ExecuteEnsuringNotDisposed(() =>
            {
                // Platforms with no connection types are dropped, and the rest are ordered by name
                // so input order does not affect the comparison.
                var infosCopy = platformInfos
                        .Where(p => p.AvailableConnectionTypes.Any())
                        .OrderBy(p => p.Name).ToArray();

                foreach (var info in infosCopy)
                {
                    // Duplicates are removed and types sorted, e.g. {B, A, A} becomes {A, B}, so
                    // equal sets compare equal.
                    info.AvailableConnectionTypes = info.AvailableConnectionTypes.Distinct().OrderBy(t => t).ToArray();
                }

                // A count mismatch skips the element check; otherwise elements are matched
                // pairwise by Name via Cmp and by identical type arrays.
                if (_currentPlatformInfos.Count != infosCopy.Count() || !_currentPlatformInfos.SequenceEqual(infosCopy, new Velledex.Dragon.Utility.Comparer<PlatformInfo>((p1, p2) =>
                    p1.Name.Cmp(p2.Name) && p1.AvailableConnectionTypes.Length == p2.AvailableConnectionTypes.Length &&
                    p1.AvailableConnectionTypes.SequenceEqual(p2.AvailableConnectionTypes))))
                {
                    _currentPlatformInfos.Clear();
                    _currentPlatformInfos.AddRange(infosCopy);

                    // Raised before sending to subscribers.
                    OnConnectedPlatformsReported(infosCopy);

                    foreach (var subscriber in _subscribers)
                    {
                        DoReportAsync(subscriber.Key, subscriber.Value, infosCopy);
                    }
                }
            });
        }


        /// <summary>
        /// Fire-and-forget send on its own thread. On failure the subscriber is removed only if the
        /// map still holds this same sender, so a sender from a later re-registration is not
        /// dropped by an old failure.
        /// </summary>
        private void DoReportAsync(string subscriberName, IObjectSender subscriber, PlatformInfo[] infosCopy)
        {
            var reporterThreadName = string.Format("CONNECTED PLATFORMS REPORTER of '{0}'", subscriberName);
            new Thread(() =>
            {
                try
                {
                    subscriber.Send(infosCopy);
                }
                catch
                {
                    Sync.ExecuteSynchronized(() =>
                    {
                        if (_subscribers.ContainsKey(subscriberName) && _subscribers[subscriberName] == subscriber)
                        {
                            _subscribers.Remove(subscriberName);
                        }
                    });
                }
            })
            {
                // Background thread, so a blocked send does not keep the process alive.
                IsBackground = true,
                Name = reporterThreadName
            }.Start();
        }

        /// <inheritdoc/>
        protected override void HandleDisposing()
        {
            _regInfoObjectReceiver.Dispose();
            foreach (var sender in _subscribers.Values)
            {
                sender.Dispose();
            }
        }
        #endregion

        #region Private methods

        private void RegistrationInfoCallback(object instance)
        {
            var regInfo = instance as RegistrationInfo;
            if (regInfo == null) return;

            if (regInfo.Register)
            {
                Sync.ExecuteSynchronized(() =>
                {
                    try
                    {
                        // Per-client channel name, e.g. "MMF_CON_NTF_A" for app id "A".
                        var mmfNameFormat = string.Format("MMF_CON_NTF_{0}", regInfo.AppId);

                        var dataSender = new MmfDataSender(mmfNameFormat);
                        var objSender = new BinaryObjectSender(dataSender);

                        // A re-registering client's old sender is disposed before being replaced.
                        if (_subscribers.ContainsKey(regInfo.AppId))
                        {
                            _subscribers[regInfo.AppId].Dispose();
                        }
                        _subscribers[regInfo.AppId] = objSender;
                        // A new subscriber receives the stored list at once, even when it is
                        // empty.
                        DoReportAsync(regInfo.AppId, objSender, _currentPlatformInfos.ToArray());
                    }
                    catch
                    {
                    }
                });
            }
            else
            {
                Sync.ExecuteSynchronized(() =>
                {
                    if (_subscribers.ContainsKey(regInfo.AppId))
                    {
                        _subscribers[regInfo.AppId].Dispose();
                        _subscribers.Remove(regInfo.AppId);
                    }
                });
            }

            // Raised for both registration and unregistration, outside the Sync call.
            OnClientSubscriptionChanged(new ClientSubscriptionChangedEventArgs(regInfo));
        }

        private void OnClientSubscriptionChanged(ClientSubscriptionChangedEventArgs e)
        {
            // Copying to a local keeps the null check and the call on the same delegate.
            var handler = ClientSubscriptionChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnConnectedPlatformsReported(PlatformInfo[] platformInfos)
        {
            var handler = ConnectedPlatformsReported;
            if (handler != null)
            {
                // Handlers run on a new background thread so ReportPlatforms does not wait for
                // them.
                new Thread(() =>
                {
                    handler(this, new ConnectedPlatformsReportedEventArgs(platformInfos));
                })
                {
                    IsBackground = true,
                    Name = "CONNECTED PLATFORMS REPORTER of 'IConnectedPlatformsClient'"
                }.Start();
            }
        }
        #endregion
    }
}
