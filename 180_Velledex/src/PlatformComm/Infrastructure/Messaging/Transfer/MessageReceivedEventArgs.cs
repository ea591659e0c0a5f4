using System;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Transfer
{
	public class MessageReceivedEventArgs : EventArgs
	{
		public MessageReceivedEventArgs(IMessage message, string platformName)
		{
			if (message == null)
			{
				throw new ArgumentNullException("message");
			}

			Message = message;
			PlatformName = platformName;
		}

		public IMessage Message { get; private set; }

		/// <summary>
		/// The neighbour platform the message came from.
		/// </summary>
		public string PlatformName { get; private set; }
	}
}
