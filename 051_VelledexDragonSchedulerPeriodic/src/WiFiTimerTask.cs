/*
 * Raises a simulated Wi-Fi signal event every five seconds, aligned to the wall clock. After
 * Start, the base timer polls every 200 ms until the current second is a multiple of five, then
 * switches to the 5-second period. Each later tick with a subscriber advances a private level
 * through a fixed five-step cycle and sends it out; no radio is queried.
 */
namespace Velledex.Dragon.Scheduler.Periodic {
    using System;
    using System.Threading;

    using Velledex.Dragon.Scheduler.Periodic.Interface;

    /// <summary>
    /// Wi-Fi signal timer task
    /// </summary>
    public class WiFiTimerTask : TimerTask, IWiFiTimerTask {
        #region Fields

        protected const int FiveSecondsInterval = 5000;
        /// <summary>
        /// Last level sent; it starts at Off, so events run Poor, Good, Excellent, Disconnected,
        /// Off and then repeat.
        /// </summary>
        private WiFiLevel _level;
        #endregion

        #region Event: IWiFiTimerTask

        public event EventHandler<WiFiTimerElapsedEventArgs> TimerElapsed;
        
        #endregion
        
        #region Constructors and Events

        public WiFiTimerTask()
            : base(FiveSecondsInterval) {
            this._level = WiFiLevel.Off;
            this.ThreadedTimer = new Timer(new TimerCallback(this.OnTimerCallback), null, -1, OneSecondInterval);
        }

        #endregion

        /// <summary>
        /// Cycles Disconnected, Off, Poor, Good, Excellent, then back to Disconnected; unknown values restart at Disconnected.
        /// </summary>
        private WiFiLevel GetNextLevel() {
            switch (_level) {
                case WiFiLevel.Disconnected:
                    return WiFiLevel.Off;
                case WiFiLevel.Off:
                    return WiFiLevel.Poor;
                case WiFiLevel.Poor:
                    return WiFiLevel.Good;
                case WiFiLevel.Good:
                    return WiFiLevel.Excellent;
                case WiFiLevel.Excellent:
                    return WiFiLevel.Disconnected;
            }

            return WiFiLevel.Disconnected;
        }

        #region Method: IWiFiTimerTask

        protected override void OnTimerCallback(Object state) {
            if (this.InitialPeriod) {
                var dt = DateTime.Now;
                // Example: started at 09:30:07.2, the switch comes within 09:30:10, so events land
                // near :10, :15, :20.
                if (dt.Second % 5 == 0 && dt.Ticks > this.Started.Ticks) {
                    this.ThreadedTimer.Change(0, this.IntervalPeriod);
                    this.InitialPeriod = false;
                }

                return;
            }

            if (this.TimerElapsed == null) {
                return;
            }

            _level = GetNextLevel();
            this.TimerElapsed(this, new WiFiTimerElapsedEventArgs(DateTime.Now, _level));
        }

        #endregion
    }
}
