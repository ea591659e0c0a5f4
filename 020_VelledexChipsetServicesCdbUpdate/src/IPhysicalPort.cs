/*
 * Byte-level port contract that sends a buffer and receives into a buffer passed by reference.
 */
using System;

namespace Velledex.ChipsetServices.CdbUpdate.Interfaces
{
    public interface IPhysicalPort
    {
        Boolean SendData( Byte[] txData );
        Int32 RcvData( ref Byte[] rxdata );
    }
}
