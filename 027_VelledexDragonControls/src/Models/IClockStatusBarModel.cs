/*
 * Extends the status bar contract by the current time and an event raised with clock timer data.
 */
using System;
using Velledex.Dragon.Scheduler.Periodic.Interface;

namespace Velledex.Dragon.Controls.Models
{
    public interface IClockStatusBarModel : IStatusBarModel
    {
        #region Events

        event EventHandler<ClockTimerElapsedEventArgs> UpdateClock;

        #endregion

        #region Str. Members

        DateTime CurrentTime { get; }

        #endregion
    }
}
