/*
 * Receives byte payloads from another process through the shared platform buffer.
 * SubscribeForDataReceiving registers Receive with PlatformBuffer, whose monitor thread calls it
 * when this receiver's "data written" event fires. Receive copies the payload out of the buffer,
 * signals "data read" so the waiting sender can release the buffer, and hands the copy to the
 * callback on the thread pool.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Velledex.Dragon.Utility;
using IDisposable = System.IDisposable;

namespace Velledex.PlatformComm.Infrastructure.Common.DataTransfer
{
    /// <summary>
    /// Represents a memory-mapped file-based data receiver
    /// </summary>
    public class MmfDataReceiver : DisposableResourceBase32, IDataReceiver
    {
        private readonly IntPtr _dataRead;
        private readonly string _name;
        private Action<byte[]> _callback;

        /// <summary>
        /// Initializes new instance of the MMF-based receiver
        /// </summary>
        /// <param name="name"> The name of the receiver that receives the data </param>
        public MmfDataReceiver(string name)
        {
            if (name == null) throw new ArgumentNullException("name");

            _name = name;

            try
            {
                using (var attributes = new ManagedSecurityAttributes())
                {
                    var dataReadEventName = string.Format(Constants.DataReadEventName, name);
                    bool _;
                    // The event is auto-reset and starts unsignaled, and a sender formatting the
                    // same name gets the same kernel event: name "ui" gives
                    // "Local\DATA_READ_EVT_ui" when Section.UseGlobalNamespace is false.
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

            // PlatformBuffer rejects a second subscription under the same name, even one made by
            // another instance.
            PlatformBuffer.SubscribeForDataReceiving(_name, Receive);
        }

        protected override void HandleDisposing()
        {
            if (_dataRead != IntPtr.Zero)
            {
                // Signaling before closing lets a sender that is blocked on this event return at
                // once instead of waiting out its timeout.
                Native.SetEvent(_dataRead);
                Native.CloseHandle(_dataRead);
            }

            // Only subscribed instances unsubscribe, because the name lookup there throws for
            // unknown names.
            if (_callback != null) PlatformBuffer.UnsubscribeFromDataReceiving(_name);
        }

        private void Receive()
        {
            try
            {
                // A disposed instance drops the notification without reading the buffer or
                // signaling.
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
            // The buffer holds a 4-byte length followed by the payload, so a length of 3 copies
            // the bytes at offsets 4 to 6.
            Marshal.Copy(PlatformBuffer.Address + 4, data, 0, data.Length);

            // Indicate that the data is read
            Native.SetEvent(_dataRead);

            // The callback is queued so that the single monitor thread, which holds
            // PlatformBuffer's lock during this call, is not blocked by it.
            ThreadPool.QueueUserWorkItem(obj => _callback(data));
        }
    }
}
