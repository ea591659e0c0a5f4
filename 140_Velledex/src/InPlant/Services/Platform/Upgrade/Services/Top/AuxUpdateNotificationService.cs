/*
 * Relays an update notification by raising its own AuxUpdateAvailable event. Deriving from
 * MarshalByRefObject lets it be called through a proxy across application domain boundaries.
 */
using System;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Top
{
    public class AuxUpdateNotificationService : MarshalByRefObject, IAuxUpdateNotificationService
    {
        public event EventHandler<UpdateAvailableEventArgs> AuxUpdateAvailable;

        public void OnAuxUpdateAvailable(object sender, UpdateAvailableEventArgs eventArgs)
        {
            // An event with no subscribers is null, so raising it without this check would throw.
            if (AuxUpdateAvailable != null)
            {
                AuxUpdateAvailable(sender, eventArgs);
            }
        }
    }
}
