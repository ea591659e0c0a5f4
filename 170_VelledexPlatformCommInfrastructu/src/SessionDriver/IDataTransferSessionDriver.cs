using System;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.SessionDriver
{
    /// <summary>
    /// An interface to a wrapper around a driver that empowers the data manager with
    /// the knowledge about where to request messages for the file chunks or the descriptor
    /// </summary>
    public interface IDataTransferSessionDriver
    {
        /// <summary>
        /// Raised when the session is has been created (state reset)
        /// </summary>
        event EventHandler Created;

        /// <summary>
        /// Raised when the session has been reserved for a given number of bytes
        /// </summary>
        event EventHandler Reserved;

        /// <summary>
        /// Raised when the session has been paused
        /// </summary>
        event EventHandler Paused;

        /// <summary>
        /// Raised when the session has been resumed
        /// </summary>
        event EventHandler Resumed;

        /// <summary>
        /// Raised when the session has been cancelled
        /// </summary>
        event EventHandler Cancelled;

        /// <summary>
        /// Raised when the session has been completed
        /// </summary>
        event EventHandler Completed;

        /// <summary>
        /// Raised to report the session's progress
        /// </summary>
        event EventHandler<ProgressReportedEventArgs> ProgressReported;

        /// <summary>
        /// Raised when the underlying mechanism has encapsulated an exception
        /// </summary>
        event EventHandler<ErrorCapturedEventArgs> ErrorCaptured;

        /// <summary>
        /// The unique identifier of the session and the data which is being handled
        /// </summary>
        DataId DataId { get; }

        /// <summary>
        /// Creates the session's folder and all other necessary tools
        /// </summary>
        /// <param name="workingFolder">A value specifying the target folder</param>
        /// <param name="sourceApp">ThE name of the app that is hosting the contents</param>
        /// <param name="isSuspended">True if the session is to be suspended</param>
        void Create( string workingFolder, string sourceApp, bool isSuspended );

        /// <summary>
        /// Pauses the session and ignores all the incoming messages until it is resumed
        /// This method does not make changes to the data source as, for example, a Finish() message
        /// </summary>
        void Pause();

        /// <summary>
        /// Resumes an existing session. If the session is to be started, the Create( workingFolder, destAppFullName, false )
        /// is to be called.
        /// This method does not make changes to the data source as, for example, a Finish() message
        /// </summary>
        void ResumePaused();

        /// <summary>
        /// Requests the details of the data source, in particular, the size of the data or
        /// of the varaibles to be descriptor to transfer
        /// This method does not make changes to the data source as, for example, a Reserve() message
        /// </summary>
        /// <param name="descriptor">The descriptor of the data to be reserved</param>
        /// <param name="responseId">The ResponseId value of the corresponding response message that will be 
        /// received from the source</param>
        /// <param name="correspondingRequestId">The request ID of the corresponding request to be paired with the reserve message</param>
        void Reserve( DataDescriptor descriptor, string responseId, string correspondingRequestId );

        /// <summary>
        /// Retrieves a block of data and appends it to the content of the file
        /// This method does not make changes to the data source as, for example, a Write() message
        /// </summary>
        /// <param name="offset">The offset at which to write the blocked data</param>
        /// <param name="dataBlock">The datablock to be written to the currenlty downloading file</param>
        /// <param name="responseId">The ResponseId value of the corresponding response message that will be
        /// received from the source</param>
        /// <param name="correspondingRequestId">The request ID of the corresponding request to be paired with the response message</param>
        void Write( long offset, byte[] dataBlock, string responseId, string correspondingRequestId );

        /// <summary>
        /// Accepts an inbound error received from underlying data transfer protocol subsystem
        /// </summary>
        /// <param name="exception">The exception instance that represents ther inbound error</param>
        void Error( Exception exception );

        /// <summary>
        /// Deletes the session folder and removes the working copy
        /// </summary>
        void Delete();
    }
}
