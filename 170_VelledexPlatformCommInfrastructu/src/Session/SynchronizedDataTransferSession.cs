/*
 * Wraps an IDataTransferSession and passes every property, method and the ReservationProgress
 * event straight to it. Exclusive access comes from AcquireLock and ReleaseLock, which use a
 * Monitor on the wrapped instance. A caller puts a sequence of session calls between those two
 * methods. Any other code that locks the same wrapped object competes for that same lock.
 */
using System;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.Session
{
    /// <summary>
    /// This decorator class provides thread safe access to all public methods of the wrapped
    /// IDataTransferSession instance by enforcing synchronization
    /// </summary>
    public class SynchronizedDataTransferSession : IDataTransferSession
    {
        /// <summary>
        /// Set once in the constructor and never null afterwards; it is both the target of every
        /// forwarded call and the Monitor lock object.
        /// </summary>
        private readonly IDataTransferSession _underlyingSession;

        /// <summary>
        /// Raised when reservation against disk is in progress
        /// </summary>
        public event EventHandler<ReservationProgressEventArgs> ReservationProgress
        {
            // Handlers are attached to the wrapped session itself, so subscribing through this
            // wrapper or through the wrapped instance reaches the same event.
            add { this._underlyingSession.ReservationProgress += value; }
            remove { this._underlyingSession.ReservationProgress -= value; }
        }

        public SynchronizedDataTransferSession( IDataTransferSession underlyingSession )
        {
            // Rejects null up front, since every member of this class dereferences the wrapped
            // session.
            if ( underlyingSession == null ) throw new ArgumentNullException( "underlyingSession" );

            this._underlyingSession = underlyingSession;
        }

        public string SessionId
        {
            get { return _underlyingSession.SessionId; }
        }

        public string WorkingFolder
        {
            get { return _underlyingSession.WorkingFolder; }
        }

        public bool IsReserved
        {
            get { return _underlyingSession.IsReserved; }
        }

        public DateTime CreationDate
        {
            get { return _underlyingSession.CreationDate; }
        }

        public string StorageSlotName
        {
            get { return _underlyingSession.StorageSlotName; }
        }

        public string SourceServer
        {
            get { return _underlyingSession.SourceServer; }
        }

        public string SourceApp
        {
            get { return _underlyingSession.SourceApp; }
        }

        public long BytesReserved
        {
            get { return _underlyingSession.BytesReserved; }
        }

        public long BytesWritten
        {
            get { return _underlyingSession.BytesWritten; }
        }

        public bool IsFinished
        {
            get { return _underlyingSession.IsFinished; }
        }

        public bool IsPaused
        {
            get { return _underlyingSession.IsPaused; }
            set { _underlyingSession.IsPaused = value; }
        }

        public void AssignStorageSlotName( string storageSlotName )
        {
            _underlyingSession.AssignStorageSlotName( storageSlotName );
        }

        public void Reserve( long numberOfBytes )
        {
            _underlyingSession.Reserve( numberOfBytes );
        }

        public void Unreserve()
        {
            _underlyingSession.Unreserve();
        }

        public void Write( long offset, byte[] buffer )
        {
            _underlyingSession.Write( offset, buffer );
        }

        public void Finish()
        {
            _underlyingSession.Finish();
        }

        /// <summary>
        /// Acquires the exclusive access to this instance
        /// </summary>
        public void AcquireLock()
        {
            // Monitor locks are reentrant: the same thread may call this more than once and then
            // needs one ReleaseLock for each call.
            System.Threading.Monitor.Enter( _underlyingSession );
        }

        /// <summary>
        /// Releases the exclusive access to this instance
        /// </summary>
        public void ReleaseLock()
        {
            // Must run on the thread that called AcquireLock; otherwise Monitor.Exit throws
            // SynchronizationLockException.
            System.Threading.Monitor.Exit( _underlyingSession );
        }
    }
}
