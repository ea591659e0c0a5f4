using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.SessionDriver
{
	/// <summary>
	/// Remembers outgoing request IDs so the same IDs can be recognised when they come back. Each
	/// ID is held at most once, and recognising it removes it.
	/// </summary>
	class RequestsMemo
    {
        /// <summary>
        /// This is a list of strings that represent the request IDs
        /// of the request messages that are being sent (or has been sent), but a matching
        /// reply message has not accepted and recognized yet. The purpose of this list is to
        /// keep track of request messages so that they are detectable when they are
        /// "echoed" by the messaging system.
        /// </summary>
        private readonly List<string> _requestIds;

        public RequestsMemo()
        {
            _requestIds = new List<string>();
        }

        /// <summary>
        /// Memorizes the request ID of a request message that is being sent out
        /// </summary>
        /// <param name="requestId">The request ID of the request message to be remembered</param>
        public void RememberRequest(string requestId)
        {
            if (string.IsNullOrEmpty(requestId))
            {
                throw new ArgumentException("The request ID cannot be empty", "requestId");
            }

            // Fixed-culture lowercasing makes the match case-insensitive and independent of the
            // device's current culture. The same conversion must be kept in
            // RecognizeRequestAndForgetIfSucceeded or lookups will miss.
            requestId = requestId.ToLower(new CultureInfo("en-US"));

            List<string> asyncLockObject = _requestIds;
            lock (asyncLockObject)
            {
                // A duplicate throws instead of being ignored, so a request ID may be remembered
                // again only after it has been recognised and removed.
                if (_requestIds.Contains(requestId))
                {
                    throw new ArgumentException("The specified request ID is already remebered", "requestId");
                }
                _requestIds.Add(requestId);
                return;
            }
        }

        /// <summary>
        /// Tests to see if the specified request ID matches a request message that
        /// has been sent earlier. If so, the specified reply message (i.e. passed in requestId)
        /// is "recognized", and it should be processed as a valid response to the sent request.
        /// </summary>
        /// <param name="requestId">The specified request ID to look for</param>
        public bool RecognizeRequestAndForgetIfSucceeded(string requestId)
        {
            if (String.IsNullOrEmpty(requestId))
            {
                throw new ArgumentException("The request ID cannot be empty", "requestId");
            }

            // Must match the normalisation in RememberRequest, so "ABC" and "abc" find the same
            // entry.
            requestId = requestId.ToLower(new CultureInfo("en-US"));

            bool found = false;
            List<string> lockObject = _requestIds;
            lock (lockObject)
            {
                // Checking and removing inside one lock means that when two threads recognise the
                // same ID, only one gets true.
                if (_requestIds.Contains(requestId))
                {
                    _requestIds.Remove(requestId);
                    found = true;
                }
            }

            return found;
        }
	}
}
