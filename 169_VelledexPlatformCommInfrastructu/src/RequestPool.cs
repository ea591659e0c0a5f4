using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Velledex.Dragon.Utility;
using Velledex.PlatformComm.Infrastructure.Connectivity.Connections;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Platforms
{
    /// <summary>
    /// The send requests of one platform in the order they were put. RequestAvailable stays set
    /// while any request waits, so every channel feeder of the platform gets to look at it.
    /// </summary>
    public sealed class RequestPool : DisposableResourceBase, IRequestPool
    {
        private readonly List<SendRequest> _requests = new List<SendRequest>();
        private readonly ManualResetEvent _requestAvailable = new ManualResetEvent(false);

        public RequestPool()
        {
            Sync.FinishInitialization();
        }

        public WaitHandle RequestAvailable
        {
            get { return _requestAvailable; }
        }

        public void Put(SendRequest request)
        {
            if (request == null)
                throw new ArgumentNullException("request");

            Sync.ExecuteEnsuringNotDisposed(() =>
                {
                    _requests.Add(request);
                    _requestAvailable.Set();
                });
        }

        public SendRequest GetAny(ConnectionType connectionType, ConnectionType excludedMask)
        {
            return Take(r => (r.RequiredConnectionType & connectionType) != ConnectionType.None
                && (r.RequiredConnectionType & excludedMask) == ConnectionType.None);
        }

        public SendRequest GetExact(ConnectionType connectionType)
        {
            return Take(r => r.RequiredConnectionType == connectionType);
        }

        public void RemoveRequests(ConnectionType connectionType)
        {
            var removed = Sync.ExecuteEnsuringNotDisposed(() =>
                {
                    var requests = _requests.Where(r => r.RequiredConnectionType == connectionType).ToList();
                    requests.ForEach(r => _requests.Remove(r));
                    UpdateRequestAvailable();
                    return requests;
                });

            removed.ForEach(r => r.IsProcessed = true);
        }

        public int GetRequestsSize()
        {
            return Sync.ExecuteEnsuringNotDisposed(() => _requests.Sum(r => r.Count));
        }

        protected override void HandleDisposing()
        {
            // Wakes the waiting feeders, which then find the pool disposed and stop.
            _requestAvailable.Set();
            _requests.Clear();
        }

        /// <summary>
        /// The request taken leaves the pool as processed.
        /// </summary>
        private SendRequest Take(Func<SendRequest, bool> match)
        {
            var request = Sync.ExecuteEnsuringNotDisposed(() =>
                {
                    var found = _requests.FirstOrDefault(match);
                    if (found != null)
                    {
                        _requests.Remove(found);
                        UpdateRequestAvailable();
                    }
                    return found;
                });

            if (request != null)
            {
                request.IsProcessed = true;
            }

            return request;
        }

        private void UpdateRequestAvailable()
        {
            if (_requests.Count == 0)
            {
                _requestAvailable.Reset();
            }
        }
    }
}
