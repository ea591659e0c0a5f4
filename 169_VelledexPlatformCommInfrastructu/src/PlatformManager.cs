using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Infrastructure.Connectivity.Channels;
using Velledex.PlatformComm.Infrastructure.Connectivity.Connections;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Platforms
{
    /// <summary>
    /// Joins the named channels into platforms: the first channel to a platform name creates the
    /// platform, later ones add to it. Every change of the platform set is reported to the
    /// connected-platforms service.
    /// </summary>
    public sealed class PlatformManager : CompositeResource, IPlatformManager
    {
        private static readonly Lazy<string> LocalName = new Lazy<string>(Dns.GetHostName);

        private readonly ILog _log = LogManager.Logger;
        private readonly IChannelManager _channelManager;
        private readonly IConnectionEstablisher _connectionEstablisher;
        private readonly IConnectedPlatformsService _connectedPlatformsService;
        private readonly Dictionary<string, Platform> _platforms = new Dictionary<string, Platform>(StringComparer.OrdinalIgnoreCase);
        private ITopologyReporter _topologyReporter;

        public PlatformManager(IChannelManager channelManager, IConnectionEstablisher connectionEstablisher,
            IConnectedPlatformsService connectedPlatformsService)
            : base(channelManager)
        {
            if (connectionEstablisher == null)
                throw new ArgumentNullException("connectionEstablisher");
            if (connectedPlatformsService == null)
                throw new ArgumentNullException("connectedPlatformsService");

            _channelManager = channelManager;
            _connectionEstablisher = connectionEstablisher;
            _connectedPlatformsService = connectedPlatformsService;
            _channelManager.NamedChannelCreated += ChannelManagerNamedChannelCreated;

            Sync.FinishInitialization();
        }

        /// <summary>
        /// The name this platform gives itself in the channels' pings: its host name.
        /// </summary>
        public static string LocalPlatformName
        {
            get { return LocalName.Value; }
        }

        public static string LocalFriendlyPlatformName
        {
            get { return LocalName.Value; }
        }

        /// <summary>
        /// The id the DORDANOR system knows this platform by: its platform name.
        /// </summary>
        public static string DordanorSystemId
        {
            get { return LocalName.Value; }
        }

        /// <summary>
        /// The DNS domain this machine belongs to; empty when it belongs to none.
        /// </summary>
        public static string DomainName
        {
            get { return IPGlobalProperties.GetIPGlobalProperties().DomainName; }
        }

        public event EventHandler<PlatformEventArgs> PlatformCreated;

        public IEnumerable<IPlatform> Platforms
        {
            get { return Sync.ExecuteEnsuringNotDisposed(() => _platforms.Values.Cast<IPlatform>().ToList()); }
        }

        /// <summary>
        /// The reporter starts with the platform management.
        /// </summary>
        public void SetTopologyReporter(ITopologyReporter topologyReporter)
        {
            if (topologyReporter == null)
                throw new ArgumentNullException("topologyReporter");

            Sync.ExecuteEnsuringNotDisposed(() => _topologyReporter = topologyReporter);
        }

        public void StartPlatformManagement()
        {
            var topologyReporter = Sync.ExecuteEnsuringNotDisposed(() => _topologyReporter);

            _channelManager.StartChannelManagement();
            if (topologyReporter != null)
            {
                topologyReporter.StartReporting();
            }

            _log.Trace("Platform management has been started");
        }

        public void RequestForConnection(string platformName)
        {
            if (platformName == null)
                throw new ArgumentNullException("platformName");

            _connectionEstablisher.RequestForConnection(platformName);
        }

        public int GetConsumedMemory()
        {
            var platforms = Sync.ExecuteEnsuringNotDisposed(() => _platforms.Values.ToList());
            return platforms.Sum(p => p.GetConsumedMemory());
        }

        protected override void HandleDisposing()
        {
            _channelManager.NamedChannelCreated -= ChannelManagerNamedChannelCreated;

            List<Platform> platforms;
            lock (_platforms)
            {
                platforms = _platforms.Values.ToList();
                _platforms.Clear();
            }
            platforms.ForEach(p => p.Dispose());

            base.HandleDisposing();
        }

        private void ChannelManagerNamedChannelCreated(object sender, NamedChannelEventArgs e)
        {
            var channel = e.NamedChannel;

            try
            {
                PlatformType platformType;
                if (!TryParsePlatformType(channel.PlatformType, out platformType))
                {
                    _log.Warn("The platform type '{0}' of channel '{1}' is unknown. Disposing the channel...", channel.PlatformType, channel);
                    channel.Dispose();
                    return;
                }

                Platform platform = null;
                var created = false;
                Sync.ExecuteEnsuringNotDisposed(() =>
                    {
                        lock (_platforms)
                        {
                            if (!_platforms.TryGetValue(channel.PlatformName, out platform) || platform.IsDisposed)
                            {
                                platform = new Platform(channel.PlatformName, platformType, new RequestPool());
                                _platforms[channel.PlatformName] = platform;
                                created = true;
                            }
                        }
                    });

                if (created)
                {
                    platform.SubscribeToDisposed(PlatformDisposed);
                    _log.Trace("Platform '{0}' has been created", platform);
                    OnPlatformCreated(new PlatformEventArgs(platform));
                }

                channel.SubscribeToDisposed(ChannelDisposed);
                platform.UseChannel(channel);
                ReportPlatforms();
            }
            catch (Exception ex)
            {
                // A disposed platform or channel, or a platform with all its channels taken.
                _log.Trace("Failed to use named channel '{0}': {1}", channel, ex);
            }
        }

        private static bool TryParsePlatformType(string text, out PlatformType platformType)
        {
            platformType = PlatformType.None;
            if (string.IsNullOrEmpty(text) || !Enum.GetNames(typeof(PlatformType)).Contains(text, StringComparer.OrdinalIgnoreCase))
            {
                return false;
            }

            platformType = (PlatformType)Enum.Parse(typeof(PlatformType), text, true);
            return platformType != PlatformType.None;
        }

        private void PlatformDisposed(object sender, EventArgs e)
        {
            var platform = (Platform)sender;
            platform.Disposed -= PlatformDisposed;

            lock (_platforms)
            {
                var entry = _platforms.FirstOrDefault(p => ReferenceEquals(p.Value, platform));
                if (entry.Value != null)
                {
                    _platforms.Remove(entry.Key);
                }
            }

            ReportPlatforms();
        }

        private void ChannelDisposed(object sender, EventArgs e)
        {
            ((INamedChannel)sender).Disposed -= ChannelDisposed;
            ReportPlatforms();
        }

        private void ReportPlatforms()
        {
            if (IsDisposed)
            {
                return;
            }

            List<Platform> platforms;
            lock (_platforms)
            {
                platforms = _platforms.Values.ToList();
            }

            var infos = new List<PlatformInfo>();
            foreach (var platform in platforms)
            {
                try
                {
                    infos.Add(new PlatformInfo
                        {
                            Name = platform.Name,
                            PlatformType = platform.Type,
                            AvailableConnectionTypes = platform.AvailableConnectionTypes.ToArray()
                        });
                }
                catch (ObjectDisposedException)
                {
                }
            }

            try
            {
                _connectedPlatformsService.Report(infos);
            }
            catch (Exception ex)
            {
                _log.Warn("Failed to report the connected platforms: {0}", ex);
            }
        }

        private void OnPlatformCreated(PlatformEventArgs e)
        {
            var handler = PlatformCreated;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
