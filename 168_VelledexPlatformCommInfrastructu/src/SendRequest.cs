/*
 * One queued outgoing message: a slice of a byte array, a tag, and the connection type it
 * requires, identified by a fresh Guid. The processed flag is read and written under a lock, and
 * every assignment to IsProcessed raises Processed, so observers learn when the request has been
 * handled.
 */
using Velledex.PlatformComm.Infrastructure.Connectivity.Connections;
using System;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Platforms
{
    public class SendRequest
    {
        public event EventHandler Processed;

        private readonly object _syncRoot = new object();
        private bool _isProcessed;

        public SendRequest(string tag, byte[] data, int offset, int count, ConnectionType requiredConnectionType)
        {
            // A new Guid per request gives distinct Ids even to requests with identical content.
            this.Id = Guid.NewGuid();
            this.Tag = tag;
            this.Data = data;
            // Offset and Count delimit the bytes within Data; offset 4 with count 10 covers
            // Data[4] through Data[13].
            this.Offset = offset;
            this.Count = count;
            this.RequiredConnectionType = requiredConnectionType;
        }

        public Guid Id { get; private set; }

        public string Tag { get; private set; }

        public byte[] Data { get; private set; }

        public int Offset { get; private set; }

        public int Count { get; private set; }

        public ConnectionType RequiredConnectionType { get; private set; }

        public bool IsProcessed
        {
            get
            {
                bool result;
                lock (_syncRoot)
                {
                    result = _isProcessed;
                }

                return result;
            }
            set
            {
                lock (_syncRoot)
                {
                    _isProcessed = value;
                }

                // The handler is copied to a local and invoked outside the lock, so it can read
                // IsProcessed; it fires on every set, including false or an unchanged value.
                var eh = Processed;
                if (eh != null)
                {
                    eh(this, EventArgs.Empty);
                }
            }
        }
    }
}
