/*
 * Contract for a service that checks for updates and announces each one through UpdateAvailable.
 */
using System;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Top
{
	public interface IUpdateNotificationService
	{
		event EventHandler<UpdateAvailableEventArgs> UpdateAvailable;

		void CheckForUpdates();
	}
}
