/*
 * Declares batch message storage: insert messages not yet stored, set one status on many ids,
 * delete ids and get back an id list, and read messages by id or all headers.
 */
using System.Collections.Generic;
using Velledex.Dragon.Utility;

namespace Velledex.PlatformComm.Infrastructure.Messaging.MessageStorage
{
    public interface IBatchMessageStorage : IDisposableResource
    {
        void InsertIfNotExist(IEnumerable<Common.IMessage> messages);
        void UpdateMessagesStatus(IEnumerable<string> messageIds, Common.MessageStatus status);
        IEnumerable<string> Delete(IEnumerable<string> messageIds);
        IEnumerable<Common.IMessage> GetMessages(IEnumerable<string> messageIds);
        IEnumerable<Common.MessageHeader> GetHeaders();
    }
}
