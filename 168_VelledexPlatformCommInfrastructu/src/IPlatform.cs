/*
 * Contract for one platform as a disposable resource, exposing its name, type, addresses,
 * available connection types and neighbours. Outgoing data is queued with EnqueueSendRequest,
 * which returns a SendRequest whose Processed event the caller can observe. Incoming data arrives
 * through TaggedDataReceived or a handler passed to SubscribeToTaggedDataReceived. NeighboursEx
 * maps neighbour names to string arrays that HelpExtensions searches when resolving a name.
 */
using Velledex.Dragon.Utility;
using Velledex.PlatformComm.Infrastructure.Connectivity.Channels;
using Velledex.PlatformComm.Infrastructure.Connectivity.Connections;
using System;
using System.Collections.Generic;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Platforms
{
    public interface IPlatform : IDisposableResource
    {
        event EventHandler<TaggedDataReceivedEventArgs> TaggedDataReceived;

        string Name { get; }

        PlatformType Type { get; }

        IEnumerable<ConnectionType> AvailableConnectionTypes { get; }

        IEnumerable<string> Neighbours { get; }

        Dictionary<string, string[]> NeighboursEx { get; }

        bool AllSpawnedThreadsExited { get; }

        IEnumerable<string> Addresses { get; }

        SendRequest EnqueueSendRequest(string tag, byte[] data, ConnectionType requiredConnectionType);

        /// <summary>
        /// Offset and count select the slice of data to send, as in SendRequest.
        /// </summary>
        SendRequest EnqueueSendRequest(string tag, byte[] data, int offset, int count, ConnectionType requiredConnectionType);

        void SubscribeToTaggedDataReceived(EventHandler<TaggedDataReceivedEventArgs> handler);
    }
}
