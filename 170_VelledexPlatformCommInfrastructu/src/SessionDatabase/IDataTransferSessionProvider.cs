using System.Collections.Generic;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.SessionDatabase
{
    /// <summary>
    /// An interface to a type that is able to retrieve available data transfer sessions
    /// </summary>
    public interface IDataTransferSessionProvider
    {
        /// <summary>
        /// Retrieves the collection of available session ids (which are also file IDs)
        /// </summary>
        IEnumerable<DataId> GetSessionIds();
    }
}
