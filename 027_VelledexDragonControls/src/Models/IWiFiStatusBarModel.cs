/*
 * Extends the status bar contract by a WiFi level and an event that carries WiFi timer updates.
 */
using System;
using Velledex.Dragon.Scheduler.Periodic.Interface;

namespace Velledex.Dragon.Controls.Models
{
    public interface IWiFiStatusBarModel : IStatusBarModel
    {
        #region Events

        event EventHandler<WiFiTimerElapsedEventArgs> UpdateWiFi;

        #endregion

        #region Service Layer

        WiFiLevel Level { get; }

        #endregion
    }    
}
