/*
 * Raises a clock event once a minute, on the minute. After Start, the base timer polls every 200
 * ms until the wall clock reads second zero, then runs every 60 000 ms.
 */
namespace Velledex.Dragon.Scheduler.Periodic {
    using System;
    using System.Threading;

    using Velledex.Dragon.Scheduler.Periodic.Interface;

    /// <summary>
    /// Clock timer task
    /// </summary>
    public class ClockTimerTask : TimerTask, IClockTimerTask {
        #region Fields

        protected const int OneMinuteInterval = OneSecondInterval * 60;

        #endregion

        #region Event: TimerTask

        public event EventHandler<ClockTimerElapsedEventArgs> TimerElapsed;

        #endregion

        #region Constructors and Events

        public ClockTimerTask()
            : base(OneMinuteInterval) {
            this.ThreadedTimer = new Timer(new TimerCallback(this.OnTimerCallback), null, -1, OneSecondInterval);
        }

        #endregion

        #region Method: TimerTask

        protected override void OnTimerCallback(Object state) {
            if (this.InitialPeriod) {
                var dt = DateTime.Now;
                // Example: started at 10:15:42, the switch happens at the first poll within
                // 10:16:00, and events follow near each whole minute; the zero due time puts the
                // first event on the minute itself.
                if (dt.Second == 0 && dt.Ticks > this.Started.Ticks) {
                    this.ThreadedTimer.Change(0, this.IntervalPeriod);
                    this.InitialPeriod = false;
                }

                return;
            }

            if (this.TimerElapsed == null) {
                return;
            }

            this.TimerElapsed(this, new ClockTimerElapsedEventArgs(DateTime.Now));
        }

        #endregion
    }
}
