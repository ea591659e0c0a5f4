using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.InPlant.Services.IPS.ConnectionService.Common;
using Velledex.InPlant.Services.IPS.ConnectionService.Helpers;
using Velledex.InPlant.Services.IPS.ConnectionService.Interface;
using Velledex.PlatformComm.Enrollment.Local;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using Velledex.PlatformComm.Interfaces.Enrollment;
using Platform = Velledex.PlatformComm.Interfaces.Enrollment.Platform;

namespace Velledex.InPlant.Services.IPS.ConnectionService.PlatComm
{
	/// <summary>
	/// Exposes only endpoint platforms from the shared connected-platforms source, mapped to
	/// service platform records.
	/// </summary>
	public class PlatformConnectionService : IConnectionService, IDisposable
	{
		private readonly MmfConnectedPlatforms _connectedPlatforms;
		private IEnumerable<PlatformInformation> _platformList;

		public event EventHandler<IEnumerable<PlatformInformation>> CsConnectedPlatformsListChanged;

		/// <summary>
		/// Constructor
		/// </summary>
		public PlatformConnectionService(string appId)
		{
			try
			{
				//
				// Get a list of connected platforms.
				//
				_connectedPlatforms = new MmfConnectedPlatforms(appId + "ConnectionService", true);
			}
			catch (Exception exception)
			{
				// Any construction failure becomes a MissingMemberException carrying code 40401
				// and the app id, with the original as inner exception.
				throw new MissingMemberException(string.Format("{0} Id:{1} Msg:{2}", "40401", appId, exception.Message), exception);
			}

			//
			// Catch connection list change events.
			//
			_connectedPlatforms.ConnectedPlatformsListChanged += OnConnectedPlatformsListChanged;

			// Fills the list once at startup, so GetConnectedPlatformsAsync is not null before the
			// first change event.
			OnConnectedPlatformsListChanged(null, null);

		}

		/// <summary>
		/// Get a full list of platforms that are connected to this platform.
		/// </summary>
		public IEnumerable<PlatformInformation> GetConnectedPlatformsAsync()
		{
			// Returns synchronously despite the name; the list is a deferred query that filters
			// and maps again on each enumeration.
			return _platformList;
		}

		/// <summary>
		/// The list of connected platforms has changed.
		/// </summary>
		private void OnConnectedPlatformsListChanged(object sender, EventArgs eventArgs)
		{
			//
			// Get the list of platforms from PlatformComm.
			//
			IEnumerable<Platform> pcPlatforms = _connectedPlatforms.GetConnectedPlatforms();

			//
			// Filter out platforms that are not IPS is endpoint platforms.
			// Map PlatformComm platform information to IPS Platform information.
			//
			_platformList = pcPlatforms
				.Where(p => p.PlatformType == PlatformType.InPlantEndpoint)
				.Select(PlatformIpsMapper.MaptoIps);

			//
			// Publish platform list change to subscribers.
			//
			CsConnectedPlatformsListChanged?.Invoke(null, _platformList);
		}

		/// <summary>
		/// Releases the connected platforms list.
		/// </summary>
		public void Dispose()
		{
			// The change handler stays attached; this only releases the shared source.
			_connectedPlatforms.Dispose();
		}
	}
}
