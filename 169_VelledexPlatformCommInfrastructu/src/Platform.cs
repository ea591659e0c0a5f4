/*
 * Represents one remote platform that owns a set of channels and a shared request pool, queuing
 * outgoing tagged data and relaying incoming tagged data from its channels. Callers add channels
 * with UseChannel, which checks the platform name and a channel limit, subscribes to the channel's
 * data and disposal events, and starts a background feeder thread for that channel.
 * EnqueueSendRequest only checks that some live channel can carry the required connection type
 * before putting a request into the pool; feeder threads wait on the pool's signal and let the
 * selection logic pick what each channel sends. Most state is read and changed through Sync, and
 * losing the last channel, or validating with none, disposes the whole platform.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using Velledex.Dragon.LibSystemMX.Interfaces;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.Dragon.Utility.Settings;
using Velledex.PlatformComm.Infrastructure.Connectivity.Channels;
using Velledex.PlatformComm.Infrastructure.Connectivity.Connections;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Platforms
{
    public sealed class Platform : CompositeResource, IPlatform
    {
        private const int MaxChannelsCountDefault = 10;
        /// <summary>
        /// Each instance takes the next value of the static counter atomically, so ids stay
        /// distinct across threads; the id is used only in ToString.
        /// </summary>
        private readonly int _id = Interlocked.Increment(ref _nextId);
        private readonly ILog _log = LogManager.Logger;
        private readonly DisposableResourceCollection<IChannel> _channels = new DisposableResourceCollection<IChannel>();
        private readonly Dictionary<string, string[]> _neighbours = new Dictionary<string, string[]>();

        /// <summary>
        /// Filled lazily by GetMaxChannelsCount; null means the limit has not been read yet.
        /// </summary>
        private int? _maxChannelsCount = null;
        private bool _maxChannelCountHasBeenDetermined = false;

        private readonly IRequestSelectionLogic _requestSelectionLogic = new ExactThenAnyChannelTypeMatchRequestSelectionLogic();
        private readonly string _name;
        private readonly PlatformType _type;
        private readonly IRequestPool _requestPool;
        /// <summary>
        /// Number of feeder threads currently running, raised and lowered through Sync by
        /// FeedChannelUntilDisposed and read by AllSpawnedThreadsExited.
        /// </summary>
        private int _threadsCounter;
        private static int _nextId;

        internal Platform( string name, PlatformType type, IRequestPool requestPool ) : base( requestPool )
        {
            if ( name == null )
            {
                _log.Error( "The remote platform name is null" );
                throw new ArgumentNullException( "name" );
            }
            if ( requestPool == null )
            {
                _log.Error( "The request pool is null" );
                throw new ArgumentNullException( "requestPool" );
            }
            if ( type == PlatformType.None )
            {
                _log.Error( "The remote platform type is None" );
                throw new ArgumentException( "type" );
            }

            _name = name;
            _type = type;
            _requestPool = requestPool;

            // Reached only after every argument check has passed and all fields are assigned.
            Sync.FinishInitialization();
        }

        public string Name
        {
            get
            {
                return Sync.ExecuteEnsuringNotDisposed( () => _name );
            }
        }

        public PlatformType Type
        {
            get
            {
                return Sync.ExecuteEnsuringNotDisposed( () => _type );
            }
        }

        public IEnumerable<ConnectionType> AvailableConnectionTypes
        {
            get
            {
                // The channel list is copied under Sync and each channel is read outside it; a
                // channel disposed in between yields None and is filtered out, and the Select is
                // deferred, so each enumeration reads the channels again.
                var channels = Sync.ExecuteEnsuringNotDisposed( () => _channels.ToList() );

                return channels.Select( c =>
                    {
                        try
                        {
                            return c.ConnectionType;
                        } 
                        catch ( ObjectDisposedException ) 
                        {
                            return ConnectionType.None;
                        }
                    } ).Where( ct => ct != ConnectionType.None );
            }
        }

        public IEnumerable<string> Neighbours
        {
            get
            {
                // Returns a new list of the keys, so callers do not enumerate the dictionary that
                // the Load methods clear and refill.
                return Sync.ExecuteEnsuringNotDisposed( () => _neighbours.Keys.ToList() );
            }
        }

        public Dictionary<string, string[]> NeighboursEx
        {
            get
            {
                // The dictionary is copied, but the string arrays in it are the same ones that are
                // stored.
                return Sync.ExecuteEnsuringNotDisposed( () =>
                    _neighbours.ToDictionary( kvp => kvp.Key, kvp => kvp.Value ) );
            }
        }

        public IEnumerable<string> Addresses
        {
            get
            {
                // Same snapshot approach as AvailableConnectionTypes; a disposed channel
                // contributes null, which is dropped.
                var channels = Sync.ExecuteEnsuringNotDisposed( () => _channels.ToList() );

                return channels.Select( c =>
                    {
                        try
                        {
                            return c.Address;
                        }
                        catch ( ObjectDisposedException )
                        {
                            return null;
                        }
                    } ).Where( a => a != null );
            }
        }

        public event EventHandler<TaggedDataReceivedEventArgs> TaggedDataReceived;

        public bool AllSpawnedThreadsExited
        {
            get
            {
                // True when no feeder thread is between its increment and its decrement of
                // _threadsCounter.
                return Sync.ExecuteSynchronized( () => _threadsCounter == 0 );
            }
        }

        /// <summary>
        /// Set to true by the first feeder thread that finishes and never reset in this class.
        /// </summary>
        public bool SpawnedThreadExited
        {
            get;
            private set;
        }

        public bool IsReported
        {
            get;
            set;
        }

        public override string ToString()
        {
            return string.Format( "#{0}# {1} PLATFORM '{2}'", _id, IsDisposed ? "DISPOSED" : "ALIVE", _name );
        }

        public SendRequest EnqueueSendRequest(string tag, byte[] data, ConnectionType requiredConnectionType)
        {
            return EnqueueSendRequest(tag, data, 0, data.Length, requiredConnectionType);
        }

        public SendRequest EnqueueSendRequest(string tag, byte[] data, int offset, int count, ConnectionType requiredConnectionType)
        {
            _log.Trace( "Enqueueing a send request to the platform" );

            if ( tag == null )
            {
                _log.Error( "The tag is null" );
                throw new ArgumentNullException( "tag" );
            }

            if ( data == null )
            {
                _log.Error( "The data is null" );
                throw new ArgumentNullException( "data" );
            }

            if ( requiredConnectionType == ConnectionType.None )
            {
                _log.Error( "The required connection type is None" );
                throw new ArgumentException( "The required connection type is None", "requiredConnectionType" );
            }

            _log.Trace( "Tag: {0}; data length: {1}", tag, data.Length );

            // Materialised once so the check below works on a single snapshot.
            var availableConnectionTypes = AvailableConnectionTypes.ToList();

            // ConnectionType is combined as flags: the request is accepted if any live channel
            // shares at least one flag with the required type. For example, if two flags are
            // required and one channel has either of them, the AND is not None and the request is
            // queued; if every channel has neither, every AND is None and this throws.
            if ( availableConnectionTypes.All( ct => ( requiredConnectionType & ct ) == ConnectionType.None ) )
            {
                var msg = string.Format( "No suitable channel is found to send a request: {0}. "
                    + "Platform: {1}", requiredConnectionType, this );
                _log.Debug( msg );
                throw new InvalidOperationException( msg );
            }

            // The request is only queued here; a feeder thread sends it later, and the returned
            // object is the caller's handle to it.
            var request = new SendRequest( tag, data, offset, count, requiredConnectionType );
            _requestPool.Put( request );

            _log.Trace( "A send request has been enqueued: {0:B}", request.Id );

            return request;
        }

        public void SubscribeToTaggedDataReceived( EventHandler<TaggedDataReceivedEventArgs> handler )
        {
            // After disposal this throws instead of adding the handler.
            Sync.ExecuteEnsuringNotDisposed( () => TaggedDataReceived += handler );
        }

        public void UseChannel( INamedChannel namedChannel )
        {
            _log.Trace( "Adding a named channel: {0}", namedChannel );

            if ( namedChannel == null )
            {
                _log.Error( "The named channel is null" );
                throw new ArgumentNullException( "namedChannel" );
            }

            // A channel may only join the platform whose name it carries, as compared by Cmp.
            if ( !namedChannel.PlatformName.Cmp(_name ) )
            {
                var msg = string.Format( "Cannot add a channel with name '{0}' into a platform with name '{1}'",
                    namedChannel.PlatformName, _name );
                _log.Error( msg );
                throw new ArgumentException( msg, "namedChannel" );
            }

            Sync.ExecuteEnsuringNotDisposed( () =>
            {
                // The limit check and the Add run inside the same Sync call. With the default
                // limit of 10, a platform already holding 10 channels rejects the 11th; the
                // rejected channel is disposed on a thread-pool thread and the caller gets an
                // InvalidOperationException.
                if ( _channels.Count >= GetMaxChannelsCount() )
                {
                    var msg = string.Format( "The Maximum number of channels for platform '{0}' is reached", _name );
                    _log.Error( msg );
                    ThreadPool.QueueUserWorkItem( (s) => namedChannel.Dispose() );
                    throw new InvalidOperationException( msg );
                }
                _channels.Add( namedChannel );
            } );

            try
            {
                // Subscribing happens after the Add, so a channel found disposed here is removed
                // again through ChannelDisposed, which also disposes the platform if it was the
                // last channel, and the exception is rethrown to the caller.
                namedChannel.SubscribeToTaggedDataReceived( ChannelTaggedDataReceived );
                namedChannel.SubscribeToDisposed( ChannelDisposed );
            }
            catch ( ObjectDisposedException e )
            {
                ChannelDisposed( namedChannel, EventArgs.Empty );
                _log.Trace( "Failed to add named channel '{0}' into platform '{1}': {2}",
                    namedChannel, this, e );
                throw;
            }

            var threadName = string.Format( "FEEDER of '{0}'", namedChannel );

            // One feeder thread per channel; as a background thread it does not keep the process
            // alive.
            var t = new Thread(FeedChannelUntilDisposed) { IsBackground = true, Name = threadName };
            t.Start(namedChannel);

            _log.Trace( "Named channel '{0}' is now being used by platform '{1}'", namedChannel, this );
        }

        /// <summary>
        /// Reads the limit from settings on the first call; on any read failure it logs a warning
        /// and falls back to MaxChannelsCountDefault. After the first call the field is never null,
        /// so later calls return the cached value without touching settings.
        /// </summary>
        private int GetMaxChannelsCount()
        {
            try
            {
                if ( _maxChannelsCount == null )
                {
                    using ( var s = new RegistrySettings( RegistrySettings.RootPath + "\\0005D4DF-695D-0777-BD0D-967C4D8B6976", false ) )
                    {
                        _maxChannelsCount = s.ReadValue( "Platform", "MaxChannelsCount", MaxChannelsCountDefault );
                    }
                }
            }
            catch ( Exception )
            {
                _log.Warn( "Problem reading Platform/MaxChannelsCount from the registry... defaulting to {0}", MaxChannelsCountDefault );
            }

            if (_maxChannelsCount == null)
            {
                _maxChannelsCount = MaxChannelsCountDefault;
            }
            return (Int32)_maxChannelsCount;
        }

        /// <summary>
        /// Replaces rather than merges the neighbour set, giving each name an empty array. A
        /// duplicate name makes Dictionary.Add throw partway, leaving only the names added before
        /// it.
        /// </summary>
        public void LoadNeighbours(IEnumerable<string> neighbours)
        {
            Sync.ExecuteEnsuringNotDisposed(() =>
                                                {
                                                    _neighbours.Clear();
                                                    neighbours.ToList().ForEach(n => _neighbours.Add(n, new string[0]));
                                                });
        }

        /// <summary>
        /// Like LoadNeighbours, but each neighbour keeps the array it was given, stored by
        /// reference.
        /// </summary>
        public void LoadNeighboursEx( Dictionary<string, string[]> neighbours )
        {
            Sync.ExecuteEnsuringNotDisposed( () =>
                {
                    _neighbours.Clear();
                    neighbours.ToList().ForEach( n => _neighbours.Add( n.Key, n.Value ) );
                } );
        }

        /// <summary>
        /// A platform with no channels requests its own disposal and reports the failure to the
        /// caller.
        /// </summary>
        public void ValidateChannels()
        {
            bool throwException = false;

            Sync.ExecuteEnsuringNotDisposed( () =>
            {
                if ( _channels.Count == 0 )
                {
                    _log.Trace( "Channel validation failed: platform '{0}' has no channels. Disposing the whole platform...", _name );
                    Sync.RequestDisposing();
                    throwException = true;
                }
            } );

            if ( throwException )
            {
                // The empty action is run only for the not-disposed check, which turns the
                // disposal requested above into the error the caller sees.
                Sync.ExecuteEnsuringNotDisposed( () => { } );
            }
        }

        internal int GetConsumedMemory()
        {
            // Reports the total size of requests held by the pool.
            return _requestPool.GetRequestsSize();
        }

        protected override void HandleDisposing()
        {
            // Channels are released before the neighbour list and before the base class completes
            // its disposal.
            _channels.Dispose();

            _neighbours.Clear();

            base.HandleDisposing();

            _log.Trace( "Platform '{0}' has been disposed", this );
        }

        private void FeedChannelUntilDisposed( object state )
        {
            // Counts this thread as running before the loop; the matching decrement is after it.
            Sync.ExecuteSynchronized( () => _threadsCounter++ );

            var ch = (IChannel)state;
            // Runs until the platform or this thread's own channel is disposed; an
            // ObjectDisposedException inside the body also ends the loop, while any other
            // exception is swallowed and the loop waits again.
            while ( !IsDisposed && !ch.IsDisposed)
            {
                try
                {
                    // Blocks until the pool signals that a request is available.
                    _requestPool.RequestAvailable.WaitOne();

                    // Joins, as flags, the connection types of the channels whose type value is
                    // lower than this channel's own; this channel itself never qualifies. For
                    // example, with channel values 1, 2 and 4 and this channel at 2, only 1 is
                    // added, giving 1.
                    var joinedRequiredConnectionTypes = ConnectionType.None;
                    var channels = Sync.ExecuteEnsuringNotDisposed( () => _channels.ToList() );
                    foreach ( var c in channels )
                    {
                        try
                        {
                            var connectionType = c.ConnectionType;
                            if ( connectionType < ch.ConnectionType )
                            {
                                joinedRequiredConnectionTypes |= connectionType;
                            }
                        } 
                        catch ( ObjectDisposedException ) { }
                    }

                    // The selection logic gets this channel, the pool and the joined types; a null
                    // result means nothing is sent and the loop waits again.
                    var request = _requestSelectionLogic.SelectRequest(ch, _requestPool, joinedRequiredConnectionTypes );

                    if ( request != null )
                    {
                        ch.Send(request.Tag, request.Data, request.Offset, request.Count);
                    }
                } 
                catch (ObjectDisposedException)
                {
                    break;
                } 
                catch { }
            }

            // SpawnedThreadExited is set after the counter drops, so it can be true while other
            // feeder threads are still running.
            Sync.ExecuteSynchronized( () => _threadsCounter-- );
            SpawnedThreadExited = true;
        }

        private void ChannelTaggedDataReceived( object sender, TaggedDataReceivedEventArgs e )
        {
            // The delegate is copied to a local so the null check and the call see the same value
            // even if handlers change concurrently; the event is re-raised with the platform as
            // sender.
            var handler = TaggedDataReceived;
            if ( handler != null )
            {
                handler( this, e );
            }
        }

        private void ChannelDisposed( object sender, EventArgs e )
        {
            // Unsubscribing first means the disposed channel no longer calls back into this
            // platform.
            var channel = (IChannel)sender;
            channel.TaggedDataReceived -= ChannelTaggedDataReceived;
            channel.Disposed -= ChannelDisposed;

            Sync.ExecuteSynchronized( () =>
            {
                // Once the platform itself is disposed, the channel collection is left as it is.
                if ( IsDisposed )
                {
                    return;
                }

                _channels.Remove( channel );

                // Losing the last channel disposes the whole platform.
                if ( _channels.Count == 0 )
                {
                    _log.Trace( "The last channel of platform '{0}' has been disposed. Disposing the whole platform...", _name );
                    Sync.RequestDisposing();
                }
            } );
        }
    }
}
