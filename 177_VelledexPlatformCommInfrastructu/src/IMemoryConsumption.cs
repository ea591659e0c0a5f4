/*
 * Exposes how much memory an implementation has consumed, as an int.
 */
namespace Velledex.PlatformComm.Infrastructure.Messaging.MessageStorage
{
    public interface IMemoryConsumption
    {
        int GetConsumedMemory();
    }
}
