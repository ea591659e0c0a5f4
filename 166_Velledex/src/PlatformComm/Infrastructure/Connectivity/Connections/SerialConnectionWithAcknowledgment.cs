/*
 * Provides a serial Connection that opens and owns its SerialPort. The constructor opens the named
 * port, throwing IOException if that fails, and subscribes to the data, error and pin events. Each
 * received chunk is read in full and answered with a two-byte acknowledgment before being passed
 * to AddDataToHandling. Outgoing data goes out in OutputBufferSize portions, written under a lock
 * on the port. Disposal sets a flag under the same lock and closes the port on a separate thread,
 * so a send that is in progress stops before its next portion.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Threading;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
    public sealed class SerialConnectionWithAcknowledgment : Connection
    {
        #region Fields

        private readonly SerialPort _port;
        /// <summary>
        /// Volatile so the SendInternal loop sees disposal without taking the lock; writes and
        /// reads re-check it under the lock.
        /// </summary>
        private volatile bool _isDisposed;
        /// <summary>
        /// Acknowledgment sequence byte, which wraps after 255 back to 0.
        /// </summary>
        private byte _ackCounter;

        #endregion

        #region Buffer sizes

        protected override int OutputBufferSize
        {
            get { return Constants.ConnectivitySerialOutputBufferSize; }
        }

        protected override int InputBufferSize
        {
            get { return Constants.ConnectivitySerialInputBufferSize; }
        }

        #endregion

        #region Constructor

        public SerialConnectionWithAcknowledgment(string portName)
        {
            if (string.IsNullOrEmpty(portName))
            {
                throw new ArgumentNullException("portName");
            }

            TypeOfConnection = ConnectionType.ApplicationLayer;
            // Buffer sizes are set before OpenPort because SerialPort rejects them once the port
            // is open.
            _port = new SerialPort {ReadBufferSize = InputBufferSize, WriteBufferSize = OutputBufferSize};

            if (!OpenPort(portName))
            {
                throw new IOException("Unable to open port " + portName);
            }

            // Handlers are attached only after a successful open, so they never see a port that
            // failed to open.
            _port.DataReceived += OnDataReceived;
            _port.ErrorReceived += OnErrorReceived;
            _port.PinChanged += OnPinChanged;

            Initialize();
            Sync.FinishInitialization();
        }

        #endregion

        #region IDispose

        /// <summary>
        /// Closes the port and unsubscribes from the port
        /// </summary>
        public void DisposeInternal()
        {
            // Runs on the thread started by HandleDisposing; any failure in closing or
            // unsubscribing is logged and swallowed.
            try
            {
                _port.Close();
                _port.Dispose();

                _port.DataReceived -= OnDataReceived;
                _port.ErrorReceived -= OnErrorReceived;
                _port.PinChanged -= OnPinChanged;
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
            // Example: count 10 with an OutputBufferSize of 4 gives portions at i = 0, 4 and 8,
            // with sizes 4, 4 and 2. The 4-byte array is reused, and a 2-byte array is allocated
            // for the last portion.
            try
            {
                if (!_port.IsOpen)
                {
                    // A port that has closed underneath the connection disposes it instead of
                    // throwing on Write.
                    Dispose();
                    return;
                }

                byte[] portion = new byte[0];
                for (var i = 0; i < count; i += OutputBufferSize)
                {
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

                    // Reallocated only when the size changes, which happens at most once, for the
                    // final short portion.
                    if (portion.Length != portionSize)
                    {
                        portion = new byte[portionSize];                        
                    }

                    Buffer.BlockCopy(bytes, offset + i, portion, 0, portion.Length);
                    SendPortion(portion);
                }
            }
            catch(Exception ex)
            {
                Log.Trace("Data sending error {0}", ex);
                // Any write failure, including the three-second write timeout, tears down the
                // connection.
                Dispose();
            }
        }

        protected override void HandleDisposing()
        {
            // Only the first caller passes this guard, so the dispose thread is started at most
            // once.
            lock (_port)
            {
                if (_isDisposed)
                {
                    return;
                }

                _isDisposed = true;
                // Closing happens on a new thread, so the caller, possibly a port event handler,
                // does not wait for it.
                var disposeThread = new Thread(DisposeInternal);
                disposeThread.Start();
            }

            // Called outside the lock, so base cleanup never runs while holding the port.
            base.HandleDisposing();
        }

        private void SendPortion(byte[] bytes)
        {
            // Shares the lock with HandleDisposing, so a write in progress finishes before
            // disposal sets the flag, and no write starts afterwards.
            lock (_port)
            {
                if (_isDisposed)
                {
                    return;
                }

                // Three seconds; a stalled write throws TimeoutException, which SendInternal
                // catches and answers by disposing.
                _port.WriteTimeout = 3000;
                _port.Write(bytes, 0, bytes.Length);
            }
        }

        #endregion

        #region Port methods

        /// <summary>
        /// Returns whether the port ends up open; exceptions are logged and give false, which the
        /// constructor turns into an IOException.
        /// </summary>
        private bool OpenPort(string portName)
        {
            try
            {
                if (!_port.IsOpen)
                {
                    // PortName can only be assigned while the port is closed, which the IsOpen
                    // check ensures.
                    _port.PortName = portName;
                    _port.Open();
                }
            }
            catch (Exception ex)
            {
                Log.Error("{0} open port error {1}", ToString(), ex);
            }

            return _port.IsOpen;
        }

        #endregion

        #region Event handlers

        private void OnPinChanged(object sender, SerialPinChangedEventArgs e)
        {
            // Pin changes are only logged and never end the connection.
            Log.Info("Serial connection pin changed event {0}", e.EventType);
        }

        private void OnErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            LogError("Serial connection error received event {0}", e.EventType);
            // Every reported serial error ends the connection.
            Dispose();
        }

        private void OnDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                var port = (SerialPort) sender;
                // Sized by BytesToRead at the moment the handler runs; bytes that arrive later
                // raise another DataReceived event.
                var recieved = new byte[port.BytesToRead];
                var bytesRead = port.Read(recieved, 0, recieved.Length);
                if (bytesRead > 0)
                {                    
                    var bytes = new byte[bytesRead];
                    Buffer.BlockCopy(recieved, 0, bytes, 0, bytes.Length);
                    
                    // The acknowledgment goes out before the data is handed on. The counter is
                    // read before it increments, so the first chunk is acked with 0 and the 257th
                    // with 0 again.
                    SendInternal(new[] { AcknowledgmentBytes[0], _ackCounter++ }, 0, 2);

                    AddDataToHandling(bytes);
                }
            }
            catch (Exception ex)
            {
                LogError("{0} OnDataRecieved error {1}", ToString(), ex);
                Dispose();
            }
        }

        #endregion

    }
}
