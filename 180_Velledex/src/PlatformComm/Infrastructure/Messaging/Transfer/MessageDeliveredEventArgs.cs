using System;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Transfer
{
	/// <summary>
	/// The platform a message was sent to has stored it.
	/// </summary>
	public class MessageDeliveredEventArgs : EventArgs
	{
		public MessageDeliveredEventArgs(string messageId)
		{
			MessageId = messageId;
		}

		public string MessageId { get; private set; }
	}
}
