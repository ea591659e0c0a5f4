using System;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Transfer
{
	/// <summary>
	/// A message handed to the transfer service, or refused by it.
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
