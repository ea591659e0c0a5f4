/*
 * Contract for a disposable component that holds the platforms, raises PlatformCreated, starts
 * management and accepts connection requests by platform name.
 */
using Velledex.Dragon.Utility;
using System;
using System.Collections.Generic;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Platforms
{
    public interface IPlatformManager : IDisposableResource, IConnectivityMemoryConsumption
    {
        event EventHandler<PlatformEventArgs> PlatformCreated;

        IEnumerable<IPlatform> Platforms { get; }

        void StartPlatformManagement();

        void RequestForConnection(string platformName);
    }
}
