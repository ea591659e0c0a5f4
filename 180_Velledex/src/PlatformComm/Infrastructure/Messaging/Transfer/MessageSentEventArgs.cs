using System;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Transfer
{
	/// <summary>
	/// The outcome of handing a message to the transfer service.
	/// </summary>
	public class MessageSentEventArgs : EventArgs
	{
		public MessageSentEventArgs(IMessage message)
		{
			Message = message;
		}

		public IMessage Message { get; private set; }
	}
}
