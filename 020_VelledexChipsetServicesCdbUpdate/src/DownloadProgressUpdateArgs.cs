/*
 * Event data that carries a download's progress as an unsigned percent.
 */
using System;

namespace Velledex.ChipsetServices.CdbUpdate.Interfaces
{
    public class DownloadProgressUpdateArgs : EventArgs
    {
        public UInt32 Percent { get; set; }
    }
}
