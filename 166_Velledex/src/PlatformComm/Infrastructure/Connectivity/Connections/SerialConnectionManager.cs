/*
 * Supplies ConnectionManagerBase with serial connections. InstantiateConnection finds the COM port
 * of the USB serial function driver by scanning the registry's active driver list, then opens a
 * SerialConnectionWithAcknowledgment on that port. It returns null when no matching driver is
 * found, or when constructing the connection throws, for example the IOException raised when the
 * port cannot be opened. Each failure is logged rather than rethrown.
 */
using System;
using System.Diagnostics;
using System.IO.Ports;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Microsoft.Win32;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Connections
{
    public sealed class SerialConnectionManager : ConnectionManagerBase
    {
        #region Constants
        /// <summary>
        /// Matched against each active driver's "Key" value; the first subkey equal to either path
        /// supplies the port name.
        /// </summary>
        private const string Serial2140 = "\\Drivers\\USB\\FunctionDrivers\\2140_Serial_Class";
        private const string SerialTrex = "\\Drivers\\USB\\FunctionDrivers\\Trex_Serial_Class";
        private const string ActiveDrivers = @"Drivers\Active";
        #endregion

        #region Fields & Properties

        private readonly ILog _log;

        #endregion

        #region Constructor

        public SerialConnectionManager()
        {
            _log = LogManager.Logger;

            Sync.FinishInitialization();
        }

        #endregion

        #region ConnectionManagerBase inmplementation
        /// <summary>
        /// Null is the failure result here; whatever the base class does with it is outside this
        /// method.
        /// </summary>
        protected override Connection InstantiateConnection()
        {
            try
            {
                string port = QueryOurActiveUsbComPort();

                if (!string.IsNullOrEmpty(port))
                {
                    // The constructor opens the port immediately and throws if that fails, so a
                    // returned connection always starts open.
                    return new SerialConnectionWithAcknowledgment(port);
                }

                _log.Trace("Serial connection port is not found");
            }
            catch (Exception ex)
            {
                _log.Error("Exception on initializing serial port {0}", ex);
            }

            return null;
        }
        #endregion

        #region Serial Port detection
        //primary interface for determining the serial port
        public static string QueryOurActiveUsbComPort()
        {
            // Stays empty when no subkey matches, which InstantiateConnection reports as port not
            // found.
            string retValue = string.Empty;

            using (var key = Registry.LocalMachine.OpenSubKey(ActiveDrivers))
            {
                foreach (var subKeyName in key.GetSubKeyNames())
                {
                    var subKey = key.OpenSubKey(subKeyName);
                    try
                    {
                        // A subkey whose "Key" is missing casts to null and simply fails both
                        // comparisons.
                        if ((string)subKey.GetValue("Key") == SerialTrex || (string)subKey.GetValue("Key") == Serial2140)
                        {
                            // The break stops at the first match, so with several matching drivers
                            // the earliest enumerated wins.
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
                            subKey.Dispose();
                        }
                    }
                }
                key.Close();
            }

            return retValue;
        }
        #endregion
    }
}
