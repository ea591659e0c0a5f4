/*
 * Raises a simulated Bluetooth state event every five seconds, aligned to the wall clock. After
 * Start, the base timer polls every 200 ms until the current second is a multiple of five, then
 * runs on the 5-second period. Each later tick advances a private state through a fixed cycle and
 * hands the new state to subscribers; no device is queried.
 */
namespace Velledex.Dragon.Scheduler.Periodic {
    using System;
    using System.Threading;

    using Velledex.Dragon.Scheduler.Periodic.Interface;

    /// <summary>
    /// Blue signal timer task
    /// </summary>
    public class BluetoothTimerTask : TimerTask, IBluetoothTimerTask {
        #region Fields

        protected const int FiveSecondsInterval = 5000;
        /// <summary>
        /// Last state sent; it starts at Off, so the first event carries Connected.
        /// </summary>
        private BluetoothLevel _level;

        #endregion

        #region Event: IBluetoothTimerTask

        public event EventHandler<BluetoothTimerElapsedEventArgs> TimerElapsed;

        #endregion

        #region Constructors and Events

        public BluetoothTimerTask()
            : base(FiveSecondsInterval) {
            this._level = BluetoothLevel.Off;
            this.ThreadedTimer = new Timer(new TimerCallback(this.OnTimerCallback), null, -1, OneSecondInterval);
        }

        #endregion

        /// <summary>
        /// Cycles Off, Connected, Disconnected, then back to Off; any other value restarts at Off.
        /// </summary>
        private BluetoothLevel GetNextLevel() {
            switch (_level) {
                case BluetoothLevel.Off:
                    return BluetoothLevel.Connected;
                case BluetoothLevel.Connected:
                    return BluetoothLevel.Disconnected;
                case BluetoothLevel.Disconnected:
                    return BluetoothLevel.Off;
            }

            return BluetoothLevel.Off;
        }

        #region Method: IBluetoothTimerTask

        protected override void OnTimerCallback(Object state) {
            if (this.InitialPeriod) {
                var dt = DateTime.Now;
                if (dt.Second % 5 == 0 && dt.Ticks > this.Started.Ticks) {
                    this.ThreadedTimer.Change(0, this.IntervalPeriod);
                    this.InitialPeriod = false;
                }

                return;
            }

            if (this.TimerElapsed == null) {
                return;
            }

            // The state advances only when a handler is attached, so ticks with no subscribers
            // leave the cycle where it was.
            _level = GetNextLevel();
            this.TimerElapsed(this, new BluetoothTimerElapsedEventArgs(DateTime.Now, _level));
        }

        #endregion
    }
}
