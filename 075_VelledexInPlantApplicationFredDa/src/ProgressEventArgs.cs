/*
 * Event data that carries a single progress percentage to progress-reporting event handlers.
 */
using System;

namespace Velledex.InPlant.Application.Fred.DataAccessServices
{
    public class ProgressEventArgs : EventArgs
    {
        #region Properties 
        public double ProgressPercent { get; set; }
        #endregion
    }
}
