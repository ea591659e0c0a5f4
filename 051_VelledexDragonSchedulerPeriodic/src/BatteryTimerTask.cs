/*
 * Raises a battery-level event every ten seconds, aligned to the wall clock. After Start, the base
 * timer polls every 200 ms until the current second is a multiple of five. It then switches to the
 * 10-second period, and each later tick reads the device battery level and passes it to
 * subscribers.
 */
namespace Velledex.Dragon.Scheduler.Periodic {
    using System;
    using System.Threading;

    using Velledex.Dragon.Scheduler.Periodic.Interface;

    /// <summary>
    /// Battery timer task
    /// </summary>
    public class BatteryTimerTask : TimerTask, IBatteryTimerTask {
        #region Fields

        protected const int TenSecondsInterval = 10000;

        #endregion

        #region Event: IBatteryTimerTask

        public event EventHandler<BatteryTimerElapsedEventArgs> TimerElapsed;

        #endregion

        #region Constructors and Events

        public BatteryTimerTask()
            : base(TenSecondsInterval) {
            this.ThreadedTimer = new Timer(new TimerCallback(this.OnTimerCallback), null, -1, OneSecondInterval);
        }

        #endregion

        #region Method: IBatteryTimerTask

        protected override void OnTimerCallback(Object state) {
            if (this.InitialPeriod) {
                var dt = DateTime.Now;
                // Example: started at 12:00:03.4, the switch comes within 12:00:05, so events land
                // near :05, :15, :25. The Started check holds the switch back while the start time
                // still lies ahead.
                if (dt.Second % 5 == 0 && dt.Ticks > this.Started.Ticks) {
                    this.ThreadedTimer.Change(0, this.IntervalPeriod);
                    this.InitialPeriod = false;
                }

                return;
            }

            if (this.TimerElapsed == null) {
                return;
            }

            var battery = Velledex.Dragon.Device.BatteryInfo.GetStatus();
            this.TimerElapsed(this, new BatteryTimerElapsedEventArgs(DateTime.Now, battery.GetLevel()));
        }

        #endregion
    }
}
