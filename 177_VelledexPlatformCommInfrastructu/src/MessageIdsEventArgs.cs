/*
 * Event data carrying the ids of messages affected by a storage change.
 */
using System;
using System.Collections.Generic;

namespace Velledex.PlatformComm.Infrastructure.Messaging.MessageStorage
{
    public class MessageIdsEventArgs : EventArgs
    {
        public MessageIdsEventArgs(IEnumerable<string> messageIds)
        {
            MessageIds = messageIds;
        }

        /// <summary>
        /// Wraps a single id in a one-element array so handlers always read a sequence.
        /// </summary>
        public MessageIdsEventArgs(string messageId)
        {
            MessageIds = new[] {messageId};
        }

        public IEnumerable<string> MessageIds { get; private set; }
    }
}
