/*
 * Carries one progress percentage for an event. The value is stored as given, with no range check.
 */
using System;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.SessionDriver
{
    public class ProgressReportedEventArgs : EventArgs
    {
        public ProgressReportedEventArgs(double progressPercentage)
        {
            ProgressPercentage = progressPercentage;
        }

        public double ProgressPercentage { get; private set; }
    }
}
