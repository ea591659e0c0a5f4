using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.InPlant.Services.IPS.ConnectionService.Common;
using Velledex.InPlant.Services.IPS.ConnectionService.Interface;
using Velledex.InPlant.Services.IPS.EnrollmentService.Interface;
using Velledex.InPlant.Services.IPS.EnrollmentService.PlatComm;
using System.Timers;

namespace Velledex.InPlant.Services.IPS.ConnectionService.PlatComm
{
	/// <summary>
	/// Reports connected and enrolled platforms, falling back to PlatformComm-backed services when
	/// none are supplied, and raises a tick every second from the timer.
	/// </summary>
	public class ConnectivityManager
	{
		private readonly IConnectionService _connectionService;
		private readonly IEnrolledPlatforms _enrollmentService;

		private IEnumerable<PlatformInformation> _connectedPlatforms;
		private List<string> _enrolledPlatforms;

		/// <summary>
		/// Event that fires when the list of connected platforms has changed
		/// </summary>
		public event EventHandler<IEnumerable<PlatformInformation>> ConnectedPlatformsListChanged;

		/// <summary>
		/// Poll event.  This event will occur every one second
		/// </summary>
		public event EventHandler<EventArgs> TimerTick;

		/// <summary>
		/// Timer that is used to poll Platform to Platform
		/// </summary>
		public Timer Timer { get; set; }

		/// <summary>
		/// The timer starts before any service is assigned, so a TimerTick handler can run while
		/// the services are still unset.
		/// </summary>
		public ConnectivityManager(IConnectionService connectionService = null, IEnrolledPlatforms enrollmentService = null)
		{
			//
			// Start a platform poll timer
			// 
			Timer = new Timer();
			Timer.Enabled = true;
			Timer.Elapsed += Timer_Elapsed;
			Timer.Interval = 1000;  // 1 second
			Timer.Start();

			//
			// Use the PlatformComm Enrollment Service if the user does not supply a service.
			// 
			if (enrollmentService == null)
            {
				_enrollmentService = new PlatformEnrollmentService(new MockLogger(), "ConnectivityManager");
				
			}
            else
            {
				_enrollmentService = enrollmentService;  // use the passed in service
            }

			//
			// Use the PlatformComm Conneciton Service is the user does not supply one.
			//
			if (connectionService == null)
            {
				_connectionService = new PlatformConnectionService("ConnectivityManager");
			}
            else
            {
				_connectionService = connectionService;	// use the passed in connection service
            }
			// Change events drive ConnectedPlatformsListChanged for the created or supplied service.
			_connectionService.CsConnectedPlatformsListChanged += OnConnectedPlatformsListChanged;
			
			// Clears the cached list to null; no subscriber can exist yet inside the constructor,
			// so nothing is notified.
			OnConnectedPlatformsListChanged(null, null);
		}

		/// <summary>
		/// Timer poll function.  Calls the TimerTick event every second.
		/// </summary>
		private void Timer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// Runs on a thread-pool thread, and both sender and args are passed as null.
			TimerTick?.Invoke(null, null);
		}

		private void OnConnectedPlatformsListChanged(object sender, IEnumerable<PlatformInformation> platformList)
		{
			_connectedPlatforms = platformList;
			ConnectedPlatformsListChanged?.Invoke(null, platformList);
		}

		/// <summary>
		/// Returns all platforms that are currently connected to this platform.
		/// </summary>
		public IEnumerable<PlatformInformation> GetConnectedPlatforms()
		{
			// ToList snapshots the lazy query, so later enumeration does not re-run the filter and
			// mapping; a null list from the service throws here.
			_connectedPlatforms = _connectionService.GetConnectedPlatformsAsync().ToList();

			return _connectedPlatforms;
		}

		/// <summary>
		/// Returns all platforms that are being provisioned & managed by this platform.
		/// </summary>
		public List<string> GetEnrolledPlatforms()
        {
			_enrolledPlatforms = _enrollmentService.GetEnrolledPlatforms();

			return _enrolledPlatforms;
        }
	}
}
