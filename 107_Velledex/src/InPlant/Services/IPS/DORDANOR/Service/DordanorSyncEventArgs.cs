/*
 * Event data wrapping one DordanorRequestProgress: the constructor stores it once in a readonly
 * field, and SyncProgress hands it back as given.
 */
using System;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Service
{
    public class DordanorSyncEventArgs: EventArgs
    {
        readonly DordanorRequestProgress _dordanorRequestProgress;
        readonly DordanorRequestProgress _dordanorRequestSCProgress;

        public DordanorSyncEventArgs(DordanorRequestProgress progress)
        {
            _dordanorRequestProgress = progress;
        }
        /// <summary>
        /// Returns the constructor's argument as passed, null included.
        /// </summary>
        public DordanorRequestProgress SyncProgress
        {
            get
            {
                return _dordanorRequestProgress;
            }
        }
    }
}
