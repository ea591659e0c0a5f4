namespace Velledex.PlatformComm.Infrastructure.Messaging.Transfer
{
	/// <summary>
	/// Sent as one byte in front of the confirmed message's id.
	/// </summary>
	public enum ConfirmationType : byte
	{
		/// <summary>
		/// The next platform on the route has stored the message.
		/// </summary>
		Received = 0,

		/// <summary>
		/// The destination platform has stored the message.
		/// </summary>
		Delivered = 1
	}
}
