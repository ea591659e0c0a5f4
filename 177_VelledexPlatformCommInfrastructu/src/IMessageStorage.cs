/*
 * Defines per-message storage with notifications: insert, status update and delete each have an
 * event carrying the affected ids, and insert and delete can suppress theirs through raiseEvent.
 * Reads return messages by id or all stored headers.
 */
using System;
using System.Collections.Generic;
using Velledex.Dragon.Utility;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;

namespace Velledex.PlatformComm.Infrastructure.Messaging.MessageStorage
{
    public interface IMessageStorage : IDisposableResource
    {
        event EventHandler<MessageIdsEventArgs> MessagesInserted;
        event EventHandler<MessageIdsEventArgs> MessagesStatusUpdated;
        event EventHandler<MessageIdsEventArgs> MessagesDeleted;

        void Insert(IMessage message, bool raiseEvent = true);
        void UpdateMessageStatus(string messageId, MessageStatus status);
        void Delete(string messageId, bool raiseEvent = true);
        IEnumerable<IMessage> GetMessages(IEnumerable<string> messageIds);
        IEnumerable<MessageHeader> GetHeaders();
    }
}
