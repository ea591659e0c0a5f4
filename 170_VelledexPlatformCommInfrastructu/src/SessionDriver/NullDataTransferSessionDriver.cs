/*
 * Stands in for a real session driver: every operation only writes a trace log entry tagged with
 * the data ID, so a transfer can go through create, reserve, write, pause, resume and delete
 * without any session existing. The DataId set by the constructor is the only state, and no call
 * order is enforced.
 */
using System;
using DragonLog = Velledex.Dragon.Utility.Log;

namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer.SessionDriver
{
    public class NullDataTransferSessionDriver : IDataTransferSessionDriver
    {
        /// <summary>
        /// The logger is taken once per instance from the shared log manager.
        /// </summary>
        private readonly DragonLog.ILog _log = DragonLog.LogManager.Logger;

        public NullDataTransferSessionDriver(DataId dataId)
        {
            DataId = dataId;
        }

        /// <summary>
        /// The private setter fixes the value after construction, and it appears in every log
        /// entry.
        /// </summary>
        public DataId DataId { get; private set; }

        public void Create(string workingFolder, string sourceApp, bool isSuspended)
        {
            _log.Trace("Null driver: creating the driven session (nothing to do). {0}", DataId);
        }

        public void Pause()
        {
            _log.Trace("Null driver: pausing the driven session (nothing to do). {0}", DataId);
        }

        public void ResumePaused()
        {
            _log.Trace("Null driver: resuming the driven session (nothing to do). {0}", DataId);
        }

        public void Reserve(DataDescriptor descriptor, string responseId, string correspondingRequestId)
        {
            _log.Trace("Null driver: reserving the driven session. {0}; Descriptor: {1}; Response ID: {2}; Corresponding Request ID: {3}", DataId, descriptor, responseId, correspondingRequestId);
            _log.Trace("Null driver: the driven session has been reserved");
        }

        /// <summary>
        /// dataBlock must not be null because its Length is read for the log message; the offset
        /// and bytes are otherwise discarded.
        /// </summary>
        public void Write(long offset, byte[] dataBlock, string responseId, string correspondingRequestId)
        {
            _log.Trace("Null driver: writing a data block into the driven session. {0}; Offset: {1}; Data Block Length: {2}; Response ID: {3}; Corresponding Request ID: {4}", DataId, offset, dataBlock.Length, responseId, correspondingRequestId);
            _log.Trace("Null driver: the data block has been written into the driven session");
        }

        /// <summary>
        /// The exception is only logged; it is not rethrown and ErrorCaptured is not raised.
        /// </summary>
        public void Error(Exception exception)
        {
            _log.Trace("Null driver: handled exception. {0}; Exception: {1}", DataId, exception);
        }

        public void Delete()
        {
            _log.Trace("Null driver: deleting the driven session (nothing to do). {0}", DataId);
        }

        /// <summary>
        /// Nothing in this class raises these events, so subscribers get no lifecycle or progress
        /// notifications from it.
        /// </summary>
        public event EventHandler Created;

        public event EventHandler Reserved;

        public event EventHandler Paused;

        public event EventHandler Resumed;

        public event EventHandler Cancelled;

        public event EventHandler Completed;

        public event EventHandler<ProgressReportedEventArgs> ProgressReported;

        public event EventHandler<ErrorCapturedEventArgs> ErrorCaptured;
    }
}
