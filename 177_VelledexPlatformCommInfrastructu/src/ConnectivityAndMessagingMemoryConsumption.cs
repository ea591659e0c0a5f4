/*
 * Reports total memory use as the connectivity figure plus the messaging figure, each read fresh
 * from its source on every call.
 */
namespace Velledex.PlatformComm.Infrastructure.Messaging.MessageStorage
{
    using System;

    using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;

    public class ConnectivityAndMessagingMemoryConsumption : IMemoryConsumption
    {
        private readonly IMessagingMemoryConsumption _messagingMemoryConsumption;
        private readonly IConnectivityMemoryConsumption _connectivityMemoryConsumption;

        public ConnectivityAndMessagingMemoryConsumption(
            IMessagingMemoryConsumption messagingMemoryConsumption,
            IConnectivityMemoryConsumption connectivityMemoryConsumption)
        {
            // Both sources are required, so GetConsumedMemory never has to check for null; a null
            // argument fails here with ArgumentException carrying the parameter name.
            if (messagingMemoryConsumption == null)
                throw new ArgumentException("messagingMemoryConsumption");

            if (connectivityMemoryConsumption == null)
                throw new ArgumentException("connectivityMemoryConsumption");

            _messagingMemoryConsumption = messagingMemoryConsumption;
            _connectivityMemoryConsumption = connectivityMemoryConsumption;
        }

        public int GetConsumedMemory()
        {
            int connectionMemoryConsumption = _connectivityMemoryConsumption.GetConsumedMemory();
            int messagingMemoryConsumption = _messagingMemoryConsumption.GetConsumedMemory();
            // For example 300 from connectivity and 700 from messaging gives 1000.
            return connectionMemoryConsumption + messagingMemoryConsumption;
        }
    }
}
