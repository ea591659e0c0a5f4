/*
 * Contract for forwarding an update notification, with the same signature as an UpdateAvailable
 * event handler.
 */
namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Top
{
    public interface IAuxUpdateNotificationService
    {
        void OnAuxUpdateAvailable(object sender, UpdateAvailableEventArgs eventArgs);
    }
}
