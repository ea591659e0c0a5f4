using System;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.SessionDispatcher
{
    /// <summary>
    /// An interface to a data transfer session dispatcher
    /// </summary>
    public interface IDataTransferSessionDispatcher : IDisposable
    {
        /// <summary>
        /// Raised when the state of a session is changed (created, paused, deleted, etc.)
        /// </summary>
        event EventHandler<SessionStateChangedEventArgs> SessionStateChanged;

        /// <summary>
        /// Resumes dispatching to sessions. This method should be called after subscribing to this type's events
        /// </summary>
        void ResumeDispatching();

        /// <summary>
        /// Assigns the specified session id (i.e. data id) to a session instance which the underlying
        /// session driver will map to a specific session instance and then uinitiates a descriptor request to the specified
        /// datasource server and app
        /// </summary>
        /// <param name="dataId">The data id to be queried from the data source</param>
        /// <param name="destinationDirectory">The directory (full path) under which the corresponding datafile will be located</param>
        /// <param name="sourceApp">The CODESYS.V3 instance name that is hosting the datafile.</param>
        /// <param name="messageDeliveryVerificationType">The flags that specify required messaging attributes for delivery of the requests.</param>
        void InitiateSession( DataId dataId, string destinationDirectory, string sourceApp, MessageDeliveryVerificationType messageDeliveryVerificationType );

        /// <summary>
        /// Pauses the session with the corresponding data id
        /// </summary>
        /// <param name="dataId">The data id of the session to be paused</param>
        void PauseSession( DataId dataId );

        /// <summary>
        /// Resumes the session with the corresponding data id
        /// </summary>
        /// <param name="dataId">The data id of the session to be resumed</param>
        void ResumeSession( DataId dataId );

        /// <summary>
        /// Cancels the session with the corresponding data id and deletes all the temporary files associated
        /// with the session
        /// </summary>
        /// <param name="dataId">The data id of the session to be cancelled</param>
        void CancelSession( DataId dataId );
    }
}
