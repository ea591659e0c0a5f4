using Velledex.Dragon.Scheduler.Periodic;
using Velledex.Dragon.Scheduler.Periodic.Interface;
using System;

namespace Velledex.Dragon.Controls.Models
{
    /// Concrete model that implements the IWiFiStatusBarModel interface.
	public class WiFiStatusBarModel : StatusBarModel, IWiFiStatusBarModel
	{
		#region constructors
		/// <summary>
		/// Uses a new WiFiTimerTask as the timer; to supply a different one, use the overload that
		/// takes it.
		/// </summary>
		public WiFiStatusBarModel()
		: this(new WiFiTimerTask())
		{ }

		/// Overloaded constructor. Called by the dependency ctor with passed in dependency IWiFiTimerTask timer.
		public WiFiStatusBarModel(IWiFiTimerTask timer)
		{
			this._timer = timer;
			// The level stays Disconnected until the timer reports a value.
			Level = Scheduler.Periodic.Interface.WiFiLevel.Disconnected;
		}
		#endregion

		#region fields

		/// Represents the timer dependency
		private readonly IWiFiTimerTask _timer;
		#endregion

		#region properties

		public WiFiLevel Level { get; protected set; }

        #endregion

        #region events
        /// Implements the UpdateWiFi event defined in the IWiFiStatusBarModel interface. This event is fired when the timer has elapsed.
        public event EventHandler<WiFiTimerElapsedEventArgs> UpdateWiFi;
        #endregion

        #region public methods
        /// Implements the Fill method defined in the IStatusBarModel interface. Starts the timer based on current time and subscribes to the OnTimerElapsed method.
        public override void Fill()
		{

			// A null timer means Fill does nothing and UpdateWiFi is never raised. Calling Fill
			// again restarts the timer and adds another subscription.
			if (_timer != null)
			{
				this._timer.Start(DateTime.Now);
				this._timer.TimerElapsed += OnTimerElapsed;
			}
		}
		#endregion

		#region protected methods
		/// Defines the WiFiTimerElapsed event handler. This method notifies the presenter that the UpdateWiFi event is invoked.
		protected void OnTimerElapsed(object sender, WiFiTimerElapsedEventArgs e)
		{
			Level = e.Level;
			// Copying the event to a local first prevents a null reference if the last handler is
			// removed between the check and the call.
			var handler = UpdateWiFi;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		#endregion
	}
}
