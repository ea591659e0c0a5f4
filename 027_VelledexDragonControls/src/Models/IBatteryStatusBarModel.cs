/*
 * Extends the status bar contract, with its Label and Fill, by a battery level and an event for
 * battery updates.
 */
using System;
using Velledex.Dragon.Device.Interface;
using Velledex.Dragon.Scheduler.Periodic.Interface;

namespace Velledex.Dragon.Controls.Models
{
    public interface IBatteryStatusBarModel : IStatusBarModel
    {
        #region Events

        event EventHandler<BatteryTimerElapsedEventArgs> UpdateBattery;

        #endregion
        
        #region Str. Members

        BatteryLevel Level { get; }

        #endregion
    }    
}
