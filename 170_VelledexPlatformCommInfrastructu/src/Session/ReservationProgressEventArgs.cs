/*
 * Carries a reservation's progress as two byte counts fixed in the constructor. No check ties
 * BytesReserved to TotalBytesToReserve or rejects negative values.
 */
using System;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.Session
{
    public class ReservationProgressEventArgs: EventArgs
    {
        public ReservationProgressEventArgs(long bytesReserved, long totalBytesToReserve)
        {
            BytesReserved = bytesReserved;
            TotalBytesToReserve = totalBytesToReserve;
        }

        public long BytesReserved { get; private set; }
        public long TotalBytesToReserve { get; private set; }
    }
}
