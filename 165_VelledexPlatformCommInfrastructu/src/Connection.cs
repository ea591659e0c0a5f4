/*
 * Frames the byte stream of a concrete transport. Send puts a preamble and a 4-byte length, in
 * BitConverter's byte order, in front of each payload. Subclasses pass raw reads to
 * AddDataToHandling; IncomingDataProcessor hands each one to HandleRecievedBytes, which rebuilds
 * packets across read boundaries using a PacketHeaderFinder and a two-state machine. A reset
 * sequence, bare or framed, drops partial data and earlier completed packets. Completed packets
 * are raised through BytesReceived after the incoming lock is released. Sending and the public
 * properties lock SynchronizationObject, while receiving uses _incomingSyncObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
    public abstract class Connection : DisposableResourceBase, IConnection
    {
        protected Connection()
        {
            _incomingDataProcessor = new IncomingDataProcessor(this);
            TypeOfConnection = ConnectionType.None;
            IsPingRequestRequired = false;
            // Length of a framed reset sequence: 6 preamble bytes + 4 length bytes + 3 reset bytes
            // = 13.
            _startBytesCount = Preamble.Length + 4 + ResetBytes.Length;
        }

        /// <summary>
        /// Sends the reset sequence framed like any payload; LogError stays silent while this send
        /// runs.
        /// </summary>
        protected void Initialize()
        {
            try
            {
                _isInitializing = true;
                Send(ResetBytes, 0, ResetBytes.Length);
            }
            finally
            {
                _isInitializing = false;
            }
        }

        #region IConnection Members

        public ConnectionType ConnectionType
        {
            get
            {
                lock (SynchronizationObject)
                {
                    if (IsDisposedFlag)
                        throw new ObjectDisposedException(ToString());

                    return TypeOfConnection;
                }
            }
        }

        public bool IsPingRequestRequired { get; protected set; }

        public string Address
        {
            get
            {
                lock (SynchronizationObject)
                {
                    if (IsDisposedFlag)
                        throw new ObjectDisposedException(ToString());

                    return ConnectionAddress;
                }
            }
        }

        public event EventHandler<BytesReceivedEventArgs> BytesReceived;

        public void Send(byte[] bytes, int offset, int count)
        {
            if (bytes == null)
                throw new ArgumentNullException("bytes");
            // Holding the lock across both SendInternal calls keeps another thread's frame from
            // landing between a header and its payload.
            lock (SynchronizationObject)
            {
                if (IsDisposedFlag)
                    throw new ObjectDisposedException(ToString());

                byte[] buf;
                // Payloads under 1014 bytes, or exactly 1536, are copied together with the header
                // into one buffer and go out in one SendInternal call; for example, a count of 100
                // gives a 110-byte buffer. Other sizes go out as the header and then the payload,
                // without copying the payload.
                if (count < 1014 || count == 1536)
                {
                    buf = new byte[Preamble.Length + 4 + count];
                    Buffer.BlockCopy(Preamble, 0, buf, 0, Preamble.Length);
                    // The length field counts only the payload, not the header.
                    Buffer.BlockCopy(BitConverter.GetBytes(count), 0, buf, Preamble.Length, 4);
                    Buffer.BlockCopy(bytes, offset, buf, Preamble.Length + 4, count);
                    SendInternal(buf, 0, buf.Length);
                }
                else
                {
                    buf = new byte[Preamble.Length + 4];
                    Buffer.BlockCopy(Preamble, 0, buf, 0, Preamble.Length);
                    Buffer.BlockCopy(BitConverter.GetBytes(count), 0, buf, Preamble.Length, 4);
                    SendInternal(buf, 0, buf.Length);
                    SendInternal(bytes, offset, count);
                }

                Log.Trace("SEND:{0}", count);
            }
        }

        public void SubscribeToBytesReceived(EventHandler<BytesReceivedEventArgs> handler)
        {
            // Sleeps before taking the lock, so the delay doesn't block senders.
            Thread.Sleep(Debug.SubscriptionDelay);
            lock (SynchronizationObject)
            {
                if (IsDisposedFlag)
                    throw new ObjectDisposedException(ToString());
                BytesReceived += handler;
            }
        }

        #endregion

        protected override void HandleDisposing()
        {
            lock (SynchronizationObject)
            {
                // From here on Send, Address, ConnectionType and SubscribeToBytesReceived throw
                // ObjectDisposedException, and LogError stays silent.
                IsDisposedFlag = true;
                Log.Trace("Connection '{0}' has been disposed", ToString());
            }
        }

        #region imlp.

        private static readonly byte[] Preamble = { 0xFF, 0xFF, 0x01, 0x02, 0x03, 0xFF };

        /// <summary>
        /// Called by IncomingDataProcessor for each queued chunk. Packets are collected under
        /// _incomingSyncObject and raised only after the lock is released.
        /// </summary>
        internal void HandleRecievedBytes(byte[] bytes)
        {
            var completedPackets = new List<byte[]>();
            lock (_incomingSyncObject)
            {
                // A chunk that is a reset sequence, or that ends with one, switches back to
                // WaitPreamble and is dropped whole; any partial packet is abandoned.
                if (CheckForResetBytesEx(bytes))
                {
                    _state = ConnectionState.WaitPreamble;
                    return;
                }

                for (int i = 0; i < bytes.Length; i++)
                {
                    if (_state == ConnectionState.WaitPreamble)
                    {
                        // While waiting for a header, each byte slides through the finder's
                        // window; when a full header appears, the buffer for its length is
                        // allocated.
                        _header.Add(bytes[i]);
                        if (_header.IsHeader)
                        {
                            PrepareToWaitData();
                        }

                        continue;
                    }

                    if (_state != ConnectionState.WaitData)
                    {
                        continue;
                    }

                    // If a chunk in WaitData begins with a complete header, a new packet starts
                    // there and the partial one is dropped; i skips the 10 header bytes.
                    if (i == 0 && _header.TryFill(bytes))
                    {
                        PrepareToWaitData();
                        i += Preamble.Length + 4;
                    }

                    // Copies what both the chunk and the packet's remainder allow: 100 bytes still
                    // needed and 60 left in the chunk copies 60. i advances by needbytes - 1
                    // because the loop adds the last 1.
                    int needbytes = Math.Min(_incomingBuffer.Length - _incomingBufferIndex, bytes.Length - i);

                    Buffer.BlockCopy(bytes, i, _incomingBuffer, _incomingBufferIndex, needbytes);
                    i += needbytes - 1;
                    _incomingBufferIndex += needbytes;
                    if (_incomingBuffer.Length == _incomingBufferIndex)
                    {
                        completedPackets.Add(_incomingBuffer);
                        _incomingBuffer = null;
                        _state = ConnectionState.WaitPreamble;
                    }
                }
            }

            // A completed packet whose content is a reset sequence removes itself and every packet
            // before it, and the scan starts again at index 0; for example, packets A, reset, B
            // leave only B.
            for (int index = 0; index < completedPackets.Count; index++)
            {
                var buf = completedPackets[index];
                if (CheckForResetBytes(buf))
                {
                    completedPackets.RemoveRange(0, index + 1);
                    index = -1;
                }
            }

            foreach (var buf in completedPackets)
            {
                NotifyBytesRecieved(buf);
            }
        }

        private void PrepareToWaitData()
        {
            // Lengths above 16777215 (2^24 - 1) throw, and the exception leaves
            // HandleRecievedBytes.
            if (_header.PacketLength > 16777215)
            {
                string msg = String.Format("Packet length = {0} is soo big", _header.PacketLength);
                Log.Debug(msg);
                throw new InvalidOperationException(msg);
            }

            _incomingBuffer = new byte[_header.PacketLength];
            _incomingBufferIndex = 0;
            // Clearing the window keeps the header bytes just used from being matched again.
            _header.Reset();
            _state = ConnectionState.WaitData;
        }

        /// <summary>
        /// Returns true when the whole chunk should be dropped, that is when it is a reset or ends
        /// with one. A chunk that starts with a reset first feeds a bare reset back through
        /// HandleRecievedBytes to reset the state; the monitor is re-entrant, so that works under
        /// the held lock. It then returns false, so the chunk is parsed normally.
        /// </summary>
        private bool CheckForResetBytesEx(byte[] bytes)
        {
            if (CheckForResetBytes(bytes))
                return true;

            if (CheckForOnlyResetBytes(bytes, 0) || CheckForPreamblesAndResetBytes(bytes, 0))
            {
                HandleRecievedBytes(ResetBytes);
                return false;
            }

            if (CheckForOnlyResetBytes(bytes, bytes.Length - ResetBytes.Length) ||
                CheckForPreamblesAndResetBytes(bytes, bytes.Length - _startBytesCount))
                return true;

            return false;
        }

        private bool CheckForResetBytes(byte[] bytes)
        {
            if (bytes.Length == ResetBytes.Length)
                return CheckForOnlyResetBytes(bytes, 0);

            if (bytes.Length == _startBytesCount)
                return CheckForPreamblesAndResetBytes(bytes, 0);

            return false;
        }

        /// <summary>
        /// Matches only when the reset bytes run exactly from offset to the end of the array. A
        /// chunk of exactly InputBufferSize bytes whose tail is a reset does not count.
        /// </summary>
        private bool CheckForOnlyResetBytes(byte[] bytes, int offset)
        {
            if (bytes.Length != offset + ResetBytes.Length || offset < 0 ||
                (bytes.Length == InputBufferSize && offset == InputBufferSize - ResetBytes.Length))
                return false;

            for (int i = 0; i < ResetBytes.Length; i++)
            {
                if (bytes[offset] != ResetBytes[i])
                    return false;
                offset++;
            }

            Log.Debug("Reset bytes received. Data length: {0}", bytes.Length);
            return true;
        }

        /// <summary>
        /// Expects the preamble, then a length field of 3 with its low byte first and three zero
        /// bytes, then the reset bytes ending the array.
        /// </summary>
        private bool CheckForPreamblesAndResetBytes(byte[] bytes, int offset)
        {
            if (bytes.Length < offset + _startBytesCount || offset < 0)
                return false;

            int j = 0;
            while (j < Preamble.Length)
            {
                if (bytes[offset] != Preamble[j])
                    return false;
                j++;
                offset++;
            }

            if (bytes[offset++] != ResetBytes.Length)
                return false;

            if (bytes[offset++] != 0)
                return false;

            if (bytes[offset++] != 0)
                return false;

            if (bytes[offset++] != 0)
                return false;

            return CheckForOnlyResetBytes(bytes, offset);
        }

        /// <summary>
        /// Bytes still missing from the packet being filled, or 0 while a header is being looked
        /// for.
        /// </summary>
        protected int NeedBytesCount
        {
            get
            {
                lock (_incomingSyncObject)
                {
                    return _state == ConnectionState.WaitData ? _incomingBuffer.Length - _incomingBufferIndex : 0;
                }
            }
        }

        private void NotifyBytesRecieved(byte[] buffer)
        {
            Log.Trace("RECV:{0}", buffer.Length);
            try
            {
                // A handler exception is logged and swallowed, so the remaining packets of the
                // chunk are still delivered.
                var handler = BytesReceived;
                if (handler != null)
                    handler(this, new BytesReceivedEventArgs(buffer));
            }
            catch (Exception e)
            {
                Log.Error("Exception on bytes recieved handling {0}", e);
            }
        }

        #endregion

        /// <summary>
        /// Looks for the 6-byte preamble followed by a 4-byte length.
        /// </summary>
        private readonly PacketHeaderFinder _header = new PacketHeaderFinder(Preamble, 4);
        private readonly object _incomingSyncObject = new object();

        /// <summary>
        /// Raw reads enter the queue here; IncomingDataProcessor passes each one on to
        /// HandleRecievedBytes.
        /// </summary>
        protected void AddDataToHandling(byte[] data)
        {
            _incomingDataProcessor.Enqueue(data);
        }

        protected readonly ILog Log = LogManager.Logger;
        protected byte[] AcknowledgmentBytes = { 0xAA };
        protected byte[] ResetBytes = { 0xCC, 0xCC, 0xCC };

        /// <summary>
        /// 1 MiB / 16 = 65536 bytes.
        /// </summary>
        protected const int AcknowledgmentBufferSize = (1024 * 1024 / 16);

        protected void LogError(string format, params object[] args)
        {
            if (_isInitializing || IsDisposedFlag)
                return;
            Log.Error(format, args);
        }

        /// <summary>
        /// Each instance takes the next value of the shared counter, starting at 1; Interlocked
        /// keeps the values unique across threads.
        /// </summary>
        protected readonly int ConnectionId = Interlocked.Increment(ref _id);
        private static int _id;

        protected readonly object SynchronizationObject = new object();

        protected ConnectionType TypeOfConnection;

        protected string ConnectionAddress;

        protected bool IsDisposedFlag;

        protected abstract int OutputBufferSize { get; }
        protected abstract int InputBufferSize { get; }

        protected abstract void SendInternal(byte[] bytes, int offset, int count);

        private ConnectionState _state = ConnectionState.WaitPreamble;
        private byte[] _incomingBuffer;
        private int _incomingBufferIndex;
        private readonly int _startBytesCount;
        private bool _isInitializing;
        private readonly IncomingDataProcessor _incomingDataProcessor;
    }

    internal enum ConnectionState
    {
        WaitPreamble,
        WaitData,
    }
}
