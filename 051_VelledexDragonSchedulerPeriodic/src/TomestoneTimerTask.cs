/*
 * Fires a single event carrying ProcessId once a caller-given timeout passes after Start. The
 * timer is created disabled with no period, and Start arms it as a one-shot with the timeout as
 * its due time, skipping the polling phase the other tasks use.
 */
namespace Velledex.Dragon.Scheduler.Periodic {
    using System;
    using System.Threading;

    using Velledex.Dragon.Scheduler.Periodic.Interface;

    /// <summary>
    /// Tomestone timer task
    /// </summary>
    public class TomestoneTimerTask : TimerTask, ITomestoneTimerTask {
        #region Fields

        protected const int DefaultInterval = 10000;

        #endregion

        #region Event: ITomestoneTimerTask

        public event EventHandler<TomestoneTimerElapsedEventArgs> TimerElapsed;
        public int ProcessId { get; set; }

        #endregion

        #region Constructors and Events

        public TomestoneTimerTask(uint timeoutInterval)
            : base(timeoutInterval) {
            this.ThreadedTimer = new Timer(new TimerCallback(this.OnTimerCallback), null, -1, -1);
        }

        #endregion

        #region Methods

        public override void Start(DateTime dt) {
            this.InitialPeriod = false;
            this.Started = dt;
            // Calling Start again re-arms the full timeout, so repeated calls push the event back;
            // e.g. a 30000 timeout fires 30 s after the last Start.
            this.ThreadedTimer.Change(this.IntervalPeriod, -1);
        }

        #endregion

        #region Method: ITomestoneTimerTask

        protected override void OnTimerCallback(Object state) {
            if (this.InitialPeriod) {
                return;
            }

            if (this.TimerElapsed == null) {
                return;
            }

            this.TimerElapsed(this, new TomestoneTimerElapsedEventArgs(DateTime.Now, this.ProcessId));
        }

        #endregion
    }
}
