using Velledex.Dragon.Scheduler.Periodic;
using Velledex.Dragon.Scheduler.Periodic.Interface;
using System;

namespace Velledex.Dragon.Controls.Models
{
    /// Concrete model that implements the IClockStatusBarModel interface.
	public class ClockStatusBarModel : StatusBarModel, IClockStatusBarModel
	{
		#region constructors
		/// <summary>
		/// Uses a new ClockTimerTask as the timer, so callers needing a different timer should use
		/// the overload that takes one.
		/// </summary>
		public ClockStatusBarModel()
		: this(new ClockTimerTask())
		{ }

		/// Overloaded constructor. Called by the dependency ctor with passed in dependency IClockTimerTask timer
		public ClockStatusBarModel(IClockTimerTask timer)
		{
			// A null timer is accepted here; Fill then skips starting it and no UpdateClock event
			// is ever raised.
			this._timer = timer;
			CurrentTime = DateTime.Now;
		}
		#endregion

		#region fields

		/// Represents the timer dependency
		private readonly IClockTimerTask _timer;
		#endregion

		#region properties

		public DateTime CurrentTime { get; protected set; }

        #endregion

        #region events
        /// Implements the UpdateClock event defined in the IClockStatusBarModel interface. This event is fired when the timer has elapsed.
        public event EventHandler<ClockTimerElapsedEventArgs> UpdateClock;
        #endregion

        #region public methods
        /// Implements the Fill method defined in the IStatusBarModel interface. Starts the timer based on current time and subscribes to the OnTimerElapsed method.
        public override void Fill()
		{

			// Each call to Fill starts the timer again and adds another subscription, so calling
			// it twice delivers every elapsed event twice.
			if (_timer != null)
			{
				// Refreshes the time taken at construction so the timer starts from the moment
				// Fill runs, not when the model was built.
				CurrentTime = DateTime.Now;
				this._timer.Start(CurrentTime);
				this._timer.TimerElapsed += OnTimerElapsed;
			}
		}
		#endregion

		#region protected methods
		/// Defines the ClockTimerElapsed event handler. This method notifies the presenter that the UpdateClock event is invoked.
		protected void OnTimerElapsed(object sender, ClockTimerElapsedEventArgs e)
		{
			CurrentTime = e.ElapsedTime;
			// Copying the event to a local first means a handler removed on another thread between
			// the null check and the call cannot cause a null reference.
			var handler = UpdateClock;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		#endregion
	}
}
