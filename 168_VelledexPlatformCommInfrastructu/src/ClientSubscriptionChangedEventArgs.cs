/*
 * Carries the RegistrationInfo of a client whose subscription changed to event handlers; the
 * constructor throws on null, so ClientInfo is never null after construction.
 */
using System;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Platforms
{
    public class ClientSubscriptionChangedEventArgs : EventArgs
    {
        public ClientSubscriptionChangedEventArgs(RegistrationInfo clientInfo)
        {
            if (clientInfo == null)
            {
                throw new ArgumentNullException("clientInfo");
            }

            this.ClientInfo = clientInfo;
        }

        public RegistrationInfo ClientInfo { get; private set; }
    }
}
