/*
 * Periodically tells every registered platform the names of its peers until each platform confirms
 * it has got the list. A background thread started by StartReporting sends a NEIGHBOURS report
 * every five seconds to each platform still listed in _notifyingPlatforms. A platform that
 * receives a report loads it and answers with NEIGHBOURS_STOP, which removes its name from that
 * list. Each platform creation or disposal rebuilds the list from all registered platforms, so
 * every platform is reported to again. The list is shared between the reporting thread and the
 * event handlers, and it is only touched under a lock on itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Infrastructure.Connectivity.Channels;
using Velledex.PlatformComm.Infrastructure.Connectivity.Connections;
using System.Globalization;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Platforms
{
    /// <summary>
    /// Reports topology connectivity on connection establishment timer tick.
    /// </summary>
    public sealed class EventBasedTopologyReporter : CompositeResource, ITopologyReporter
    {

        /// <summary>
        /// Neighbours report.
        /// </summary>
        #region neighbours-report-message
        private const string NeighboursReportTag = "NEIGHBOURS";
        /// <summary>
        /// Empty-payload reply sent after a report has been loaded; receiving it removes the sender
        /// from the report list.
        /// </summary>
        private const string NeighboursStopTag = "NEIGHBOURS_STOP";
        private const char NeighboursSeparator = ';';
        #endregion

        #region configurations
        /// <summary>
        /// Pause between two report passes; multiplied by 1000 for Thread.Sleep, giving 5000 ms.
        /// </summary>
        private const int NeighboursReportPeriodSeconds = 5;
        #endregion

        #region private members
        private readonly IPlatformManager _platformManager;
        private readonly ILog _log = LogManager.Logger;

        private bool _hasStarted;

        /// <summary>
        /// Names of platforms that have not yet acknowledged a report. Names leave it one by one on
        /// NEIGHBOURS_STOP and return together whenever RefreshNotificationReceivers runs.
        /// </summary>
        private readonly List<string> _notifyingPlatforms = new List<string>();
        #endregion

        #region constructor

        /// <summary>
        /// Constructor
        /// </summary>
       /// <param name="platformManager">the connectivity platform manager</param>
       /// <exception cref="ArgumentNullException">platformManager is null</exception>
        public EventBasedTopologyReporter(IPlatformManager platformManager) : base(platformManager)
        {
            if (platformManager == null)
            {
                _log.Error("The platform manager is null");
                throw new ArgumentNullException("platformManager");
            }

            _platformManager = platformManager;
            // Platforms are subscribed for report traffic only as they are created, through this
            // handler.
            _platformManager.PlatformCreated += PlatformManagerPlatformCreated;

            Sync.FinishInitialization();
        }

        #endregion

        #region public members
        /// <summary>
        /// Indicates whether the reporting thread has exited.
        /// </summary>
        public bool SpawnedThreadExited { get; set; }

        /// <summary>
        /// Topology reporting.
        /// </summary>
        public void StartReporting()
        {
            Sync.ExecuteEnsuringNotDisposed(() =>
                {
                    // The flag makes repeat calls start no second reporting thread.
                    if (!_hasStarted)
                    {
                        var threadName = string.Format("TOPOLOGY REPORTER of '{0}'", PlatformManager.LocalPlatformName);
                        // A background thread does not keep the process alive, so the loop need
                        // not end before the process exits.
                        new Thread(ReportTopologyToNeighboursUntilDisposed) { Name = threadName, IsBackground = true }.Start();
                        _hasStarted = true;

                        _log.Trace("Connectivity topology reporting has started");
                    }
                });
        }

       private void ReportTopologyToNeighboursUntilDisposed()
        {
            // Disposal is checked once per pass, so the thread may run one more send and a full
            // sleep after disposal.
            while (!IsDisposed)
            {
                try
                {
                    IEnumerable<IPlatform> platforms;

                    lock (_notifyingPlatforms)
                    {
                        // The snapshot is materialised inside the lock, so the sends below run
                        // without holding it. With A, B and C registered and only B acknowledged,
                        // the pass reports to A and C.
                        platforms = _platformManager.Platforms.Where(p => _notifyingPlatforms.Contains(p.Name)).ToArray();
                    }

                    // Every target gets the same ';'-joined list, its own name included; for the
                    // example above that is "A;C".
                    var neighbours = string.Join(NeighboursSeparator.ToString(new CultureInfo("en-US")),
                        platforms.Select(p => p.Name).ToArray());

                    foreach (var platform in platforms)
                    {
                        try
                        {
                            platform.EnqueueSendRequest(NeighboursReportTag, Encoding.Unicode.GetBytes(neighbours), ConnectionType.All);
                        }
                        catch (Exception ex)
                        {
                            _log.Trace("An exception is caught while reporting neighbours to platform '{0}': {1}", platform, ex);
                        }
                    }
                }
                catch (ObjectDisposedException)
                {
                    // Nothing to do.
                }

                // The sleep also follows the first pass, so a report goes out at most every five
                // seconds.
                Thread.Sleep(NeighboursReportPeriodSeconds*1000);
            }

            // Set only after the loop ends, which lets callers tell that the thread has finished
            // after disposal.
            SpawnedThreadExited = true;
        }

        #endregion

        #region private methods
        /// <summary>
        /// _platformManager platform registered event handler
        /// </summary>
        private void PlatformManagerPlatformCreated(object sender, PlatformEventArgs e)
        {
            try
            {
                e.Platform.SubscribeToTaggedDataReceived(PlatformTaggedDataReceived);
                e.Platform.SubscribeToDisposed(PlatformDisposed);
            }
            catch (ObjectDisposedException)
            {
                // Subscription lost a race with disposal, so the disposal handler runs here to
                // remove any handler already attached.
                PlatformDisposed(e.Platform, EventArgs.Empty);
            }

           // Rebuilding the list makes every registered platform, new ones included, receive
           // reports again.
           RefreshNotificationReceivers();
        }

        /// <summary>
        /// Platform tagged data received event handler.
        /// </summary>
        private void PlatformTaggedDataReceived(object sender, TaggedDataReceivedEventArgs e)
        {
            var platform = (Platform) sender;

            // Neighbours report
            if (e.Tag.CmpCase(NeighboursReportTag))
            {
                var data = Encoding.Unicode.GetString(e.Data, e.Offset, e.Count);

                _log.Trace("A neighbours report has been received: {0}", data);

                // An empty payload splits into a single empty string, not an empty array.
                var neighbourValues = data.Split(NeighboursSeparator);

                try
                {
                    platform.LoadNeighbours(neighbourValues);
                    _log.Trace("The neighbours report has been processed");
                }
                catch (ObjectDisposedException)
                {
                    _log.Trace("The neighbours report processing has been interrupted");
                }

                // When NEIGHBOURS_STOP request is received, topology reporting is finished.
                try
                {
                    // The acknowledgement is sent whether or not the report could be loaded.
                    platform.EnqueueSendRequest(NeighboursStopTag, new byte[0], ConnectionType.All);
                }
                catch (Exception)
                {
                    // The platform could be disposed - it is a normal situation - nothing to handle.
                }
            }

            // NEIGHBOURS_STOP request.
            else if (e.Tag.CmpCase(NeighboursStopTag))
            {
                try
                {
                    // Reading the name can throw ObjectDisposedException, so it stays inside the
                    // try.
                    var platformName = platform.Name;

                    lock (_notifyingPlatforms)
                    {
                        if (_notifyingPlatforms.Contains(platformName))
                        {
                            _notifyingPlatforms.Remove(platformName);
                        }
                    } 
                    
                }
                
                catch (ObjectDisposedException)
                {
                    // Nothing to do.
                }
            }
        }

       private void PlatformDisposed(object sender, EventArgs e)
        {
            /*
             * The platform has been unregistered.
             * Seems the platform manager unregisters the platform according to some configurator action.
             * The topology reporter does not need more to notify it.
             */
            _log.Trace("Platform '{0}' has been disposed", sender);

            var disposedPlatform = (IPlatform) sender;
            // Handlers are removed from the events directly so that a disposed platform raises
            // nothing further into this reporter.
            disposedPlatform.TaggedDataReceived -= PlatformTaggedDataReceived;
            disposedPlatform.Disposed -= PlatformDisposed;

            // The disposed platform drops out because only platforms still registered are
            // re-added.
            RefreshNotificationReceivers();
        }

        /// <summary>
        /// Refreshes collection of platform who must be notified with platform topology information.
        /// </summary>
        private void RefreshNotificationReceivers()
        {
            lock (_notifyingPlatforms)
            {
                // Clearing discards every earlier acknowledgement. If enumeration then throws
                // ObjectDisposedException, the list keeps only the names added before the
                // exception.
                _notifyingPlatforms.Clear();

                try
                {
                    foreach (var registeredPlatform in _platformManager.Platforms)
                    {
                        _notifyingPlatforms.Add(registeredPlatform.Name);
                    }
                }
                catch (ObjectDisposedException)
                {
                    // Nothing to do.
                }
            }
        }
        #endregion
    }
}
