/*
 * Pairs a message id with the status to set, for batched updates.
 */
using Velledex.PlatformComm.Infrastructure.Messaging.Common;

namespace Velledex.PlatformComm.Infrastructure.Messaging.MessageStorage
{
    internal class UpdateStatusRequest
    {
        public string MessageId { get; set; }
        public MessageStatus Status { get; set; }
    }
}
