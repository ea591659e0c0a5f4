using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Infrastructure.Connectivity.Channels;
using Velledex.PlatformComm.Infrastructure.Connectivity.Connections;
using System.Globalization;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Platforms
{
    /// <summary>
    /// Reports topology connectivity on platform events and connection requests.
    /// </summary>
    public sealed class AsyncEventBasedTopologyReporter : CompositeResource, ITopologyReporter, IConnectionEstablisher
    {

        /// <summary>
        /// Neighbours report.
        /// </summary>
        private const string NeighboursReportTag = "NEIGHBOURS";
        /// <summary>
        /// Leading element of the new report format; a receiver that sees it first treats the rest
        /// as name and address pairs, otherwise it handles the report the old way.
        /// </summary>
        private const string NeighboursStopKey = "$TOP_NEIGHBOURS";
        private const string NeighboursRequestForConnectionTag = "NEIGHBOURS_REQUEST_FOR_CONNECTION";

        /// <summary>
        /// Still sent back after an old-format report so a peer running the older reporter stops
        /// its periodic broadcast.
        /// </summary>
        [Obsolete("For backward compatibility with 1.0")]
        // ReSharper disable InconsistentNaming
        private const string NeighboursStopTag = "NEIGHBOURS_STOP";
        // ReSharper restore InconsistentNaming
        private const char NeighboursSeparator = ';';

        #region private members

        private readonly IPlatformManager _platformManager;
        private readonly IConnectionEstablisher _localConnectionEstablisher;

        private readonly ILog _log = LogManager.Logger;

        private bool _hasStarted;

        /// <summary>
        /// Key is the platform that asked to be notified; value holds the names it is waiting for.
        /// Guarded by locking this dictionary itself.
        /// </summary>
        private readonly Dictionary<IPlatform, List<PlatformRequest>> _notifyingPlatforms =
            new Dictionary<IPlatform, List<PlatformRequest>>();

        #endregion

        #region constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="platformManager">the connectivity platform manager</param>
       /// <param name="localConnectionEstablisher">the connection establisher for local side</param>
       /// <exception cref="ArgumentNullException">platformManager is null</exception>
        /// <exception cref="ArgumentNullException">localConnectionEstablisher is null</exception>
        public AsyncEventBasedTopologyReporter(IPlatformManager platformManager,
           IConnectionEstablisher localConnectionEstablisher)
            : base(platformManager)
        {
            // The platform manager is already passed to the base constructor before this check
            // runs, so the base sees a null before this exception is thrown.
            if (platformManager == null)
            {
                _log.Error("The platform manager is null");
                throw new ArgumentNullException("platformManager");
            }

            if (localConnectionEstablisher == null)
            {
                throw new ArgumentNullException("localConnectionEstablisher");
            }

            _platformManager = platformManager;
           _localConnectionEstablisher = localConnectionEstablisher;
           // Subscribing here means platforms created before this handler is attached never get
           // the data and dispose handlers.
           _platformManager.PlatformCreated += PlatformManagerPlatformCreated;

            // Must stay last so the instance counts as initialized only after every field and
            // subscription is in place.
            Sync.FinishInitialization();
        }

        #endregion

        #region public memebers

        /// <summary>
        /// Request for connection. Notifies all platforms of given type.
        /// The platform, which is named <paramref name="platformName"/>,
        /// is trying to connect, requires neighbourhood connectivity information.
        /// Sent to all platforms that are interested in it.
        /// </summary>
        /// <param name="platformName">requesting platform name</param>
      public void RequestForConnection(string platformName)
        {
            // Catches a disposed manager while its platform list is read; each send has its own
            // try so one failing platform does not stop the rest.
            try
            {
                var platforms = _platformManager.Platforms.ToList();
                // Encoded once and shared across all sends; the receiving side decodes it with the
                // same UTF-16 encoding.
                var serializedPlatformName = Encoding.Unicode.GetBytes(platformName);

                foreach (var platform in platforms)
                {
                    try
                    {
                        // Only App platforms receive the request; platforms of other types are
                        // skipped without notice.
                        if (platform.Type == PlatformType.App)
                        {
                            platform.EnqueueSendRequest(NeighboursRequestForConnectionTag, serializedPlatformName,
                                ConnectionType.All);
                        }
                    }
                    catch (Exception ex)
                    {
                        _log.Trace("An exception is caught while reporting request to connection to platform '{0}': {1}",
                            platform, ex);
                    }
                }
            }
            catch (ObjectDisposedException)
            {
                // Nothing to do.
            }
        }

        /// <summary>
        /// The reporter opens no connections of its own, so it has none to close.
        /// </summary>
        public void RequestForDisconnection(string platformName)
        {
        }

        /// <summary>
        /// Subscribes for platform creations. Sends messages indicating 
        /// that info on neighbor connectivity is requested to newly created platforms.
        /// </summary>
        public void StartReporting()
        {
            Sync.ExecuteEnsuringNotDisposed(() =>
            {
                // Only sets the flag; the reporting itself is driven by platform events and
                // requests, so calling this a second time does nothing.
                if (!_hasStarted)
                {
                    _hasStarted = true;

                    _log.Trace("Connectivity topology reporting has started");
                }
            });
        }

        #endregion

        #region private methods

        /// <summary>
        /// Sends neighbours to given <paramref name="platform"/>
        /// </summary>
        /// <param name="platform">target platform</param>
        /// <param name="platformToReport">platforms, which will be reported</param>
        private void SendNeighbours(IPlatform platform, IEnumerable<IPlatform> platformToReport)
        {
            // Builds "$TOP_NEIGHBOURS;A;<h1|h2>;B;", and the trailing separator is removed below.
            // For A with hosts h1 and h2 and B with none, the result is
            // "$TOP_NEIGHBOURS;A;<h1|h2>;B".
            var reporter = new StringBuilder();
            reporter.Append(NeighboursStopKey);
            reporter.Append(NeighboursSeparator);

            foreach (var p in platformToReport)
            {
                try
                {
                    // Name and addresses are read before anything is appended, so a platform
                    // disposed at this point adds nothing partial to the report.
                    var pName = p.Name;
                    var addrs = p.Addresses.ToArray();
                    reporter.Append(pName);
                    reporter.Append(NeighboursSeparator);

                    // A platform with no addresses is sent as a bare name; the receiver then
                    // records it with an empty host array.
                    if (addrs.Any())
                    {
                        reporter.Append('<');
                        reporter.Append(string.Join("|".ToString(new CultureInfo("en-US")), addrs));
                        reporter.Append('>');
                        reporter.Append(NeighboursSeparator);
                    }
                }
                catch (ObjectDisposedException)
                {
                    // Nothing to do.
                }
            }

            var data = reporter.ToString();

            // Drops the trailing separator. The builder always ends with ';' (at least the one
            // after the key), so the length is never zero here.
            data = data.Substring(0, data.Length - 1);

            try
            {
                platform.EnqueueSendRequest(NeighboursReportTag, Encoding.Unicode.GetBytes(data),
                    ConnectionType.All);
            }
            catch (Exception ex)
            {
                _log.Trace("An exception is caught while reporting neighbours to platform '{0}': {1}",
                    platform, ex);
            }
        }

        /// <summary>
        /// Processes platform manager platform created event
        /// </summary>
        private void PlatformManagerPlatformCreated(object sender, PlatformEventArgs e)
        {
            string platformName;

            try
            {
                // If the platform is disposed during this try, platformName is never used, because
                // the catch block returns.
                platformName = e.Platform.Name;

                e.Platform.SubscribeToTaggedDataReceived(PlatformTaggedDataReceived);
                e.Platform.SubscribeToDisposed(PlatformDisposed);
            }
            catch (ObjectDisposedException)
            {
                // Reverting subscriptions: 
                // seems the disposed event will not be fired, because we've lost the race with Dispose,
                // which was taking place on different thread.
                e.Platform.TaggedDataReceived -= PlatformTaggedDataReceived;
                // Handlers are removed directly, since a Dispose that won the race will not raise
                // Disposed to clean up later.
                e.Platform.Disposed -= PlatformDisposed;
                return;
            }

            var toBeNotifiedPlatforms = new List<IPlatform>();

            lock (_notifyingPlatforms)
            {
                foreach (var kvp in _notifyingPlatforms)
                {
                    var reqs = kvp.Value;
                    // SingleOrDefault throws if one list holds the same name twice;
                    // NeighboursRequestForConnection reuses an existing entry so that does not
                    // happen.
                    var req = reqs.SingleOrDefault(p => platformName.Cmp(p.RequestedPlatformName));

                    if (req != null)
                    {
                        // Binds the pending request to the live platform so a later dispose of
                        // this platform can be matched in PlatformDisposed.
                        req.RequestedPlatform = e.Platform;
                        toBeNotifiedPlatforms.Add(kvp.Key);
                    }
                }
            }

            // Sends happen outside the lock so slow enqueues do not block other handlers that need
            // the dictionary.
            if (toBeNotifiedPlatforms.Any())
            {
                var neighbours = _platformManager.Platforms;

                toBeNotifiedPlatforms.ForEach(p => SendNeighbours(p, neighbours));
            }
        }

        /// <summary>
        /// Processes platform tagged data received event
        /// </summary>
        private void PlatformTaggedDataReceived(object sender, TaggedDataReceivedEventArgs e)
        {
            // Cast to the concrete Platform because LoadNeighbours and LoadNeighboursEx are used
            // below; a sender of any other IPlatform type would throw here.
            var platform = (Platform) sender;

            // Neighbours report
            if (e.Tag.CmpCase(NeighboursReportTag))
            {
                var data = Encoding.Unicode.GetString(e.Data, e.Offset, e.Count);

                _log.Trace("A neighbours report has been received: {0}", data);

                var neighbourValues = data.Split(NeighboursSeparator);

                bool isnew = false;

                // Split always returns at least one element, even for empty data, so First() is
                // safe here.
                if ( neighbourValues.Length > 0 && neighbourValues.First().CmpCase(NeighboursStopKey) )
                {
                    neighbourValues = neighbourValues.Skip(1).ToArray();
                    isnew = true;
                }

                if (!isnew)
                {
                    try
                    {
                        platform.LoadNeighbours(neighbourValues);
                        _log.Trace("The neighbours report has been processed");
                    }
                    catch (ObjectDisposedException)
                    {
                        _log.Trace("The neighbours report processing has been interrupted");
                        // Returns before the stop message, so an interrupted load does not tell
                        // the peer to stop reporting.
                        return;
                    }

                    // When NEIGHBOURS_STOP request is received, topology reporting is finished.
                    try
                    {
                        platform.EnqueueSendRequest(NeighboursStopTag, new byte[0], ConnectionType.All);
                    }
                    catch (Exception)
                    {
                        // The platform could be disposed - it is a normal situation - nothing to handle.
                    }
                }
                else
                {
                    // New processing

                    _log.Trace("A neighbours report has been received: {0}", data);

                    // The key has already been skipped, so the values alternate between a name and
                    // an optional "<hosts>" entry.
                    var neighbours = ExtractNeighbours(neighbourValues);

                    try
                    {
                        platform.LoadNeighboursEx(neighbours);
                        _log.Trace("The neighbours report has been processed");
                    }
                    catch (ObjectDisposedException)
                    {
                        _log.Trace("The neighbours report processing has been interrupted");
                    }
                }
            }

           // Request for connection to platform, which is indicated by given name.
           // Notification is received each time platform gets neighbour connects and send connectivity reports.
           // While all the platforms that exactly have requested platform disconnects, this notification takes place.
           else if ( e.Tag.CmpCase( NeighboursRequestForConnectionTag ) )
           {
               var platformName = Encoding.Unicode.GetString(e.Data, e.Offset, e.Count);
               NeighboursRequestForConnection(platformName, platform);
           }

        }

        /// <summary>
        /// Extract neighbour data
        /// </summary>
        /// <param name="neighbourValues">the raw data</param>
        /// <returns>platform names associated with array of host ip addresses</returns>
        private static Dictionary<string, string[]> ExtractNeighbours(string[] neighbourValues)
        {
            var neighbours = new Dictionary<string, string[]>();

            string pName = null;

            foreach (var value in neighbourValues)
            {
                // An address entry needs at least one character between the angle brackets, which
                // is why the length must be above 2. An entry before any name is treated as a
                // name.
                if (pName != null && value.Length > 2 && value.First() == '<' && value.Last() == '>')
                {
                    var hostsAndPath = value.Substring(1, value.Length - 2);
                    var hosts = hostsAndPath.Split('|');

                    // For MEU, the platform wil always be reported twice: when MEU source is deployed
                    // and with actually platform name. Therefore, to avoid special case for MEU, simply override 
                    // the value.
                    neighbours[pName] = hosts;
                }
                else
                {
                    // A duplicate name keeps its recorded hosts and becomes the current name, so
                    // any address entry that follows is assigned to it.
                    if (!neighbours.ContainsKey(value))
                    {
                        neighbours.Add(value, new string[0]);
                    }
                    pName = value;
                }
            }

            return neighbours;
        }

        /// <summary>
        /// Records that this platform wants to hear about requestPlatformName. It gets neighbours
        /// now if that platform is known, and otherwise the request is passed on to the local side.
        /// </summary>
        private void NeighboursRequestForConnection(string requestPlatformName,
            Platform platform)
        {
           _log.Trace("A request for '{0}' connection has been received", requestPlatformName);

            try
            {
                bool toReport;
                List<PlatformRequest> requests;
                PlatformRequest request;

                lock (_notifyingPlatforms)
                {
                    request = new PlatformRequest(requestPlatformName);

                    if (!_notifyingPlatforms.TryGetValue(platform, out requests))
                    {
                        requests = new List<PlatformRequest>();
                        _notifyingPlatforms.Add(platform, requests);
                        requests.Add(request);
                    }
                    else
                    {
                        // Reuses an existing request for the same name, so repeated requests leave
                        // one entry and keep a RequestedPlatform that is already bound.
                        var req = requests.SingleOrDefault(p => p.RequestedPlatformName.Cmp(requestPlatformName));

                        if (req != null)
                        {
                            request = req;
                        }
                        else
                        {
                            requests.Add(request);
                        }
                    }

                    if (request.RequestedPlatform == null)
                    {
                        request.RequestedPlatform = _platformManager.FindPlatformRelatedWithName(requestPlatformName);
                    }

                    // Decided inside the lock; the send happens outside it so the dictionary is
                    // not held during I/O.
                    toReport = request.RequestedPlatform != null;
                }

                if (toReport)
                {
                    SendNeighbours(platform, _platformManager.Platforms);
                }
                else
                {
                    // is sent if requesting platform was not recognized at the time of request
                   _localConnectionEstablisher.RequestForConnection(requestPlatformName);
                }
            }
            catch (ObjectDisposedException)
            {
                // Nothing to do.
            }
        }

        /// <summary>
        /// Removes the disposed platform as a subscriber. It also resends neighbours to every
        /// platform that was waiting on it, so they see the new topology.
        /// </summary>
        private void PlatformDisposed(object sender, EventArgs e)
        {
            /*
             * The platform has been unregistered.
             * Seems the platform manager unregisters the platform according to some configurator action.
             */
            _log.Trace("Platform '{0}' has been disposed", sender);

            var disposedPlatform = (IPlatform) sender;
            disposedPlatform.TaggedDataReceived -= PlatformTaggedDataReceived;
            disposedPlatform.Disposed -= PlatformDisposed;

            var toBeNotifiedPlatforms = new List<IPlatform>();

            lock (_notifyingPlatforms)
            {
                // Iterates over a copy because entries are removed from the dictionary inside the
                // loop.
                foreach (var kvp in _notifyingPlatforms.ToList())
                {
                    var platform = kvp.Key;

                    // If it is subscriber - unregister for notification
                    if (platform == disposedPlatform)
                    {
                        _notifyingPlatforms.Remove(platform);
                        continue;
                    }

                    // Platform is notifying
                    var requests = kvp.Value;
                    // Matches by reference to the bound platform; requests that were never bound
                    // keep waiting by name.
                    var request = requests.SingleOrDefault(p => disposedPlatform == p.RequestedPlatform);

                    if (request != null)
                    {
                        kvp.Value.Remove(request);
                        toBeNotifiedPlatforms.Add(platform);
                    }
                }
            }

            // The platform, which has requested request for one now disposed - has been notified.
            // This platform can now be restored, and receive neighbours info.
            if (toBeNotifiedPlatforms.Any())
            {
                toBeNotifiedPlatforms.ForEach(p => SendNeighbours(p, _platformManager.Platforms));
            }
        }

        #endregion

        /// <summary>
        /// Represents platform request to connecection
        /// </summary>
        private class PlatformRequest
        {
            internal PlatformRequest(string requestPlatformName)
            {
                RequestedPlatformName = requestPlatformName;
            }

            /// <summary>
            /// Requested platform name.
            /// </summary>
            internal string RequestedPlatformName { get; private set; }

            /// <summary>
            /// Requested platform.
            /// </summary>
            internal IPlatform RequestedPlatform { get; set; }
        }
    }
}
