/*
 * Raises a heartbeat event every 100 minutes (6 000 000 ms). There is no clock alignment: the
 * first 200 ms poll after Start switches the timer to the long period with a zero due time, so the
 * first heartbeat follows Start almost at once.
 */
namespace Velledex.Dragon.Scheduler.Periodic {
    using System;
    using System.Threading;

    using Velledex.Dragon.Scheduler.Periodic.Interface;

    /// <summary>
    /// Heartbeat timer task
    /// </summary>
    public class HeartbeatTimerTask : TimerTask, IHeartbeatTimerTask {
        #region Fields

        protected const int HeartbeatInterval = OneSecondInterval * 60 * 100; //one hundred minutes

        #endregion

        #region Event: IHeartbeatTimerTask

        public event EventHandler<HeartbeatTimerElapsedEventArgs> TimerElapsed;

        #endregion

        #region Constructors and Events

        public HeartbeatTimerTask()
            : base(HeartbeatInterval) {
            this.ThreadedTimer = new Timer(new TimerCallback(this.OnTimerCallback), null, -1, OneSecondInterval);
        }

        #endregion

        #region Method: HeartbeatTimerTask

        protected override void OnTimerCallback(Object state) {
            if (this.InitialPeriod) {
                this.ThreadedTimer.Change(0, this.IntervalPeriod);
                this.InitialPeriod = false;
                return;
            }

            if (this.TimerElapsed == null) {
                return;
            }

            // Nothing is raised while no handler is attached; such ticks are simply dropped.
            this.TimerElapsed(this, new HeartbeatTimerElapsedEventArgs(DateTime.Now));
        }

        #endregion
    }
}
