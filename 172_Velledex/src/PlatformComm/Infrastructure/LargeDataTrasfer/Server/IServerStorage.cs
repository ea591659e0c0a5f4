/*
 * Contract for a server-side data source: list item IDs, describe one item, and read a byte range
 * from it.
 */
using System;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.Server
{
    public interface IServerStorage : IDisposable
    {
        string[] GetDataItems();

        DataDescriptor GetDataDescriptor(string dataItemId);

        byte[] GetData(DataRequestParameters parameters);
    }
}
