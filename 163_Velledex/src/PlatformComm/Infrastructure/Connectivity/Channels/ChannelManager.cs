/*
 * Turns each connection announced by the connection manager into a NamedChannel and reports it
 * once the remote platform's name is known. On ConnectionAvailable it wraps the connection in a
 * Channel and then a NamedChannel carrying this platform's name, an OS-based type string and the
 * ping delay. It keeps that channel in a collection and listens for its NameObtained and Disposed
 * events. NamedChannelCreated is raised at most once per channel, guarded by the channel's
 * IsNameObtained flag, while disposed channels are unsubscribed and removed.
 * StartChannelManagement starts the connection manager after the constructor has attached the
 * ConnectionAvailable handler.
 */
using System;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Infrastructure.Connectivity.Connections;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Channels
{
    public sealed class ChannelManager : CompositeResource, IChannelManager
    {
        public event EventHandler<NamedChannelEventArgs> NamedChannelCreated;

        readonly ILog _log = LogManager.Logger;

        readonly string _currentPlatformName;

        readonly IConnectionManager _connectionManager;

        readonly int _maxAllowedPingResponseDelaySeconds;

        readonly DisposableResourceCollection<NamedChannel> _namedChannels = new DisposableResourceCollection<NamedChannel>();

        /// <summary>
        /// The delay must be at least one second; it is passed unchanged to each NamedChannel
        /// created here, which uses it for its ping timer.
        /// </summary>
        public ChannelManager(string currentPlatformName, IConnectionManager connectionManager, int maxAllowedPingResponseDelaySeconds)
            : base(connectionManager)
        {
            if (currentPlatformName == null)
            {
                this._log.Error("The current platform name is null");
                throw new ArgumentNullException("currentPlatformName");
            }

            if (connectionManager == null)
            {
                this._log.Error("The connection manager is null");
                throw new ArgumentNullException("connectionManager");
            }

            if (maxAllowedPingResponseDelaySeconds < 1)
            {
                this._log.Error("The max allowed ping response delay is less than 1 second");
                throw new ArgumentOutOfRangeException("maxAllowedPingResponseDelaySeconds", "The max allowed ping response delay is less than 1 second");
            }

            this._currentPlatformName = currentPlatformName;

            this._connectionManager = connectionManager;

            this._maxAllowedPingResponseDelaySeconds = maxAllowedPingResponseDelaySeconds;

            this.Sync.FinishInitialization();

            // The handler is attached here, before StartChannelManagement can start the connection
            // manager, so connections reported after starting always find it.
            this._connectionManager.ConnectionAvailable += this.ConnectionManagerConnectionAvailable;
        }

        public void StartChannelManagement()
        {
            this._connectionManager.Start();

            this._log.Trace("Channel management has been started");
        }

        /// <summary>
        /// Stops taking new connections first, then disposes every tracked named channel.
        /// </summary>
        protected override void HandleDisposing()
        {
            this._connectionManager.ConnectionAvailable -= this.ConnectionManagerConnectionAvailable;

            this._namedChannels.Dispose();

            base.HandleDisposing();
        }

        void ConnectionManagerConnectionAvailable(object sender, ConnectionEventArgs e)
        {
            this.Sync.EnsureInitialized();

            this._log.Trace("A new connection is available: '{0}'. Trying to create a new named channel for it...", e.Connection);

            NamedChannel namedChannel = null;

            try
            {
                // "Trex" is chosen on Windows CE and "Pc" on any other OS; NamedChannel sends it
                // to the remote side as this platform's type.
                var platformType = Environment.OSVersion.Platform == PlatformID.WinCE ? "Trex" : "Pc";

                namedChannel = new NamedChannel(new Channel(e.Connection), this._currentPlatformName, platformType, this._maxAllowedPingResponseDelaySeconds);

                // The channel is stored before subscribing, so the catch below can still remove it
                // through ChannelDisposed if setup fails part way.
                this._namedChannels.Add(namedChannel);

                namedChannel.SubscribeToNameObtained(this.ChannelNameObtained);

                namedChannel.SubscribeToDisposed(this.ChannelDisposed);

                this._log.Trace("Named channel '{0}' has been created for connection '{1}'", namedChannel, e.Connection);

                // THIS IS A RACE CONDITION: the channel may receive the name of the remote platform BEFORE 
                // this code AND BEFORE the name has been subscribed (that is, there will be no subscribers
                // at the instance when the channel has received the name)

                if (namedChannel.PlatformName != null && (namedChannel.IsNameObtained == false))
                {
                    this._log.Trace("THE RACE CONDITION: the platform name had already been assigned BEFORE the subscription finished: '{0}'", namedChannel);
                    // Calling the handler directly does no harm if the event also fires, because
                    // ChannelNameObtained tests and sets IsNameObtained under the lock and raises
                    // NamedChannelCreated only on the first call.
                    this.ChannelNameObtained(namedChannel, EventArgs.Empty);
                }
            }
            catch (ObjectDisposedException ex)
            {
                // An ObjectDisposedException during setup undoes the registration through
                // ChannelDisposed; other exception types are not caught here.
                if (namedChannel != null)
                {
                    this.ChannelDisposed(namedChannel, EventArgs.Empty);
                }

                this._log.Trace("Failed to create a new named channel for connection '{0}': {1}", e.Connection, ex);
            }
        }

        /// <summary>
        /// The flag test and set run under the manager's Sync lock, so when the event and the
        /// direct call race, only one sees false; NamedChannelCreated is then raised after the lock
        /// is left.
        /// </summary>
        void ChannelNameObtained(object sender, EventArgs e)
        {
            var namedChannel = (NamedChannel)sender;

            var raiseEvent = false;

            this.Sync.ExecuteSynchronized(() =>
                {
                    if (namedChannel.IsNameObtained == false)
                    {
                        namedChannel.IsNameObtained = true;
                        raiseEvent = true;
                    }
                });

            if (raiseEvent)
            {
                var handler = this.NamedChannelCreated;
                if (handler != null)
                {
                    handler(this, new NamedChannelEventArgs(namedChannel));
                }
            }
        }

        /// <summary>
        /// Undoes what ConnectionManagerConnectionAvailable set up: both handlers are removed and
        /// the channel leaves the collection.
        /// </summary>
        void ChannelDisposed(object sender, EventArgs e)
        {
            this._log.Trace("Named channel '{0}' has been disposed", sender);

            var namedChannel = (NamedChannel)sender;

            namedChannel.NameObtained -= this.ChannelNameObtained;
            namedChannel.Disposed -= this.ChannelDisposed;

            try
            {
                // An ObjectDisposedException from Remove is ignored; the handlers have already
                // been removed by this point.
                this._namedChannels.Remove(namedChannel);
            }
            catch (ObjectDisposedException)
            {
            }
        }
    }
}
