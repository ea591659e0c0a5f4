using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Threading;
using Velledex.Dragon.Utility.Log;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
    #region Native structures

    /// <summary>
    /// Contains the time-out parameters of a communications device.
    /// </summary>
    internal struct CommTimeouts
    {
        /// <summary>
        /// Specifies the maximum time, in milliseconds, allowed to elapse between the arrival
        /// of two characters on the communications line.
        /// </summary>
        public int ReadIntervalTimeout;

        /// <summary>
        /// Specifies the multiplier, in milliseconds, used to calculate the total time-out
        /// period for read operations.
        /// </summary>
        public int ReadTotalTimeoutMultiplier;

        /// <summary>
        /// Specifies the constant, in milliseconds, used to calculate the total time-out period
        /// for read operations.
        /// </summary>
        public int ReadTotalTimeoutConstant;

        /// <summary>
        /// Specifies the multiplier, in milliseconds, used to calculate the total time-out
        /// period for write operations.
        /// </summary>
        public Int32 WriteTotalTimeoutMultiplier;

        /// <summary>
        /// Specifies the constant, in milliseconds, used to calculate the total time-out period
        /// for write operations.
        /// </summary>
        public int WriteTotalTimeoutConstant;
    }

    /// <summary>
    /// Contains information about a serial port's communication status.
    /// </summary>
    internal struct Comstat
    {
        /// <summary>
        /// Transmission is waiting for the CTS (clear-to-send) signal
        /// </summary>
        public const uint FCtsHold = 0x00000001;

        /// <summary>
        /// Transmission is waiting for the DSR (data-set-ready) signal
        /// </summary>
        public const uint FDsrHold = 0x00000002;

        /// <summary>
        /// Transmission is waiting for the RLSD (receive-line-signal-detect) (also known as the carrier detect (CD) signal)
        /// </summary>
        public const uint FRlsdHold = 0x00000004;

        /// <summary>
        /// Transmission is waiting because the XOFF character was received
        /// </summary>
        public const uint FXoffHold = 0x00000008;

        /// <summary>
        /// Transmission is waiting because the XOFF character was transmitted
        /// </summary>
        public const uint FXoffSent = 0x00000010;

        /// <summary>
        /// The end-of-file (EOF) character has been received
        /// </summary>
        public const uint FEof = 0x00000020;

        /// <summary>
        /// There is a character queued for transmission
        /// </summary>
        public const uint FTxim = 0x00000040;

        /// <summary>
        /// A bit-field of flags indicating the status of the communications
        /// </summary>
        public readonly uint Flags;

        /// <summary>
        /// The number of bytes received by the serial provider and are ready
        /// to be read
        /// </summary>
        public readonly uint cbInQue;

        /// <summary>
        /// The number of bytes of user data remaining to be transmitted for all write
        /// operations. This value will be zero for a nonoverlapped write(Win32s)
        /// </summary>
        public readonly uint cbOutQue;
    }

    /// <summary>
    /// The OVERLAPPED structure contains information used in asynchronous (or overlapped) input and output.
    /// </summary>
    /// <remarks>
    /// Used only in the native methods and is not visible to the caller.
    /// </remarks>
    [ComVisible(true)]
    public struct NativeOverlapped
    {
        /// <summary>
        /// Reserved; do not use.
        /// </summary>
        public IntPtr InternalLow;

        /// <summary>
        /// Reserved; do not use.
        /// </summary>
        public IntPtr InternalHigh;

        /// <summary>
        /// The low-order half of the file offset at which to start the operation.
        /// </summary>
        public int OffsetLow;

        /// <summary>
        /// The high-order half of the file offset at which to start the operation.
        /// </summary>
        public int OffsetHigh;

        /// <summary>
        /// Valid only if the named file supports I/O completion notification (asynchronous I/O or I/O
        /// completion ports); otherwise, ignored.
        /// <p>
        /// Points to a manual-reset event object that the system sets to the
        /// signaled state when the read or write operation is completed. If the file supports I/O completion ports,
        /// use it to notify the system which I/O completion port receives an I/O completion packet when the operation is complete.</p>
        /// </summary>
        public IntPtr EventHandle;
    }

    #endregion

    /// <summary>
    /// Connection over a port it does not own: it only subscribes to and unsubscribes from the
    /// port's events and never closes the port, so the manager can reuse the same open port for the
    /// next connection after a cable reconnect.
    /// </summary>
    public sealed class EventDrivenSerialConnection : Connection
    {
        #region Fields

        private readonly SerialPort _port;
        private volatile bool _isDisposed;
        /// <summary>
        /// Byte counter echoed in each acknowledgment; it wraps from 255 back to 0.
        /// </summary>
        private byte _ackCounter;

        #endregion

        #region Buffer sizes

        protected override int OutputBufferSize
        {
            // Chunk size for outgoing writes; a 150000-byte send goes out as 65536, 65536 and
            // 18928 bytes.
            get { return Constants.ConnectivitySerialOutputBufferSize; }
        }

        protected override int InputBufferSize
        {
            get { return Constants.ConnectivitySerialInputBufferSize; }
        }

        #endregion

        #region Constructor

        public EventDrivenSerialConnection(SerialPort port)
        {
            if (port == null)
            {
                throw new ArgumentNullException("port");
            }

            // Set before Initialize so the base class sees the connection type during
            // initialization.
            TypeOfConnection = ConnectionType.ApplicationLayer;

            _port = port;
            // Handlers are attached before Initialize, so data can arrive while initialization is
            // still running.
            _port.DataReceived += OnDataReceived;
            _port.ErrorReceived += OnErrorReceived;

            Initialize();
            Sync.FinishInitialization();
        }

        #endregion

        #region IDispose

        /// <summary>
        /// Unsubscribes from the port events
        /// </summary>
        public void DisposeInternal()
        {
            try
            {
                _port.DataReceived -= OnDataReceived;
                _port.ErrorReceived -= OnErrorReceived;
            }
            catch (Exception ex)
            {
                Log.Error("{0} dispose error {1}", ToString(), ex);
            }
        }

        #endregion

        #region ToString

        /// <summary>
        /// Returns a string with name of the port
        /// </summary>
        public override string ToString()
        {
            return string.Format("SERIAL:{0}", _port.PortName);
        }

        #endregion

        #region Methods that send data

        /// <summary>
        /// Writes the specified bytes array into serial port in portions
        /// </summary>
        protected override void SendInternal(byte[] bytes, int offset, int count)
        {
            try
            {
                // A closed port means the link is gone, so the connection disposes itself instead
                // of throwing.
                if (!_port.IsOpen)
                {
                    Dispose();
                    return;
                }

                // Starts empty and is reallocated only when the chunk size changes, so every full
                // chunk reuses one buffer and only a shorter final chunk allocates again.
                byte[] portion = new byte[0];
                for (var i = 0; i < count; i += OutputBufferSize)
                {
                    // Checked once per chunk so a long send stops at a chunk boundary once the
                    // connection is disposed.
                    if (_isDisposed)
                    {
                        // cancel the operation
                        return;
                    }

                    int portionSize = OutputBufferSize;
                    if (i + portionSize > count)
                    {
                        portionSize = count - i;
                    }

                    if (portion.Length != portionSize)
                    {
                        portion = new byte[portionSize];                        
                    }

                    // Copies exactly portion.Length bytes, which equals portionSize after the
                    // resize above.
                    Buffer.BlockCopy(bytes, offset + i, portion, 0, portion.Length);
                    SendPortion(portion);
                }
            }
            catch(Exception ex)
            {
                Log.Trace("Data sending error {0}", ex);
                // Any write failure, including the 3000 ms write timeout, ends the connection.
                Dispose();
            }
        }

        protected override void HandleDisposing()
        {
            // Locks the same object as SendPortion and OnDataReceived, so once the flag is set
            // under the lock no later write or read reaches the port.
            lock (_port)
            {
                if (_isDisposed)
                {
                    return;
                }

                _isDisposed = true;
                // Unsubscribing runs on its own thread so a dispose raised from inside a port
                // event handler does not block that handler on its own event.
                var disposeThread = new Thread(DisposeInternal);
                disposeThread.Start();
            }

            base.HandleDisposing();
        }

        private void SendPortion(byte[] bytes)
        {
            lock (_port)
            {
                if (_isDisposed)
                {
                    return;
                }

                // A write that cannot finish within 3000 ms throws, and SendInternal then disposes
                // the connection.
                _port.WriteTimeout = 3000;
                _port.Write(bytes, 0, bytes.Length);
            }
        }

        private void OnErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            Log.Error("Serial connection error received event {0}", e.EventType);
            // Any reported line error ends the connection.
            Dispose();
        }

        private void OnDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                var port = (SerialPort) sender;
                // Sized from BytesToRead before the lock is taken, so a read that returns fewer
                // bytes is trimmed below.
                var recieved = new byte[port.BytesToRead];

                int bytesRead;
                lock (_port)
                {
                    if (_isDisposed)
                    {
                        return;
                    }

                    bytesRead = port.Read(recieved, 0, recieved.Length);
                }

                if (bytesRead > 0)
                {                    
                    var bytes = new byte[bytesRead];
                    Buffer.BlockCopy(recieved, 0, bytes, 0, bytes.Length);

                    // Taken before the acknowledgment is sent, so each received chunk gets its own
                    // counter value in arrival order.
                    var ack = _ackCounter++;

                    // Priority is raised only while the two-byte acknowledgment is written, so it
                    // goes out before the received data is passed on for handling.
                    Thread.CurrentThread.Priority = ThreadPriority.Highest;
                    // Acknowledgment is the first byte of AcknowledgmentBytes followed by the
                    // counter.
                    SendInternal(new[] { AcknowledgmentBytes[0], ack }, 0, 2);
                    Thread.CurrentThread.Priority = ThreadPriority.Normal;

                    // Data is queued only after the acknowledgment write returns; a failed write
                    // disposes the connection, and data still arriving after that is dropped.
                    AddDataToHandling(bytes);
                }
            }
            catch (Exception ex)
            {
                Log.Error("{0} OnDataRecieved error {1}", ToString(), ex);
                Dispose();
            }
        }

        #endregion
    }
}
