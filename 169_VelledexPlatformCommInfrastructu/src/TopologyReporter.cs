/*
 * Each platform's list of known platform names is broadcast to it every few seconds, and any list
 * received back is loaded into the platform that sent it. The constructor hooks platform creation,
 * and each new platform gets a tagged-data handler and a disposal handler; the disposal handler
 * removes both again. StartReporting starts one background thread, which loops until the reporter
 * is disposed. Each pass joins the platform names with ';', encodes them as UTF-16 and sends them
 * under the NEIGHBOURS tag. The receiving side decodes with the same encoding and splits on the
 * same separator, so both ends must keep these three values in step.
 */
namespace Velledex.PlatformComm.Infrastructure.Connectivity.Platforms
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Threading;

    using Velledex.Dragon.Utility;
    using Velledex.Dragon.Utility.Log;
    using Velledex.PlatformComm.Infrastructure.Connectivity.Channels;
    using Velledex.PlatformComm.Infrastructure.Connectivity.Connections;

    public sealed class TopologyReporter : CompositeResource, ITopologyReporter
    {
        #region Constants and Fields

        private const string NeighboursReportTag = "NEIGHBOURS";
        private const char NeighboursSeparator = ';';
        /// <summary>
        /// The loop sleeps this value times 1000 ms, so disposal is noticed only when the current
        /// sleep ends, up to 5 s later.
        /// </summary>
        private const int NeighboursReportPeriodSeconds = 5;

        private readonly ILog _log = LogManager.Logger;
        private readonly IPlatformManager _platformManager;

        /// <summary>
        /// Set after the thread starts, so a later StartReporting call returns without starting a
        /// second thread.
        /// </summary>
        private bool _hasStarted;
        #endregion

        #region Constructors and Destructors

        public TopologyReporter(IPlatformManager platformManager)
            : base(platformManager)
        {
            if (platformManager == null)
            {
                _log.Error("The platform manager is null");
                throw new ArgumentNullException("platformManager");
            }

            _platformManager = platformManager;
            // Only platforms created after this subscription get handlers here; platforms that
            // already exist are not hooked by this code.
            _platformManager.PlatformCreated += PlatformManagerPlatformCreated;

            Sync.FinishInitialization();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Set true by the reporting thread once its loop sees IsDisposed.
        /// </summary>
        public bool SpawnedThreadExited { get; set; }

        #endregion

        #region Public Methods and Operators

        public void StartReporting()
        {
            Sync.ExecuteEnsuringNotDisposed(
                () =>
                {
                    if (!_hasStarted)
                    {
                        var threadName = string.Format(
                            "TOPOLOGY REPORTER of '{0}'", 
                            PlatformManager.LocalPlatformName);

                        // A background thread does not keep the process alive.
                        var reportingThread = new Thread(ReportTopologyToNeighboursUntilDisposed)
                                         {
                                             Name = threadName, 
                                             IsBackground = true
                                         };

                        reportingThread.Start();

                        _hasStarted = true;

                        _log.Trace("Connectivity topology reporting has started");
                    }
                });
        }

        #endregion

        #region Methods

        private void ReportTopologyToNeighboursUntilDisposed()
        {
            while (!IsDisposed)
            {
                // An ObjectDisposedException anywhere in a pass is swallowed, so the loop still
                // sleeps and then rechecks IsDisposed.
                try
                {
                    // The snapshot means the same platforms are both named and sent to, even if
                    // the manager's collection changes during the pass.
                    var platforms = _platformManager.Platforms.ToList();

                    // For example, platforms A and B give "A;B", and every platform is sent the
                    // full list, its own name included.
                    var neighboursReport = string.Join(
                        NeighboursSeparator.ToString(new CultureInfo("en-US")),
                        platforms.Select(p => p.Name).ToArray());

                    foreach (var platform in platforms)
                    {
                        // A failure is caught per platform, so one failed send does not stop the
                        // report going to the rest.
                        try
                        {
                            platform.EnqueueSendRequest(
                                NeighboursReportTag, Encoding.Unicode.GetBytes(neighboursReport), ConnectionType.ALL);
                        }
                        catch (Exception ex)
                        {
                            _log.Trace(
                                "An exception is caught while reporting neighbours to platform '{0}': {1}", 
                                platform, 
                                ex);
                        }
                    }
                }
                catch (ObjectDisposedException)
                {
                }

                Thread.Sleep(NeighboursReportPeriodSeconds * 1000);
            }

            SpawnedThreadExited = true;
        }

        private void PlatformManagerPlatformCreated(object sender, PlatformEventArgs e)
        {
            try
            {
                // If the platform is already disposed, the catch calls the disposal handler
                // directly, which removes any handler attached.
                e.Platform.SubscribeToTaggedDataReceived(PlatformTaggedDataReceived);
                e.Platform.SubscribeToDisposed(PlatformDisposed);
            }
            catch (ObjectDisposedException)
            {
                PlatformDisposed(e.Platform, EventArgs.Empty);
            }
        }

        private void PlatformTaggedDataReceived(object sender, TaggedDataReceivedEventArgs e)
        {
            if (e.Tag.CmpCase(NeighboursReportTag))
            {
                // This must use the sender's encoding; Offset and Count mark where the payload
                // sits inside Data.
                var neighboursReport = Encoding.Unicode.GetString(e.Data, e.Offset, e.Count);

                _log.Trace("A neighbours report has been received: {0}", neighboursReport);

                // The split reverses the join, so an empty report gives one empty-string element.
                var neighbours = neighboursReport.Split(NeighboursSeparator);

                try
                {
                    ((Platform)sender).LoadNeighbours(neighbours);

                    _log.Trace("The neighbours report has been processed");
                }
                catch (ObjectDisposedException)
                {
                    _log.Trace("The neighbours report processing has been interrupted");
                }
            }
        }

        private void PlatformDisposed(object sender, EventArgs e)
        {
            _log.Trace("Platform '{0}' has been disposed", sender);

            // The cast assumes every sender is an IPlatform.
            var platform = (IPlatform)sender;

            platform.TaggedDataReceived -= PlatformTaggedDataReceived;
            platform.Disposed -= PlatformDisposed;
        }
        #endregion

    }
}
