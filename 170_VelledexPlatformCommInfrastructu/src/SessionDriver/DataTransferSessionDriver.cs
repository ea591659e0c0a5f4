/*
 * Drives one large-data download session identified by a DataId. It creates the session record,
 * asks the remote side for a data descriptor, and reserves local storage of the described size. It
 * then keeps a bounded number of block requests in flight until every extent is written, and at
 * that point it finishes and removes the session. Every operation that touches the session first
 * takes exclusive access through the thread-safe session database and releases it in a finally
 * block. Replies are handled only when their corresponding request ID was remembered by this
 * driver. Progress is raised in steps, first a reservation share and then a writing share.
 */
using System;
using Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.Session;
using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.ThreadSafeSessionDatabase;
using Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.TransferProtocolSubsystem;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.SessionDriver
{
    /// <summary>
    /// Holds per-driver state that is shared across calls: the request memo, the extent storage and
    /// the progress counters. The session data itself lives in the session database and is only
    /// touched under exclusive access.
    /// </summary>
    public class DataTransferSessionDriver: IDataTransferSessionDriver
    {
        public event EventHandler Created;
        public event EventHandler Reserved;
        public event EventHandler Paused;
        public event EventHandler Resumed;
        public event EventHandler Cancelled;
        public event EventHandler Completed;
        public event EventHandler<ProgressReportedEventArgs> ProgressReported;
        public event EventHandler<ErrorCapturedEventArgs> ErrorCaptured;

        /// <summary>
        /// These weights are used only in Reserve, where they size the reservation share of the
        /// progress scale relative to the writing share; the worked example there shows the
        /// arithmetic.
        /// </summary>
        private const double OverallProgressParameterRateOfReserving = 2721941;
        private const double OverallProgressParameterRateOfWriting = 340243;

        private readonly ILog _log = LogManager.Logger;
        private readonly ITransferProtocolSubsystem _transferProtocolSubsystem;
        private readonly IThreadSafeSessionDatabase _threadSafeSessionDatabase;
        private readonly int                        _transferBufferSize;
        private readonly int                        _maxNumberOfParallelDataBlockRequests;
        /// <summary>
        /// Request IDs this driver has sent. Reserve and Write ignore any response whose
        /// corresponding request ID is not recognized here.
        /// </summary>
        private readonly RequestsMemo _ourRequestsMemo = new RequestsMemo();
        /// <summary>
        /// Tracks, per session, which extents are written or requested and how many block requests
        /// are in flight. Write, Reserve and RequestDataBlockOrFinish all consult it.
        /// </summary>
        private readonly SessionExtentStorage _extentStorage = new SessionExtentStorage();
        /// <summary>
        /// Step counts for the two progress phases, set in Reserve. The counters below count steps
        /// already reported and are reset to zero there.
        /// </summary>
        private int _numberOfReservationEvents;
        private int _numberOfWritingEvents;
        private int _eventCounterForReservation;
        private int _eventCounterForWriting;
        private readonly MessageDeliveryVerificationType _messageDeliveryVerificationType;
        /// <summary>
        /// This instance is static, so it is shared by every driver; it picks the back-off delay in
        /// Error.
        /// </summary>
        private static readonly Random random = new Random();

        /// <summary>
        /// Null checks log before throwing. The numeric settings are stored as given;
        /// transferBufferSize later serves as a divisor in Reserve and as the block length limit in
        /// RequestDataBlockOrFinish.
        /// </summary>
        public DataTransferSessionDriver(ITransferProtocolSubsystem transferProtocolSubsystem, IThreadSafeSessionDatabase threadSafeSessionDatabase, DataId dataId, int transferBufferSize, int maxNumberOfParallelDataBlockRequests, MessageDeliveryVerificationType messageDeliveryVerificationType)
        {
            if (transferProtocolSubsystem == null)
            {
                _log.Error("The transfer protocol subsystem is null");
                throw new ArgumentNullException("transferProtocolSubsystem");
            }
            if (threadSafeSessionDatabase == null)
            {
                _log.Error("The session database is null");
                throw new ArgumentNullException("threadSafeSessionDatabase"); 
            } 
            if (dataId == null)
            {
                _log.Error("The dataId is null"); 
                throw new ArgumentNullException("dataId");
            }

            _transferProtocolSubsystem = transferProtocolSubsystem;
            _threadSafeSessionDatabase = threadSafeSessionDatabase;
            _transferBufferSize = transferBufferSize;
            _maxNumberOfParallelDataBlockRequests = maxNumberOfParallelDataBlockRequests;
            _messageDeliveryVerificationType = messageDeliveryVerificationType;

            DataId = dataId;
        }

        public DataId DataId { get; private set;}

        /// <summary>
        /// Exceptions from the database or protocol layer are caught and surfaced through
        /// ErrorCaptured, so callers see no throw from this method.
        /// </summary>
        public void Create(string workingFolder, string sourceApp, bool isSuspended)
        {
            _log.Trace("Creating the driven session. {0}", DataId);

            try
            {
                _threadSafeSessionDatabase.Create(DataId, workingFolder, sourceApp);
                
                OnCreated();

                // A suspended session is marked paused immediately and no descriptor is requested.
                // ResumePaused sends that request later because the session is still unreserved.
                if (isSuspended)
                {
                    var session = _threadSafeSessionDatabase.TryAcquireExclusiveAccess(DataId);
                    if (session == null)
                    {
                        _log.Warn("Couldn't pause the driven session: it does not exist. {0}", DataId);
                        // Returning here skips the final trace line, but Created has already been
                        // raised.
                        return;
                    }
                    try
                    {
                        session.IsPaused = true;

                        OnPaused();
                    }
                    finally
                    {
                        _threadSafeSessionDatabase.ReleaseExclusiveAccess(session);
                    }
                }
                else
                {
                    string requestId;
                    _transferProtocolSubsystem.RequestDataDescriptor(DataId.SourceServer, sourceApp, DataId.Id, out requestId, _messageDeliveryVerificationType);
                    // Remembering the ID lets Reserve accept the descriptor response that names
                    // it.
                    _ourRequestsMemo.RememberRequest(requestId);
                }
                
                _log.Trace("The driven session has been created");
            }
            catch (Exception e)
            {
                _log.Warn("An exception is caught during the driven session creation: {0}", e);

                OnErrorCaptured(new ErrorCapturedEventArgs(e));
            }
        }

        /// <summary>
        /// Pause only sets the flag. Block requests already sent are still answered and written by
        /// Write, but no new requests are issued and no writing progress is reported while the
        /// session is paused.
        /// </summary>
        public void Pause()
        {
            _log.Trace("Pausing the driven session. {0}", DataId);

            var session = _threadSafeSessionDatabase.TryAcquireExclusiveAccess(DataId);
            if (session == null)
            {
                _log.Warn("Couldn't pause the driven session: it does not exist. {0}", DataId);
                return;
            }
            try
            {
                session.IsPaused = true;

                OnPaused();
            }
            finally
            {
                _threadSafeSessionDatabase.ReleaseExclusiveAccess(session);
            }
            
            _log.Trace("The driven session has been paused");
        }

        /// <summary>
        /// When the session is not paused, this method does nothing beyond acquiring and releasing
        /// access. Unlike Create, it does not catch exceptions; the finally block still releases
        /// the session.
        /// </summary>
        public void ResumePaused()
        {
            _log.Trace("Resuming the driven session. {0}", DataId);

            var session = _threadSafeSessionDatabase.TryAcquireExclusiveAccess(DataId);
            if (session == null)
            {
                _log.Warn("Couldn't resume the driven session: it does not exist. {0}", DataId);
                return;
            }
            try
            {
                if (session.IsPaused)
                {
                    session.IsPaused = false;

                    OnResumed();
                    
                    // IsReserved shows which phase was interrupted. Without a reservation the
                    // transfer restarts from the descriptor request; otherwise it continues from
                    // the next unrequested extent.
                    if (!session.IsReserved)
                    {
                        _log.Trace("The driven session is not reserved, requesting a data descriptor");

                        string requestId;
                        _transferProtocolSubsystem.RequestDataDescriptor(DataId.SourceServer, session.SourceApp, DataId.Id, out requestId, _messageDeliveryVerificationType);
                        _ourRequestsMemo.RememberRequest(requestId);
                    }
                    else
                    {
                        _log.Trace("The driven session is reserved, requesting a data block");

                        RequestDataBlockOrFinish(session);
                    }
                }
            }
            finally
            {
                _threadSafeSessionDatabase.ReleaseExclusiveAccess(session);
            }
            
            _log.Trace("The driven session has been resumed");
        }
        
        public void Reserve(DataDescriptor descriptor, string responseId, string correspondingRequestId)
        {
            _log.Trace("Reserving the driven session. {0}; Descriptor: {1}; Response ID: {2}; Corresponding Request ID: {3}", DataId, descriptor, responseId, correspondingRequestId);

            // These checks run before the try block, so they throw rather than raising
            // ErrorCaptured.
            if (descriptor == null) 
            {
                _log.Error("The descriptor is null");
                throw new ArgumentNullException("descriptor"); 
            } 
            if (responseId == null)
            {
                _log.Error("The response Id is null"); 
                throw new ArgumentNullException("responseId");
            }
            if (correspondingRequestId == null)
            {
                _log.Error("The corresponding request Id is null"); 
                throw new ArgumentNullException("correspondingRequestId");
            }

            // Only a response to a request this driver remembered is handled. Anything else is
            // logged and dropped, and the trailing trace line still runs.
            if (_ourRequestsMemo.RecognizeRequestAndForgetIfSucceeded(correspondingRequestId))
            {
                IDataTransferSession session = null;

                try
                {
                    session = _threadSafeSessionDatabase.TryAcquireExclusiveAccess(DataId);
                    if (session != null)
                    {
                        // The handler is attached only for the duration of session.Reserve and
                        // detached in the finally block. This way, reservation progress from this
                        // call reaches SessionReservationProgress.
                        session.ReservationProgress += SessionReservationProgress;
                        // Both step counts scale with the number of buffers in the descriptor
                        // size. Example: Size 1,000,000 and buffer 1,000 give 1,000 writing steps
                        // and round(1,000,000 × 340243 / (2721941 × 1,000)) = 125 reservation
                        // steps. Reservation then covers 125/1,125 ≈ 11.1% of the scale. A size
                        // under half a buffer rounds the writing steps to 0.
                        _numberOfReservationEvents = (int) Math.Round(descriptor.Size * OverallProgressParameterRateOfWriting / (OverallProgressParameterRateOfReserving * _transferBufferSize));
                        _numberOfWritingEvents = (int)Math.Round(1.0 * descriptor.Size / _transferBufferSize);
                        _eventCounterForReservation = 0;
                        _eventCounterForWriting = 0;

                        session.AssignStorageSlotName(descriptor.Name);
                        session.Reserve(descriptor.Size);
                        
                        // Reserved is raised while exclusive access is still held, so its handlers
                        // run inside the lock.
                        OnReserved();
                    }
                    else
                    {
                        _log.Warn("Couldn't handle the data descriptor: the driven session does not exist. {0}", DataId);
                    }

                    if (session != null)
                    {
                        // Starts the first batch of block requests, or finishes at once if the
                        // extent storage already reports the session complete.
                        RequestDataBlockOrFinish(session);
                    }
                }
                catch (Exception e)
                {
                    _log.Warn("An exception is caught during the driven session reserving: {0}", e);

                    OnErrorCaptured(new ErrorCapturedEventArgs(e));
                }
                finally
                {
                    if (session != null)
                    {
                        session.ReservationProgress -= SessionReservationProgress;

                        _threadSafeSessionDatabase.ReleaseExclusiveAccess(session);
                    }
                }                
            }
            else
            {
                _log.Warn("The response was not requested");
            }

            _log.Trace("The driven session has been reserved");
        }

        /// <summary>
        /// Handles one requested block: it writes the block, records its extent, reports progress,
        /// frees the block's in-flight slot, and then tops up the requests or finishes.
        /// </summary>
        public void Write(long offset, byte[] dataBlock, string responseId, string correspondingRequestId)
        {
            _log.Trace("Writing a data block into the driven session. {0}; Offset: {1}; Data Block Length: {2}; Response ID: {3}; Corresponding Request ID: {4}", DataId, offset, dataBlock.Length, responseId, correspondingRequestId);

            if (responseId == null)
            {
                _log.Error("The response Id is null"); 
                throw new ArgumentNullException("responseId");
            }
            if (correspondingRequestId == null)
            {
                _log.Error("The corresponding request Id is null"); 
                throw new ArgumentNullException("correspondingRequestId");
            }

            if (_ourRequestsMemo.RecognizeRequestAndForgetIfSucceeded(correspondingRequestId))
            {
                IDataTransferSession session = null;

                try
                {
                    session = _threadSafeSessionDatabase.TryAcquireExclusiveAccess(DataId);
                    if (session != null)
                    {
                        session.Write(offset, dataBlock);

                        // Records the written range in the extent storage that
                        // RequestDataBlockOrFinish consults when checking for completion.
                        _extentStorage.AppendExtentForWriting(session, new SessionExtent{ Offset = offset, Length = dataBlock.Length});
                    }
                    else
                    {
                        _log.Warn("Couldn't handle the data block: the driven session does not exist. {0}", DataId);
                    }

                    if (session != null)
                    {
                        // Writing steps are skipped while the session is paused. The zero check
                        // avoids dividing when Reserve rounded the writing steps to 0.
                        if (!session.IsPaused && _numberOfWritingEvents != 0)
                        {
                            // This is the threshold for the next step. Example: BytesReserved
                            // 1,000,000 with 1,000 steps puts step k+1 at (k+1)×1,000 bytes. At
                            // most one step is reported per block, even if the block crosses
                            // several thresholds.
                            var currentWritingEventThreshold = (_eventCounterForWriting + 1) * session.BytesReserved / _numberOfWritingEvents;
                            if (session.BytesWritten >= currentWritingEventThreshold)
                            {
                                _eventCounterForWriting++;
                                // Writing percentages start after the full reservation share. With
                                // 125 reservation steps and 1,000 writing steps, the first writing
                                // step reports 100×126/1,125 ≈ 11.2%.
                                OnProgressReported(new ProgressReportedEventArgs(100.0 * (_numberOfReservationEvents + _eventCounterForWriting) / (_numberOfReservationEvents + _numberOfWritingEvents)));
                            }
                        }

                        // Frees the in-flight slot taken when this block was requested, before
                        // asking for more, so the request loop can refill it.
                        _extentStorage.DecrementParallelRequests(session);

                        RequestDataBlockOrFinish(session);
                    }
                }
                catch (Exception e)
                {
                    _log.Warn("An exception is caught during writing the data block into the driven session: {0}", e);

                    OnErrorCaptured(new ErrorCapturedEventArgs(e));
                }
                finally
                {
                    if (session != null)
                    {
                        _threadSafeSessionDatabase.ReleaseExclusiveAccess(session);
                    }
                }
                
            }
            else
            {
                _log.Warn("The response was not requested");
            }

            _log.Trace("The data block has been written into the driven session");
        }

        /// <summary>
        /// Only ServerBusyException is retried; any other exception goes straight to ErrorCaptured.
        /// </summary>
        public void Error(Exception exception)
        {
            var serverBusyException = exception as ServerBusyException;
            if (serverBusyException != null)
            {
                // Blocks the calling thread for 1 to 9 whole seconds before retrying, because Next
                // excludes its upper bound. No session lock is held during the wait.
                System.Threading.Thread.Sleep(random.Next(1, 10) * 1000);
                // Acquire a session
                var session = _threadSafeSessionDatabase.TryAcquireExclusiveAccess(DataId);
                if (session == null)
                {
                    _log.Warn("Couldn't restore the driven session: it does not exist. {0}", DataId);
                    return;
                }
                try
                {
                    string requestId;
                    // Re-requests the same offset and size that the busy server rejected. The
                    // in-flight count is left unchanged, so the retry keeps the slot of the
                    // rejected request.
                    _transferProtocolSubsystem.RequestDataBlock(
                        session.SourceServer,
                        session.SourceApp,
                        session.SessionId,
                        serverBusyException.RequestParameters.Offset,
                        serverBusyException.RequestParameters.Size,
                        out requestId,
                        _messageDeliveryVerificationType);

                    _ourRequestsMemo.RememberRequest(requestId);
                }
                finally
                {
                    _threadSafeSessionDatabase.ReleaseExclusiveAccess(session);
                }
            }
            else
            {
                OnErrorCaptured(new ErrorCapturedEventArgs(exception));
            }
        }

        /// <summary>
        /// Unreserves the storage before removing the session from the database. Cancelled is
        /// raised only when the session existed.
        /// </summary>
        public void Delete()
        {
            _log.Trace("Deleting the driven session. {0}", DataId);

            IDataTransferSession session = null;

            try
            {
                session = _threadSafeSessionDatabase.TryAcquireExclusiveAccess(DataId);
                if (session != null)
                {
                    session.Unreserve();

                    _threadSafeSessionDatabase.Delete(session);

                    OnCancelled();
                }
                else
                {
                    _log.Warn("Couldn't cancel the driven session: it does not exist. {0}", DataId);
                }
            }
            catch (Exception e)
            {
                _log.Warn("An exception is caught during the driven session deleting: {0}", e);

                OnErrorCaptured(new ErrorCapturedEventArgs(e));
            }
            finally
            {
                if (session != null)
                {
                    _threadSafeSessionDatabase.ReleaseExclusiveAccess(session);
                }
            }
            
            _log.Trace("The driven session has been deleted");
        }
        
        /// <summary>
        /// The caller must hold exclusive access to the session. The method either finishes the
        /// session once the extent storage reports it complete, or keeps requesting blocks while
        /// the parallel limit allows.
        /// </summary>
        private void RequestDataBlockOrFinish(IDataTransferSession session)
        {
            _extentStorage.EnsureMapsInitialized(session);
            if (!_extentStorage.IsSessionComplete(session))
            {
                if (!session.IsPaused)
                {
                    _log.Trace("The driven session is not complete, requesting the next data block");

                    // Each pass claims one in-flight slot first. Example: with a limit of 4 and 1
                    // request in flight, this loop issues up to 3 new requests.
                    while (_extentStorage.TryIncrementParallelRequests(session, _maxNumberOfParallelDataBlockRequests))
                    {
                        SessionExtent nextExtent;
                        // When no unrequested extent is left, the claimed slot is handed back so
                        // the count matches the requests actually sent.
                        if (!_extentStorage.AllocateExtentForRequest(session, _transferBufferSize, out nextExtent))
                        {
                            _extentStorage.DecrementParallelRequests(session);
                            break;
                        }

                        string requestId;
                        _transferProtocolSubsystem.RequestDataBlock(
                            session.SourceServer,
                            session.SourceApp,
                            session.SessionId,
                            nextExtent.Offset,
                            nextExtent.Length,
                            out requestId,
                            _messageDeliveryVerificationType);
                        // Remembering each ID lets Write accept the matching block.
                        _ourRequestsMemo.RememberRequest(requestId);
                    }
                }
                else
                {
                    _log.Warn("The driven session is paused, skipping the next data block request. {0}", DataId);
                }
            }
            else
            {
                _log.Trace("The driven session is complete, reporting this");
                // Completed is raised after Finish and before the record and extent maps are
                // dropped. Callers still release exclusive access on the deleted session
                // afterwards, in their finally blocks.
                session.Finish();

                OnCompleted();

                _threadSafeSessionDatabase.Delete(session);
                _extentStorage.RemoveMaps(session);
            }
        }

        /// <summary>
        /// Raised by session.Reserve while Reserve holds the lock. It reports reservation steps on
        /// the same scale as writing steps: with 125 reservation and 1,000 writing steps, step 125
        /// reports 100×125/1,125 ≈ 11.1%.
        /// </summary>
        private void SessionReservationProgress(object sender, ReservationProgressEventArgs e)
        {
            if (_numberOfReservationEvents != 0)
            {
                // Example threshold: 1,000,000 bytes over 125 steps puts step k+1 at (k+1)×8,000
                // bytes.
                var currentReservationEventThreshold = (_eventCounterForReservation + 1)*e.TotalBytesToReserve/_numberOfReservationEvents;
                if (e.BytesReserved >= currentReservationEventThreshold)
                {
                    _eventCounterForReservation++;
                    OnProgressReported(new ProgressReportedEventArgs(100.0*_eventCounterForReservation/(_numberOfReservationEvents + _numberOfWritingEvents)));
                }

            }
            
        }

        #region EventHandlers invocation methods

        /// <summary>
        /// Each raiser copies the delegate to a local variable first, so an unsubscription between
        /// the null check and the call cannot lead to invoking null.
        /// </summary>
        private void OnCreated()
        {
            var created = Created;
            if (created != null)
            {
                created(this, EventArgs.Empty);
            }
        }

        private void OnReserved()
        {
            var reserved = Reserved;
            if (reserved != null)
            {
                reserved(this, EventArgs.Empty);
            }
        }

        private void OnPaused()
        {
            var paused = Paused;
            if (paused != null)
            {
                paused(this, EventArgs.Empty);
            }
        }

        private void OnResumed()
        {
            var resumed = Resumed;
            if (resumed != null)
            {
                resumed(this, EventArgs.Empty);
            }
        }



        private void OnCancelled()
        {
            var cancelled = Cancelled;
            if (cancelled != null)
            {
                cancelled(this, EventArgs.Empty);
            }
        }

        private void OnCompleted()
        {
            var completed = Completed;
            if (completed != null)
            {
                completed(this, EventArgs.Empty);
            }
        }

        private void OnProgressReported(ProgressReportedEventArgs e)
        {
            var progressReported = ProgressReported;
            if (progressReported != null)
            {
                progressReported(this, e);
            }
        } 

        private void OnErrorCaptured(ErrorCapturedEventArgs e)
        {
            var errorCaptured = ErrorCaptured;
            if (errorCaptured != null)
            {
                errorCaptured(this, e);
            }
        }

        #endregion
    }
}
