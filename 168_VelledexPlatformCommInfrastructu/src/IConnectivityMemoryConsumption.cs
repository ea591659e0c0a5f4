/*
 * Single-method contract through which a component reports the memory it consumes, as an int.
 */
namespace Velledex.PlatformComm.Infrastructure.Connectivity.Platforms
{
    public interface IConnectivityMemoryConsumption
    {
        int GetConsumedMemory();
    }
}
