/*
 * Frames tagged payloads for one connection and unframes them on receipt. Each frame is a 32-bit
 * tag byte count, the tag in UTF-16, a 32-bit payload byte count, then the payload. Send builds
 * that header either in a new buffer or in spare bytes just ahead of the caller's payload, then
 * hands the frame to the connection. Bytes arriving from the connection are parsed back into a tag
 * and a payload position and raised as TaggedDataReceived, pointing into the received array rather
 * than copying it. Disposal detaches the receive handler from the connection.
 */
using System;
using System.IO;
using System.Text;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Infrastructure.Connectivity.Connections;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Channels
{
    public sealed class Channel : CompositeResource, IChannel
    {
        public event EventHandler<TaggedDataReceivedEventArgs> TaggedDataReceived;

        readonly ILog _log = LogManager.Logger;

        readonly IConnection _connection;

        internal Channel(IConnection connection)
            : base(connection)
        {
            if (connection == null)
            {
                this._log.Error("The connection is null");
                throw new ArgumentNullException("connection");
            }

            this._connection = connection;

            // Initialization is marked finished before the byte subscription is made, so bytes
            // delivered right after subscribing reach a handler whose first step,
            // Sync.EnsureInitialized, sees _connection already assigned.
            this.Sync.FinishInitialization();

            this._connection.SubscribeToBytesReceived(this.ConnectionBytesReceived);
        }

        public ConnectionType ConnectionType
        {
            get
            {
                return this._connection.ConnectionType;
            }
        }

        public bool IsPingRequestRequired
        {
            get
            {
                return this._connection.IsPingRequestRequired;
            }
        }

        public string Address
        {
            get
            {
                return this._connection.Address;
            }
        }

        public override string ToString()
        {
            return string.Format("{0} CHANNEL over '{1}'", this.IsDisposed ? "DISPOSED" : "ALIVE", this._connection);
        }

        /// <summary>
        /// Sends one frame; offset and count must describe a range inside data, and when offset
        /// leaves room for the header, the bytes just before offset are overwritten by it.
        /// </summary>
        public void Send(string tag, byte[] data, int offset, int count)
        {
            this._log.Trace("Sending tagged data");

            if (tag == null)
            {
                this._log.Error("The tag is null");
                throw new ArgumentNullException("tag");
             }

            if (data == null)
            {
                this._log.Error("The data is null");
                throw new ArgumentNullException("data");
            }

            this._log.Trace("Tag: {0}; data length: {1}", tag, count);

            // Encoding.Unicode uses two bytes per UTF-16 code unit, so a tag such as "PINGREQUEST"
            // takes 22 bytes and gives a frameSize of 30.
            var tagBytes = Encoding.Unicode.GetBytes(tag);

            // part1: tag length; part2: tag; part 3: data length
            var frameSize = sizeof(Int32) + tagBytes.Length + sizeof(Int32);

            // we should not use the free bytes of the incoming buffer
            if (frameSize > offset)
            {
                // The header does not fit before offset, so header and payload are copied into a
                // fresh stream; for example a 4-byte tag gives frameSize 12, so any offset below
                // 12 takes this path, including offset 0.
                using (var stream = new MemoryStream())
                {
                    using (var writer = new BinaryWriter(stream))
                    {
                        writer.Write(tagBytes.Length);
                        writer.Write(tagBytes);

                        writer.Write(count);
                        writer.Write(data, offset, count);

                        // GetBuffer returns the stream's internal array, which can be longer than
                        // what was written, so the send length comes from stream.Length; the send
                        // happens before the writer and stream are disposed.
                        this._connection.Send(stream.GetBuffer(), 0, (int)stream.Length);
                    }
                }
            }
            else
            {
                // There is room before offset, so the header is written into data directly ahead
                // of the payload and nothing is copied; with frameSize 12 and offset 16, newOffset
                // is 4, the header fills bytes 4 to 15, and 12 + count bytes are sent from index
                // 4.
                var newOffset = offset - frameSize;
                var position = newOffset;

                // Same layout as the stream branch: tag byte count, tag bytes, then payload count,
                // ending exactly at the original offset.
                Buffer.BlockCopy(BitConverter.GetBytes(tagBytes.Length), 0, data, position, sizeof(Int32));
                position += sizeof(Int32);

                Buffer.BlockCopy(tagBytes, 0, data, position, tagBytes.Length);
                position += tagBytes.Length;

                Buffer.BlockCopy(BitConverter.GetBytes(count), 0, data, position, sizeof(Int32));

                this._connection.Send(data, newOffset, frameSize + count);
            }

            this._log.Trace("The tagged data has been sent");
        }

        /// <summary>
        /// NamedChannel subscribes here for its own ping handling and also forwards its callers'
        /// subscriptions here, all through Sync.ExecuteEnsuringNotDisposed rather than the event
        /// directly.
        /// </summary>
        public void SubscribeToTaggedDataReceived(EventHandler<TaggedDataReceivedEventArgs> handler)
        {
            this.Sync.ExecuteEnsuringNotDisposed(() => { this.TaggedDataReceived += handler; });
        }

        /// <summary>
        /// Reads one frame starting at index 0 of e.Bytes; any bytes after the payload are ignored.
        /// Both lengths are checked against the bytes still unread, so a negative or oversized
        /// value drops the frame with a warning instead of reading past the array.
        /// </summary>
        void ConnectionBytesReceived(object sender, BytesReceivedEventArgs e)
        {
            this.Sync.EnsureInitialized();

            try
            {
                using (var stream = new MemoryStream(e.Bytes))
                {
                    using (var reader = new BinaryReader(stream))
                    {
                        int tagLength = reader.ReadInt32();
                        // For example, a 40-byte array leaves 36 bytes unread after the first
                        // Int32, so a tag length of 22 passes while 50 is rejected.
                        if (tagLength < 0 || tagLength > stream.Length - stream.Position)
                        {
                            this._log.Warn("The received tag length is out of range: {0}", tagLength);
                            return;
                        }

                        var tagBytes = reader.ReadBytes(tagLength);
                        int count = reader.ReadInt32();
                        if (count < 0 || count > stream.Length - stream.Position)
                        {
                            this._log.Warn("The received data length is out of range: {0}", count);
                            return;
                        }

                        var tag = Encoding.Unicode.GetString(tagBytes, 0, tagBytes.Length);

                        this._log.Trace("Tagged data has been received: tag: {0}; data length: {1}", tag, count);

                        // The event args reuse e.Bytes with the payload offset 4 + tagLength + 4,
                        // so handlers read the payload in place; for a 22-byte tag the payload
                        // starts at index 30.
                        this.OnTaggedDataReceivedReceived(new TaggedDataReceivedEventArgs(tag, e.Bytes, sizeof(Int32) + tagLength + sizeof(Int32), count));
                    }
                }
            }
            catch (ObjectDisposedException)
            {
                // during receiving of data the underlying stream has been sent to disposal - ignore
            }
            catch (Exception ex)
            {
                // Any other failure, such as an array shorter than four bytes making ReadInt32
                // throw EndOfStreamException, is logged and the bytes dropped, so nothing
                // propagates to the connection's event raiser.
                this._log.Warn("An exception is caught while decoding received bytes: {0}", ex);
            }
        }

        /// <summary>
        /// The delegate is copied to a local before the null check, so an unsubscribe on another
        /// thread between the check and the call cannot leave it null.
        /// </summary>
        void OnTaggedDataReceivedReceived(TaggedDataReceivedEventArgs e)
        {
            var handler = this.TaggedDataReceived;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Detaches from the connection before base disposal, so the connection stops calling this
        /// handler for a disposed channel.
        /// </summary>
        protected override void HandleDisposing()
        {
            this._connection.BytesReceived -= this.ConnectionBytesReceived;

            base.HandleDisposing();
        }
    }
}
