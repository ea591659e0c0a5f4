/*
 * Raises glyph ticks every 500 ms by default, with a period callers can change and an optional
 * time limit. The first poll after Start switches straight to the tick period, with no clock
 * alignment. Once a limit set through StopAfter passes, the timer halts without disposal and a
 * last event carries a default DateTime as its end marker.
 */
namespace Velledex.Dragon.Scheduler.Periodic {
    using System;
    using System.Threading;

    using Velledex.Dragon.Scheduler.Periodic.Interface;

    /// <summary>
    /// Glyph timer task
    /// </summary>
    public class GlyphTimerTask : TimerTask, IGlyphTimerTask {
        #region Fields

        protected const int GlyphInterval = 500;

        private DateTime _stopAt;

        #endregion

        #region Event: IGlyphTimerTask

        public event EventHandler<GlyphTimerElapsedEventArgs> TimerElapsed;

        #endregion

        #region Constructors and Events

        public GlyphTimerTask()
            : base(GlyphInterval) {
            this.ThreadedTimer = new Timer(new TimerCallback(this.OnTimerCallback), null, -1, OneSecondInterval);
        }

        #endregion

        #region Method: IGlyphTimerTask

        public void Change(int period) {
            // Periods under 50 ms are ignored; an accepted period restarts the timer with an
            // immediate first tick.
            if (period < 50) {
                return;
            }

            this.IntervalPeriod = (uint)period;
            this.ThreadedTimer.Change(0, this.IntervalPeriod);
        }

        public void StopAfter(TimeSpan duration) {
            // Measured from Started, so this must follow Start; e.g. Started 10:00:00 plus 3 s
            // stops at the first tick after 10:00:03.
            _stopAt = this.Started + duration;
        }

        #endregion

        #region Method: TimerTask

        protected override void OnTimerCallback(Object state) {
            if (this.InitialPeriod) {
                this.ThreadedTimer.Change(0, this.IntervalPeriod);
                this.InitialPeriod = false;
                return;
            }

            if (this.TimerElapsed == null) {
                return;
            }

            this.TimerElapsed(this, new GlyphTimerElapsedEventArgs(DateTime.Now));

            // A default DateTime has zero ticks, meaning no limit is set.
            if (_stopAt.Ticks <= 0) {
                return;
            }

            if (DateTime.Now.Ticks > _stopAt.Ticks) {
                this.Stop(false);
                _stopAt = new DateTime();
                this.TimerElapsed(this, new GlyphTimerElapsedEventArgs(_stopAt));
            }
        }

        #endregion
    }
}
