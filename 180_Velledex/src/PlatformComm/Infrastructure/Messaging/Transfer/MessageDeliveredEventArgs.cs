using System;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Transfer
{
	/// <summary>
	/// A message has reached its destination platform.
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
