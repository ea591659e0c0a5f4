/*
 * Classifies incoming data as nothing, a message, or a confirmation.
 */
namespace Velledex.PlatformComm.Infrastructure.Messaging.Transfer
{
	internal enum IncomingDataType
	{
		None = 0,
		Message = 1,
		Confirmation = 2,
	}
}
