/*
 * Extends the status bar contract by a Bluetooth level and an event that carries Bluetooth timer
 * updates.
 */
using System;
using Velledex.Dragon.Scheduler.Periodic.Interface;

namespace Velledex.Dragon.Controls.Models
{
    public interface IBluetoothStatusBarModel : IStatusBarModel
    {
        #region Events

        event EventHandler<BluetoothTimerElapsedEventArgs> UpdateBluetooth;

        #endregion

        #region Properties

        BluetoothLevel Level { get; }

        #endregion
    }           
}
