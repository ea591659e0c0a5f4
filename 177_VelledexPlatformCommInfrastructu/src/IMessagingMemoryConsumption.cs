/*
 * Exposes the memory consumed by a messaging component, as an int.
 */
namespace Velledex.PlatformComm.Infrastructure.Messaging.MessageStorage
{
	public interface IMessagingMemoryConsumption
	{
		int GetConsumedMemory();
	}
}
