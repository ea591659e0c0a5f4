/*
 * Serializable record of an application id and a Register flag, carried by
 * ClientSubscriptionChangedEventArgs.
 */
using System;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Platforms
{
    [Serializable]
    public class RegistrationInfo
    {
        public string AppId { get; set; }

        public bool Register { get; set; }
    }
}
