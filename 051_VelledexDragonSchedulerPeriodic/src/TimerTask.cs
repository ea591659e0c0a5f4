/*
 * Shared base for the periodic tasks. It holds the threading timer each subclass creates, the
 * start time, the tick period and a flag marking the alignment phase. Start puts the timer into a
 * 200 ms poll, during which subclass callbacks decide when to switch to their own period. Stop
 * disables the timer and can dispose it.
 */
namespace Velledex.Dragon.Scheduler.Periodic {
    using System;
    using System.Threading;

    public abstract class TimerTask : Interface.ITimerTask, IDisposable {
        #region Fields

        protected const int OneSecondInterval = 1000;
        protected const int TwoHunderedMillisecondsInterval = 200;
        protected Timer ThreadedTimer;
        protected DateTime Started;
        protected uint IntervalPeriod;
        protected bool InitialPeriod;
        private bool timerDisposed;

        #endregion

        protected TimerTask(uint intervalPeriod) {
            this.InitialPeriod = true;
            this.IntervalPeriod = intervalPeriod;
        }

        #region Methods

        protected abstract void OnTimerCallback(Object state);

        #endregion

        #region Methods: ITimerTask

        public virtual void Start(DateTime dt) {
            this.InitialPeriod = true;
            this.Started = dt;
            this.ThreadedTimer.Change(0, TwoHunderedMillisecondsInterval);
        }

        public virtual DateTime Stop(bool dispose = true) {
            // Disabling the timer before disposal stops further callbacks; with dispose false the
            // timer stays usable and Start can restart it.
            this.ThreadedTimer.Change(-1, -1);

            if (dispose) {
                this.ThreadedTimer.Dispose();
                this.timerDisposed = true;
            }

            return DateTime.Now;
        }

        #endregion

        public void Dispose() {
            if (!this.timerDisposed) {
                this.Stop();
            }
            this.ThreadedTimer.Dispose(); //GC not deterministic
        }
    }
}
