/*
 * Contract for a disposable client that exposes Connect and raises ConnectedPlatformsReported with
 * PlatformInfo arrays.
 */
using System;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Platforms
{
    public interface IConnectedPlatformsClient : IDisposable
    {
        event EventHandler<ConnectedPlatformsReportedEventArgs> ConnectedPlatformsReported; 
    
        void Connect();
    }
}
