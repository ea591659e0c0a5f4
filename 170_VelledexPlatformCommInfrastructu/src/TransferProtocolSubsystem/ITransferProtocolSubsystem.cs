using Velledex.PlatformComm.Infrastructure.Messaging.Common;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.TransferProtocolSubsystem
{
    /// <summary>
    /// An interface to a data transfer messaging subsystem
    /// </summary>
    public interface ITransferProtocolSubsystem
    {
        /// <summary>
        /// Raises to a request a data descriptor to be sent from the specified remote server and app for a given data id
        /// </summary>
        /// <param name="server">The name of the server the data is being requested from</param>
        /// <param name="app">The name of the CODESYS.V3 instance the data is being requested from</param>
        /// <param name="dataId">The unique ID of the data to be transfered</param>
        /// <param name="requestId">The unique ID to be generated and returned for each request orignated here</param>
        /// <param name="messageDeliveryVerificationType">The flags that specify required messaging attributes for delivery of the requests.</param>
        void RequestDataDescriptor( string server, string app, string dataId, out string requestId, MessageDeliveryVerificationType messageDeliveryVerificationType );

        /// <summary>
        /// Raises to a request a data descriptor to be sent from the specified remote server and app for a given data id
        /// </summary>
        /// <param name="server">The name of the server the data is being requested from</param>
        /// <param name="app">The name of the CODESYS.V3 instance the data is being requested from</param>
        /// <param name="dataId">The unique ID of the data to be transfered</param>
        /// <param name="offset">The offset that the requested block will be put inside the data file</param>
        /// <param name="length">The number of bytes the requested block will contain</param>
        /// <param name="requestId">The unique ID to be generated and returned for each request orignated here</param>
        /// <param name="messageDeliveryVerificationType">The flags that specify required messaging attributes for delivery of the requests.</param>
        void RequestDataBlock( string server, string app, string dataId, long offset, long length, out string requestId, MessageDeliveryVerificationType messageDeliveryVerificationType );
    }
}
