/*
 * Finds the USB serial function driver's COM port in the registry and opens one SerialPort that
 * lasts as long as the manager. It then watches the carrier-detect line to tell when a cable is
 * attached. Start subscribes to pin changes and runs a first check. CheckCableState wraps the open
 * port in an EventDrivenSerialConnection when CD is high and no live connection exists, then
 * raises ConnectionAvailable. When CD is still low after a one-second recheck, it disposes that
 * connection. The manager owns the port: a connection only unsubscribes from it, and only
 * HandleDisposing here closes it.
 */
using System;
using System.IO.Ports;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Microsoft.Win32;
using Thread = System.Threading.Thread;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
    public class EventDrivenSerialConnectionManager : DisposableResourceBase, IConnectionManager
    {
        #region Constants

        /// <summary>
        /// Compared with each active driver's "Key" registry value; a match with either path
        /// selects that driver's port.
        /// </summary>
        private const string Serial2140 = "\\Drivers\\USB\\FunctionDrivers\\2140_Serial_Class";
        private const string SerialTrex = "\\Drivers\\USB\\FunctionDrivers\\Trex_Serial_Class";
        /// <summary>
        /// Relative to HKEY_LOCAL_MACHINE; each subkey is expected to hold string values named
        /// "Key" and "Name".
        /// </summary>
        private const string ActiveDrivers = @"Drivers\Active";

        /// <summary>
        /// 64 * 1024 = 65536 bytes for each driver buffer, applied before Open, because SerialPort
        /// rejects buffer size changes on an open port.
        /// </summary>
        private const int OutpuBufferSize = 64 * 1024;
        private const int InputBufferSize = 64 * 1024;

        #endregion

        #region Fields & Properties

        private readonly ILog _log = LogManager.Logger;
        private readonly SerialPort _port;
        /// <summary>
        /// Current connection, created under lock(_port) and replaced only once it is null or
        /// disposed.
        /// </summary>
        private Connection _connection;

        #endregion

        #region Events

        /// <summary>
        /// Raised once for each new connection that CheckCableState creates.
        /// </summary>
        public event EventHandler<ConnectionEventArgs> ConnectionAvailable;

        #endregion

        #region Constructor

        public EventDrivenSerialConnectionManager()
        {
            // An empty result leaves _port null, and Start then does nothing.
            string port = QueryOurActiveUsbComPort();

            if (!string.IsNullOrEmpty(port))
            {
                _port = new SerialPort(port);
                _port.ReadBufferSize = InputBufferSize;
                _port.WriteBufferSize = OutpuBufferSize;
                
                // An open failure is only logged, so _port can exist while closed; the next
                // CheckCableState then throws on CDHolding and disposes the manager.
                try
                {
                    _port.Open();
                }
                catch (Exception ex)
                {
                    _log.Error(string.Format("{0}", ex));
                }
            }
            else
            {
                _log.Error("Unable to retreive PortName for the Trex_Serial_Class driver");             
            }
            
            // Reached on every path, so construction completes even when no port was found.
            Sync.FinishInitialization();
        }

        #endregion

        #region Control state

        /// <summary>
        /// PinChanged fires for any pin, not only CD, and each event reruns the full check,
        /// including the one-second sleep when CD is low.
        /// </summary>
        private void PortOnPinChanged(object sender, SerialPinChangedEventArgs e)
        {
            CheckCableState();
        }

        public void Start()
        {
            if (_port == null)
            {
                return;
            }

            // Subscribed before the first check, so a CD change during that check still raises an
            // event.
            _port.PinChanged += PortOnPinChanged;
            CheckCableState();
        }

        private void CheckCableState()
        {
            try
            {
                if (_port.CDHolding)
                {
                    _log.Info("USB cable connected");
                    // The decision is made under the lock, but the event is raised after the lock
                    // is released, so handlers never run while holding it.
                    var notify = false;

                    lock (_port)
                    {
                        if (_connection == null || _connection.IsDisposed)
                        {
                            notify = true;
                            // Drops bytes that arrived while no connection existed, so the new
                            // connection starts with an empty input buffer.
                            _port.DiscardInBuffer();
                            _connection = new EventDrivenSerialConnection(_port);
                        }
                    }

                    if (notify)
                    {
                        NotifyConnectionAvailable(_connection);
                    }
                }
                else
                {
                    // have to sleep for a second due to periodic disconnect / reconnect on some Android devices
                    Thread.Sleep(1000);

                    // If CD has returned within the second, the existing connection is kept
                    // untouched.
                    if (!_port.CDHolding)
                    {
                        // cable is stil unplugged
                        _log.Warn("USB cable disconnected");
                        if (_connection != null && !_connection.IsDisposed)
                        {
                            //we don't need connection which has been broken
                            _connection.Dispose();
                            // Cleared so that the next CD-high check creates and announces a fresh
                            // connection.
                            _connection = null;
                        }
                    }
                }                
            }
            catch (System.IO.IOException ex)
            {
                // Any failure while checking disposes the whole manager, which closes the port and
                // drops the connection; recovery would need a new manager.
                _log.Error("IOException error - the port is in an invalid state. Exception Message: {0}", ex.Message ?? "empty message");
                HandleDisposing();
            }
            catch (Exception ex)
            {
                _log.Error("Port Exception error. Exception Message: {0}", ex.Message ?? "empty message");
                HandleDisposing();
            }
        }

        #endregion

        #region NotifyConnectionAvailable

        /// <summary>
        /// Notifies about new connection available if connection exists
        /// </summary>
        private void NotifyConnectionAvailable(Connection connection)
        {
            // Only reached with a freshly created connection, so this guard should not fire.
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }

            // With no subscribers, the connection is still kept in _connection but is announced to
            // no one.
            if (ConnectionAvailable != null)
            {
                ConnectionAvailable(this, new ConnectionEventArgs(connection));
            }
        }

        #endregion

        /// <summary>
        /// Walks the active driver subkeys in enumeration order and returns the "Name" of the first
        /// one whose "Key" equals either driver path. It returns an empty string when none match.
        /// </summary>
        public static string QueryOurActiveUsbComPort()
        {
            string retValue = string.Empty;

            using (var key = Registry.LocalMachine.OpenSubKey(ActiveDrivers))
            {
                foreach (var subKeyName in key.GetSubKeyNames())
                {
                    var subKey = key.OpenSubKey(subKeyName);
                    try
                    {
                        if ((string)subKey.GetValue("Key") == SerialTrex || (string)subKey.GetValue("Key") == Serial2140)
                        {
                            // The "as" cast yields null for a non-string Name; callers treat null
                            // and empty alike through IsNullOrEmpty.
                            retValue = subKey.GetValue("Name") as string;
                            subKey.Close();
                            break;
                        }
                        else
                        {
                            subKey.Close();
                        }
                    }
                    finally
                    {
                        if (subKey != null)
                        {
                            // Runs after the earlier Close on every path; a second release of the
                            // same key has no further effect.
                            subKey.Dispose();
                        }
                    }
                }
                key.Close();
            }

            return retValue;
        }
        #region IDispose

        /// <summary>
        /// The port is closed before the connection is disposed; the connection's own disposal only
        /// removes its event handlers from this port.
        /// </summary>
        protected override void HandleDisposing()
        {
            if (_port != null)
            {
                _port.Close();
                _port.Dispose();
            }

            if (_connection != null && !_connection.IsDisposed)
            {
                _connection.Dispose();
                _connection = null;
            }
        }

        #endregion
    }
}
