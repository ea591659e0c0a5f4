/*
 * Adds a name handshake and a liveness check on top of a Channel. It sends PINGREQUEST frames
 * carrying this platform's "name;type" in UTF-16, answers each received request with a
 * PINGRESPONSE carrying the same, and the first well-formed ping frame received sets PlatformName
 * and PlatformType and raises NameObtained. A timer fires at once and then every
 * MaxAllowedPingResponseDelaySeconds: if no ping frame arrived since the previous request it
 * disposes the inner channel, otherwise it pings again. Non-ping traffic pushes the next tick
 * back, and on serial ports the timer is dropped once the name is known. The timer and its
 * disposed flag are guarded by locking the timer object.
 */
using System;
using System.Text;
using System.Threading;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Infrastructure.Connectivity.Connections;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Channels
{
    public sealed class NamedChannel : CompositeResource, INamedChannel
    {
        const string PingRequestTag = "PINGREQUEST";

        const string PingResponseTag = "PINGRESPONSE";

        const char PlatformNameAndTypeDelimiter = ';';

        /// <summary>
        /// Shared by all instances and incremented with Interlocked, so each instance gets a
        /// distinct id starting at 1; the id is used only in ToString.
        /// </summary>
        static int _nextId;

        /// <summary>
        /// Adding through the event is refused so every handler goes through
        /// SubscribeToTaggedDataReceived; removal forwards straight to the inner channel's event.
        /// </summary>
        public event EventHandler<TaggedDataReceivedEventArgs> TaggedDataReceived
        {
            add
            {
                throw new InvalidOperationException("Use the subscription method instead");
            }

            remove
            {
                this._channel.TaggedDataReceived -= value;
            }
        }

        public event EventHandler NameObtained;

        readonly int _id = Interlocked.Increment(ref _nextId);

        readonly ILog _log = LogManager.Logger;

        readonly IChannel _channel;

        readonly Timer _pingTimer;

        /// <summary>
        /// Set by DisposePingTimer and read before each Change, both under the timer lock, so a
        /// disposed timer is never rescheduled.
        /// </summary>
        bool _pingTimerDisposed;

        readonly PingData _pingData;

        string _platformName;

        string _platformType;

        internal NamedChannel(IChannel channel, string currentPlatformName, string currentPlatformType, int maxAllowedPingResponseDelaySeconds)
            : base(channel)
        {
            if (channel == null)
            {
                this._log.Error("The channel is null");
                throw new ArgumentNullException("channel");
            }

            if (currentPlatformName == null)
            {
                this._log.Error("The current platform name is null");
                throw new ArgumentNullException("currentPlatformName");
            }

            if (currentPlatformType == null)
            {
                this._log.Error("The current platform type is null");
                throw new ArgumentNullException("currentPlatformType");
            }

            if (maxAllowedPingResponseDelaySeconds < 1)
            {
                this._log.Error("The maximum allowed ping response delay must not be less than 1 second");
                throw new ArgumentOutOfRangeException("maxAllowedPingResponseDelaySeconds", "The maximum allowed ping response delay must not be less than 1 second");
            }

            if (channel.IsPingRequestRequired == false)
            {
                // Without ping requests the tolerated delay grows by 10 seconds, for example 5
                // becomes 15, and that value is both the timer period and the silence allowed
                // before disposal.
                maxAllowedPingResponseDelaySeconds += 10;
            }

            this._channel = channel;

            this._pingData = new PingData(string.Format("{0}{1}{2}", currentPlatformName, PlatformNameAndTypeDelimiter, currentPlatformType), maxAllowedPingResponseDelaySeconds);

            this.Sync.FinishInitialization();

            // Created stopped, with infinite due time and period, and armed only after the
            // tagged-data subscription below.
            this._pingTimer = new Timer(this.PingChannel, null, Timeout.Infinite, Timeout.Infinite);

            this._channel.SubscribeToTaggedDataReceived(this.ChannelTaggedDataReceived);

            // Locked and checked because a ping frame arriving after the subscription can already
            // have disposed the timer on a serial port. Due time 0 sends the first request at
            // once; the period is the delay in milliseconds, for example 15000.
            lock (this._pingTimer)
            {
                if (!this._pingTimerDisposed)
                {
                    this._pingTimer.Change(0, this._pingData.MaxAllowedPingResponseDelaySeconds * 1000);
                }
            }
        }

        public ConnectionType ConnectionType
        {
            get
            {
                return this._channel.ConnectionType;
            }
        }

        public bool IsPingRequestRequired
        {
            get
            {
                return this._channel.IsPingRequestRequired;
            }
        }

        public string Address
        {
            get
            {
                return this._channel.Address;
            }
        }

        /// <summary>
        /// Null until the first well-formed ping frame has been parsed.
        /// </summary>
        public string PlatformName
        {
            get
            {
                return this.Sync.ExecuteEnsuringNotDisposed(() => this._platformName);
            }
        }

        public string PlatformType
        {
            get
            {
                return this.Sync.ExecuteEnsuringNotDisposed(() => this._platformType);
            }
        }

        /// <summary>
        /// Neither read nor written in this class; ChannelManager sets it under its own lock so
        /// NamedChannelCreated is raised once per channel.
        /// </summary>
        public bool IsNameObtained { get; set; }

        public override string ToString()
        {
            // Uses ExecuteSynchronized rather than the not-disposed variant, since this method
            // also runs for logging inside HandleDisposing.
            var platformName = this.Sync.ExecuteSynchronized(() => this._platformName ?? "<NOT_SET>");
            return string.Format("#{0}# {1} NAMED CHANNEL to '{2}' over '{3}'", this._id, this.IsDisposed ? "DISPOSED" : "ALIVE", platformName, this._channel);
        }

        public void Send(string tag, byte[] data, int offset, int count)
        {
            this._channel.Send(tag, data, offset, count);
        }

        public void SubscribeToTaggedDataReceived(EventHandler<TaggedDataReceivedEventArgs> handler)
        {
            this._channel.SubscribeToTaggedDataReceived(handler);
        }

        public void SubscribeToNameObtained(EventHandler handler)
        {
            this.Sync.ExecuteEnsuringNotDisposed(() => { this.NameObtained += handler; });
        }

        /// <summary>
        /// The timer is disposed first, so it stops scheduling ticks before the tagged-data handler
        /// is detached.
        /// </summary>
        protected override void HandleDisposing()
        {
            this.DisposePingTimer();

            this._channel.TaggedDataReceived -= this.ChannelTaggedDataReceived;

            base.HandleDisposing();

            this._log.Trace("Named Channel '{0}' has been disposed", this);
        }

        /// <summary>
        /// Until a request has been sent successfully, each tick just sends one. Afterwards, a
        /// LastPingResponse earlier than LastPingRequest means no ping frame arrived since the last
        /// request, so the inner channel is disposed and nothing is sent. Otherwise a request is
        /// sent only if the channel requires it; if not, LastPingRequest is set to now so the next
        /// tick demands a fresh ping frame from the remote side. With a 15-second period, a request
        /// at 0 s and a frame at 7 s pass the check at 15 s.
        /// </summary>
        void PingChannel(object state)
        {
            this.Sync.EnsureInitialized();

            var raisePingRequest = true;

            if (this._pingData.FirstPingRequestSent)
            {
                if (this._pingData.LastPingResponse < this._pingData.LastPingRequest)
                {
                    this._log.Trace("No ping response received from the channel: '{0}'. Disposing...", this);
                    this._channel.Dispose();
                    raisePingRequest = false;
                }
                else
                {
                    try
                    {
                        raisePingRequest = IsPingRequestRequired;
                        if (raisePingRequest == false)
                        {
                            this._pingData.LastPingRequest = DateTime.Now;
                        }

                        this._log.Trace("The ping response has been successfully verified: '{0}'", this);
                    }
                    catch (ObjectDisposedException)
                    {
                        // If reading IsPingRequestRequired throws ObjectDisposedException, this
                        // tick sends nothing.
                        raisePingRequest = false;
                    }
                }
            }

            if (raisePingRequest)
            {
                this.SendPingRequest();
            }
        }

        /// <summary>
        /// The timestamps change only after Send returns, and failures are logged and swallowed; if
        /// the first request fails, FirstPingRequestSent stays false and the next tick tries again
        /// instead of disposing.
        /// </summary>
        void SendPingRequest()
        {
            try
            {
                this._log.Trace("Sending a ping request to the channel: {0}", this);

                // NOTE: we cannot simply "Send" the platform name and type, because the data might be encrypted 
                // in the underlying connection and on the receiving side the tag wouldn't properly be identified
                var data = Encoding.Unicode.GetBytes(this._pingData.CurrentPlatformNameAndType);
                this._channel.Send(PingRequestTag, data, 0, data.Length);

                this._pingData.LastPingRequest = DateTime.Now;
                this._pingData.FirstPingRequestSent = true;
            }
            catch (Exception ex)
            {
                this._log.Trace("An exception is caught while sending a ping request to the channel: {0}", ex);
            }
        }

        /// <summary>
        /// Answers a request with this platform's own name and type; failures are logged and
        /// swallowed, and no timestamps change.
        /// </summary>
        void SendPingResponse()
        {
            try
            {
                this._log.Trace("Sending a ping response to the channel: {0}", this);

                // NOTE: we cannot simply "Send" the platform name and type, because the data might be encrypted 
                // in the underlying connection and on the receiving side the tag wouldn't properly be identified
                var data = Encoding.Unicode.GetBytes(this._pingData.CurrentPlatformNameAndType);
                this._channel.Send(PingResponseTag, data, 0, data.Length);
            }
            catch (Exception ex)
            {
                this._log.Trace("An exception is caught while sending a ping response to the channel: {0}", ex);
            }
        }

        void ChannelTaggedDataReceived(object sender, TaggedDataReceivedEventArgs e)
        {
            this.Sync.EnsureInitialized();

            if (e.Tag.CmpCase(PingRequestTag) || e.Tag.CmpCase(PingResponseTag))
            {
                if (e.Tag.CmpCase(PingRequestTag))
                {
                    // A request is answered first; both requests and responses then count as a
                    // sign of life.
                    this.SendPingResponse();
                }

                // Either tag updates LastPingResponse, so a remote side that only sends requests
                // still keeps the channel alive.
                this._pingData.LastPingResponse = DateTime.Now;

                var raiseEvent = false;

                this.Sync.ExecuteSynchronized(() =>
                    {
                        // ensure the name hasn't been assigned yet 
                        if (this.IsDisposed || this._platformName != null)
                        {
                            return;
                        }

                        // NOTE: we cannot simply extract the ping request attached data, because the  
                        // data might be encrypted in the underlying connection and the offset and 
                        // count wouldn't point to the data
                        var nameAndType = Encoding.Unicode.GetString(e.Data, e.Offset, e.Count);
                        // Splitting "Host1;Pc" gives name "Host1" and type "Pc", and any parts
                        // after the second are ignored; with fewer than two parts the name stays
                        // null, so a later ping frame gets another chance.
                        var parts = nameAndType.Split(PlatformNameAndTypeDelimiter);
                        if (parts.Length < 2)
                        {
                            this._log.Warn("The received platform name and type are malformed: '{0}'", this);
                            return;
                        }

                        this._platformName = parts[0];
                        this._platformType = parts[1];

                        this._log.Trace("The platform name obtained: '{0}'", this);

                        raiseEvent = true;
                    });

                // NameObtained is raised after the lock is released, and at most once per instance
                // because the name is assigned only once.
                if (raiseEvent)
                {
                    this.OnNameAssigned();

                    // NOTE: to spare resources we disable the ping timer after the name has been obtained 
                    // and the connection type is serial, since we rely on remote endpoint's disconnection 
                    // event (we don't want to wait for the name obtained event)
                    if (this.ConnectionType == ConnectionType.MsComSerialPort || 
                        this.ConnectionType == ConnectionType.WindowsCeSerialPort)
                    {
                        this.DisposePingTimer();
                    }
                }
            }
            else
            {
                // NOTE: the ping timer should only be reset when a tagged data is received BUT 
                // the ping or name obtained tags are excluded

                var lockTaken = false;
                // The timer is read into a local and locked in the lockTaken form, so Exit runs
                // only if Enter succeeded.
                var tmpPingTimer = this._pingTimer;

                try
                {
                    Monitor.Enter(tmpPingTimer, ref lockTaken);
                    if (!this._pingTimerDisposed)
                    {
                        // Due time and period both equal the delay, so the next tick comes a full
                        // delay after this data, for example 15 seconds later, rather than on the
                        // old schedule.
                        this._pingTimer.Change(this._pingData.MaxAllowedPingResponseDelaySeconds * 1000, this._pingData.MaxAllowedPingResponseDelaySeconds * 1000);
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(tmpPingTimer);
                    }
                }
            }
        }

        /// <summary>
        /// Disposes and flags the timer under the same lock used around every Change; it is reached
        /// from the serial-port branch and from HandleDisposing, so it can run twice for one
        /// instance.
        /// </summary>
        void DisposePingTimer()
        {
            var lockTaken = false;
            var tmpPingTimer = this._pingTimer;

            try
            {
                Monitor.Enter(tmpPingTimer, ref lockTaken);
                this._pingTimer.Dispose();
                this._pingTimerDisposed = true;
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(tmpPingTimer);
                }
            }
        }

        void OnNameAssigned()
        {
            // The local copy keeps an unsubscribe between the null check and the call from leaving
            // the delegate null.
            var handler = this.NameObtained;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
