using System;
using System.Collections.Generic;
using Velledex.Dragon.Utility;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Transfer
{
	/// <summary>
	/// Carries messages and their confirmations to and from the connected platforms.
	/// </summary>
	public interface IMessageTransferService : IDisposableResource
	{
		event EventHandler<MessageReceivedEventArgs> MessageReceived;
		event EventHandler<MessageConfirmationReceivedEventArgs> MessageConfirmationReceived;

		void StartMessageManagement();

		/// <summary>
		/// Returns null when no route to the destination exists.
		/// </summary>
		SendRequest Send(IMessage message);

		SendRequest ConfirmReceiving(string targetPlatformName, string messageId, ConfirmationType confirmationType);

		IEnumerable<string> GetAvailablePlatformNames();

		void RequestForConnection(string platformName);

		bool ResolvePlatform(string platformAddress);
	}
}
