using System;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Transfer
{
	public class MessageConfirmationReceivedEventArgs : EventArgs
	{
		public MessageConfirmationReceivedEventArgs(string messageId, string platformName, ConfirmationType confirmationType)
		{
			MessageId = messageId;
			PlatformName = platformName;
			ConfirmationType = confirmationType;
		}

		public string MessageId { get; private set; }

		/// <summary>
		/// The neighbour platform the confirmation came from.
		/// </summary>
		public string PlatformName { get; private set; }

		public ConfirmationType ConfirmationType { get; private set; }
	}
}
