/*
 * Owns the single memory-mapped buffer and the manual-reset "has data" event that all processes
 * share, and dispatches arrivals to receivers in this process. The type initializer runs on first
 * use of any member and creates or opens both objects under the named lock. It then starts a
 * background thread that waits on "has data" and polls each subscribed receiver's auto-reset "data
 * written" event. The callback of the first signaled receiver runs on that thread, under the same
 * lock that guards subscription changes.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using System.Threading;

namespace Velledex.PlatformComm.Infrastructure.Common.DataTransfer
{
    /// <summary>
    /// A static class that provides access to platform-wide buffer.
    /// It spawns a single thread that monitors all data readers for 'data arrived' events.
    /// </summary>
    internal static class PlatformBuffer
    {
        /// <summary>
        /// MmfDataSender sets this event after writing and resets it in a finally block after
        /// waiting for the reader; receivers only wait on it.
        /// </summary>
        public static IntPtr HasDataEventHandle;
        private static readonly Section Buffer;
        /// <summary>
        /// Receivers and Events hold the same keys and are both guarded by locking Receivers.
        /// </summary>
        private static readonly Dictionary<string, Action> Receivers = new Dictionary<string, Action>();
        private static readonly Dictionary<string, IntPtr> Events = new Dictionary<string, IntPtr>();


        static PlatformBuffer()
        {
            // We don't want several processes to check some pieces of memory,
            // so the NamedLock is required
            using (NamedLock.Create(Constants.PlatformBufferName))
            {
                // Create or open the memory-mapped buffer
                try
                {
                    Buffer = Section.Create(Constants.PlatformBufferName, Constants.PlatformBufferSize);
                }
                catch (Win32Exception)
                {
                    // Means that the buffer already exist. Open it
                    Buffer = Section.Open(Constants.PlatformBufferName, Constants.PlatformBufferSize);
                }
                catch (Exception ex) //possible managed exception from CreateFileMapping
                {
                    LogManager.Logger.Error("Unable to initialize MMF Platfrom Buffer {0}, Exception:{1}", Constants.PlatformBufferName, ex);
                    throw;
                }
                
                // Create the 'receiver ready' event
                try
                {
                    using (var attributes = new ManagedSecurityAttributes())
                    {
                        var eventName = string.Format(Constants.PlatformBufferHasDataEventName,
                                                      Constants.PlatformBufferName);
                        bool _;
                        // The event is manual-reset, so one Set wakes the waiting thread and the
                        // event stays signaled until a sender resets it; while it is set, the loop
                        // keeps polling.
                        HasDataEventHandle = Native.CreateEvent(attributes.Pointer, true, false, eventName, out _);
                    }
                }
                catch (Exception ex)//catch-all- possible managed exception from CreateEvent
                {
                    LogManager.Logger.Error("Unable to create receiver ready event for {0}, Exception:{1}", Constants.PlatformBufferName, ex);
                    throw;
                }

                var checkThread = new Thread(() =>
                {
                    // IsAlive is always true for the thread checking it, so the loop ends only
                    // with the process; IsBackground keeps the thread from holding the process
                    // open.
                    while (Thread.CurrentThread.IsAlive)
                    {
                        Native.WaitForSingleObject(HasDataEventHandle);

                        CheckForEvents();
                    }
                }) { Name = "MMF RECEIVER", IsBackground = true};

                checkThread.Start();
            }
        }

        /// <summary>
        /// The address of the mapped buffer in memory
        /// </summary>
        public static IntPtr Address
        {
            get { return Buffer.Address; }
        }


        /// <summary>
        /// Subscribes the receiver to the data arrival event
        /// </summary>
        public static void SubscribeForDataReceiving(string receiverName, Action callback)
        {
            if (receiverName == null) throw new ArgumentNullException("receiverName");
            if (callback == null) throw new ArgumentNullException("callback");

            using (var attributes = new ManagedSecurityAttributes())
            {
                var dataWrittenEventName = string.Format(Constants.DataWrittenEventName, receiverName);
                bool _;
                // This is the same name the sender formats for its "data written" event: receiver
                // "ui" shares "Local\DATA_WRITTEN_EVT_ui" when the local namespace is used.
                var dataWrittenEventHandle = Native.CreateEvent(attributes.Pointer, false, false, dataWrittenEventName,
                                                                out _);

                lock(Receivers)
                {
                    // Add throws ArgumentException for a name that is already subscribed.
                    Receivers.Add(receiverName, callback);
                    Events.Add(receiverName, dataWrittenEventHandle);
                }
            }
        }

        public static void UnsubscribeFromDataReceiving(string receiverName)
        {
            if (receiverName == null) throw new ArgumentNullException("receiverName");

            lock(Receivers)
            {
                // An unknown name throws KeyNotFoundException before either dictionary changes.
                Native.CloseHandle(Events[receiverName]);

                Receivers.Remove(receiverName);
                Events.Remove(receiverName);
            }
        }

        private static void CheckForEvents()
        {
            lock (Receivers)
            {
                foreach (var pair in Events)
                {
                    var name = pair.Key;
                    var handle = pair.Value;

                    // A zero-timeout poll, where a true result also consumes the auto-reset
                    // signal. With receivers "a" and "b" and only "b" written, "a" returns false,
                    // "b" returns true, and b's callback runs.
                    if (Native.WaitForSingleObject(handle, 0))
                    {
                        Receivers[name]();
                        // Only one receiver is served per wake; any other signaled event stays set
                        // and is found on a later pass while "has data" is still, or again, set.
                        return;
                    }
                }
            }
        }
    }
}
