using System;
using System.Runtime.InteropServices;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;

namespace Velledex.PlatformComm.Infrastructure.Common.DataTransfer
{
    /// <summary>
    /// Represents a memory-mapped file-based data sender
    /// </summary>
    public class MmfDataSender : DisposableResourceBase32, IDataSender
    {
        private readonly IntPtr _dataWritten;
        private readonly IntPtr _dataRead;

        /// <summary>
        /// Initializes the MMF-based sender
        /// </summary>
        /// <param name="sectionName"> The name of the remote receiver / sender that send the data </param>
        public MmfDataSender(string sectionName)
        {
            if (string.IsNullOrEmpty(sectionName))
                throw new ArgumentException("The section name cannot be empty", "sectionName");

            try
            {
                using (var attributes = new ManagedSecurityAttributes())
                {
                    bool _;
                    var dataWrittenEventName = string.Format(Constants.DataWrittenEventName, sectionName);
                    // These are auto-reset events named after the section. The receiver of that
                    // name opens the read event, and PlatformBuffer opens the written event.
                    _dataWritten = Native.CreateEvent(attributes.Pointer, false, false, dataWrittenEventName, out _);
                    var dataReadEventName = string.Format(Constants.DataReadEventName, sectionName);
                    _dataRead = Native.CreateEvent(attributes.Pointer, false, false, dataReadEventName, out _);
                }
            }
            catch
            {
                if (_dataWritten != IntPtr.Zero) Native.CloseHandle(_dataWritten);
                if (_dataRead != IntPtr.Zero) Native.CloseHandle(_dataRead);
                throw;
            }

            Sync.FinishInitialization();
        }

        protected override void HandleDisposing()
        {
            // Setting the read event releases a Send on this instance that is still blocked
            // waiting for it.
            if (_dataWritten != IntPtr.Zero)
            {
                Native.CloseHandle(_dataWritten);
                Native.SetEvent(_dataRead);
            }

            if (_dataRead != IntPtr.Zero)
            {
                Native.CloseHandle(_dataRead);
            }
        }

        /// <summary>
        /// Sends data to the target 'Receiver'
        /// </summary>
        public void Send(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("data");

            // An empty array is still sent and is delivered as a zero length.
            if (data.Length > Constants.PlatformBufferSize)
            {
                var message = string.Format(
                    "The data length exceeds the size of the MMF receiver's incoming buffer. Maximum allowed size: {0}. Actual size: {1}",
                    Constants.PlatformBufferSize, data.Length);
                throw new ArgumentException(message, "data");
            }

            // There are up to 10 attempts, 200 ms apart, for lock or write failures. A timeout
            // from the receiver is rethrown at once and is not retried.
            int retryCount = 10;
            Exception lastException = null;
            
            while (retryCount-- > 0)
            {
                try
                {
                    // The named lock spans the whole write, signal and wait cycle, so one sender
                    // at a time uses the single shared buffer across processes.
                    using (NamedLock.Create(Constants.PlatformBufferName))
                    {
                        // Put the data length to the beginning of the buffer
                        Marshal.WriteInt32(PlatformBuffer.Address, data.Length);
                        // Copy the data to the local buffer
                        Marshal.Copy(data, 0, PlatformBuffer.Address + 4, data.Length);

                        // Indicate that there is data in buffer
                        Native.SetEvent(_dataWritten);
                        // Wait until other party receive it, and send the 'Received' event
                        Native.SetEvent(PlatformBuffer.HasDataEventHandle);

                        // The written event is set before HasData, so the monitor thread finds it
                        // already signalled when it wakes.
                        try
                        {
                            // This waits at most 2000 ms for the receiver to copy the data out.
                            var dataReceived = Native.WaitForSingleObject(_dataRead, Constants.EventAwaitingTimeoutMilliseconds);
                            if (!dataReceived)
                            {
                                // Timed out. Indicate that other party is knows noting about the data
                                Native.ResetEvent(_dataWritten);
                                // Resetting the written event first keeps a later monitor pass
                                // from delivering data nobody waits for.
                                throw new TimeoutException(
                                    "Did not receive the 'Data Read' event during the timeout interval");
                            }
                        }
                        finally
                        {
                            // The party is informed, let it know that the buffer is not interesting anymare
                            Native.ResetEvent(PlatformBuffer.HasDataEventHandle);
                        }

                        // Breaking here leaves retryCount at 0 or more, so the check below passes.
                        break; //stop try loop
                    }
                }
                catch (TimeoutException)
                {
                    // This is thrown by the inner block, we should proceed with exception
                    throw;
                }
                catch (Exception ex)
                {
                    LogManager.Logger.Warn("Warning: Exception caught creating Send() NamedLock, retryCount= {0}- {1}", retryCount, ex.Message);
                    lastException = ex;
                    System.Threading.Thread.Sleep(200); //allow another thread time to release lock
                }
            }

            // Only the loop ending on its own reaches -1. For example, after 10 failures the final
            // test 0 > 0 decrements it to -1.
            if (retryCount < 0)
            {
                //if we get here, all retries have been exhausted
                throw new Exception("Error: unable to obtain access to MMF lock.", lastException);
            }

        }
    }
}
