using System;
using System.Runtime.InteropServices;
using Velledex.Dragon.Utility;

namespace Velledex.PlatformComm.Infrastructure.Common.DataTransfer
{
    /// <summary>
    /// Represents a memory-mapped file-based data receiver.
    /// It enqueues notifications about arrived data and invokes them sequentially,
    /// one after another as they go.
    /// </summary>
    public class QueuedMmfDataReceiver : DisposableResourceBase32, IDataReceiver
    {
        /// <summary>
        /// This behaves like MmfDataReceiver, except that callbacks go through the given queue
        /// processor instead of the thread pool.
        /// </summary>
        private readonly IntPtr _dataRead;
        private readonly string _name;
        private readonly CallbackQueueProcessor _callbackQueueProcessor;
        private Action<byte[]> _callback;

        /// <summary>
        /// Initializes new instance of the MMF-based receiver
        /// </summary>
        /// <param name="name"> The name of the receiver that receives the data </param>
        public QueuedMmfDataReceiver(string name, CallbackQueueProcessor callbackQueueProcessor)
        {
            if (name == null) throw new ArgumentNullException("name");
            if (callbackQueueProcessor == null) throw new ArgumentNullException("callbackQueueProcessor");

            _name = name;
            _callbackQueueProcessor = callbackQueueProcessor;

            try
            {
                using (var attributes = new ManagedSecurityAttributes())
                {
                    var dataReadEventName = string.Format(Constants.DataReadEventName, name);
                    bool _;
                    // This uses the same name as the sender's read event. Either side may create
                    // it first.
                    _dataRead = Native.CreateEvent(attributes.Pointer, false, false, dataReadEventName, out _);
                }
            }
            catch
            {
                if (_dataRead != IntPtr.Zero) Native.CloseHandle(_dataRead);
                throw;
            }
            
            Sync.FinishInitialization();
        }

        /// <summary>
        /// Subscribes to data receiving.
        /// </summary>
        public void SubscribeForDataReceiving(Action<byte[]> callback)
        {
            if (callback == null) throw new ArgumentNullException("callback");
            if (_callback != null) throw new InvalidOperationException("Already subscribed");

            _callback = callback;

            PlatformBuffer.SubscribeForDataReceiving(_name, Receive);
        }

        protected override void HandleDisposing()
        {
            if (_dataRead != IntPtr.Zero)
            {
                // Setting the event before closing it releases a sender still waiting for it.
                Native.SetEvent(_dataRead);
                Native.CloseHandle(_dataRead);
            }

            if (_callback != null) PlatformBuffer.UnsubscribeFromDataReceiving(_name);
        }

        private void Receive()
        {
            try
            {
                // The empty action only tests for disposal. A disposed receiver returns without
                // reading, so the sender times out.
                Sync.ExecuteEnsuringNotDisposed(() => { }); 
            }
            catch (ObjectDisposedException)
            {
                return;
            }
          
            // Get the data length
            var actualLength = Marshal.ReadInt32(PlatformBuffer.Address);
            // Get the data
            var data = new byte[actualLength];
            // The copy must finish before the read event is set, because the sender may then
            // release the lock and another write can follow.
            Marshal.Copy(PlatformBuffer.Address + 4, data, 0, data.Length);

            // Indicate that the data is read
            Native.SetEvent(_dataRead);

            // The captured array belongs to this call only, so later writes to the shared buffer
            // do not change it.
            _callbackQueueProcessor.Enqueue(() => _callback(data));
        }
    }
}
