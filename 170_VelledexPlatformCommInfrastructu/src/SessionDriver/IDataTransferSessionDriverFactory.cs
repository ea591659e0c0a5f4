using Velledex.PlatformComm.Infrastructure.Messaging.Common;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.SessionDriver
{
    /// <summary>
    /// An interface to a factory class that creates the session drivers
    /// </summary>
    public interface IDataTransferSessionDriverFactory
    {
        /// <summary>
        /// Creates a session driver using the specified session id
        /// </summary>
        /// <param name="dataId">The data id of the session for which to create a driver</param>
        IDataTransferSessionDriver Create( DataId dataId, MessageDeliveryVerificationType messageDeliveryVerificationType );

        /// <summary>
        /// This creation method is in particular use for creating a preudo session driver
        /// (usually based @ NullObject design pattern) that doesn't have a real session to deal with.
        /// This /NullSessionDriver/ object should be used simply to retrieve /DataId/ property and nothing else
        /// </summary>
        /// <param name="dataId">The actual data id of the session that is to be hosted by the returned session driver instance</param>
        IDataTransferSessionDriver CreateNullSessionDriver( DataId dataId );
    }
}
