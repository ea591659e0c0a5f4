/*
 * Contract for a disposable service that accepts PlatformInfo sequences through Report and raises
 * ClientSubscriptionChanged carrying a client's RegistrationInfo.
 */
using System;
using System.Collections.Generic;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Platforms
{
    public interface IConnectedPlatformsService : IDisposable
    {
        event EventHandler<ClientSubscriptionChangedEventArgs> ClientSubscriptionChanged; 

        void Report(IEnumerable<PlatformInfo> platformInfos);
    }
}
