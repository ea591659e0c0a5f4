/*
 * Republishes the UpdateAvailable events of a wrapped notification service as its own, routing
 * them through an internal AuxUpdateNotificationService. CheckForUpdates just delegates to the
 * wrapped service, and any events that service raises flow back through the relay to this
 * adapter's subscribers.
 */
using System;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Top
{
    [Serializable]
    public class UpdateNotificationServiceAdapter : MarshalByRefObject, IUpdateNotificationService
    {
        private readonly IUpdateNotificationService _updateNotificationService;
        
        private readonly AuxUpdateNotificationService _auxUpdateNotificationService;

        public event EventHandler<UpdateAvailableEventArgs> UpdateAvailable;

        public void CheckForUpdates()
        {
            _updateNotificationService.CheckForUpdates();
        }

        public UpdateNotificationServiceAdapter(IUpdateNotificationService updateNotificationService)
        {
            if (updateNotificationService == null)
            {
                throw new ArgumentNullException("updateNotificationService");
            }

            _updateNotificationService = updateNotificationService;
            _auxUpdateNotificationService = new AuxUpdateNotificationService();
            // Wires the wrapped service's UpdateAvailable to the relay, then the relay's
            // AuxUpdateAvailable to this adapter; the original sender and arguments pass through
            // unchanged.
            _updateNotificationService.UpdateAvailable += _auxUpdateNotificationService.OnAuxUpdateAvailable;
            _auxUpdateNotificationService.AuxUpdateAvailable += UpdateNotificationServiceUpdateAvailable;
        }

        public void UpdateNotificationServiceUpdateAvailable(object sender, UpdateAvailableEventArgs e)
        {
            if (UpdateAvailable != null)
            {
                UpdateAvailable(sender, e);
            }
        }
    }
}
