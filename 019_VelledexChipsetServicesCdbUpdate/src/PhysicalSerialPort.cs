/*
 * Wraps a System.IO.Ports.SerialPort behind IPhysicalPort so the update code can open a port,
 * write a byte frame, read a reply and close the port, logging each step through CdbUpdateMgr.Log.
 * Both constructors set a 50 ms read timeout, and RcvData relies on it to find the end of a reply.
 * Callers use OpenPort first, then any number of SendData and RcvData exchanges, then ClosePort.
 * The wrapped SerialPort is the only state the methods share.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Diagnostics;
using Velledex.ChipsetServices.CdbUpdate.Interfaces;

namespace Velledex.ChipsetServices.CdbUpdate.Implementation
{
    internal class PhysicalSerialPort : IPhysicalPort
    {
        /// <summary>
        /// Created once in a constructor and used by every method; ClosePort closes it.
        /// </summary>
        private readonly SerialPort m_SerialPort;

        /// <summary>
        /// Default constructor
        /// </summary>
        public PhysicalSerialPort()
        {
            m_SerialPort = new SerialPort();
            // With this short timeout, each one-byte Read in RcvData gives up after 50 ms of
            // silence, and that is how the end of a reply is detected.
            m_SerialPort.ReadTimeout = 50;
        }

        /// <summary>
        /// Parameterized constructor
        /// </summary>
        /// <param name="portName">COM port to be used for communication</param>
        /// <param name="baudRate">Baud rate configuration</param>
        /// <param name="parityBit">Parity bit configuration</param>
        /// <param name="numDataBits">Number of data bits</param>
        /// <param name="numStopBits">Number of stop bits</param>
        public PhysicalSerialPort(string portName, int baudRate, Parity parityBit, byte numDataBits, StopBits numStopBits)
        {
            m_SerialPort = new SerialPort(portName, baudRate, parityBit, numDataBits, numStopBits);
            m_SerialPort.ReadTimeout = 50;
        }
        
        /// <summary>
        /// Opens the communication port
        /// </summary>
        public void OpenPort()
        {
            CdbUpdateMgr.Log("Opening serial port: " + m_SerialPort.PortName, null,
                                TraceEventType.Information, EVerbosity.MINOR_STEP_LOG);
            // Exceptions from Open are not caught here and reach the caller.
            m_SerialPort.Open();
        }
        
        /// <summary>
        /// Sends data through the communication port
        /// </summary>
        /// <param name="txData">Data to be sent</param>
        public bool SendData(byte[] txData)
        {
            CdbUpdateMgr.Log("Tx Data", new Dictionary<string, object> { { "Data :", BitConverter.ToString(txData) } },
                                TraceEventType.Information, EVerbosity.DEVLOPER_LOG);
            
            // Drops any bytes still waiting in the transmit buffer so that only this frame goes
            // out. This call is outside the try, so an error here reaches the caller instead of
            // returning false.
            m_SerialPort.DiscardOutBuffer();
            
            try
            {
                m_SerialPort.Write(txData, 0, txData.Length);
            }
            catch (Exception e)
            {
                CdbUpdateMgr.Log("Exception generated during sending data", new Dictionary<string, object> { { "Exception :", e } },
                            TraceEventType.Error, EVerbosity.ERROR_LOG);
                // Any failure inside Write, such as a closed port, is reported as false rather
                // than thrown.
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Receives data from the communication port
        /// </summary>
        /// <param name="rxData">Buffer receiving the data</param>        
        /// <returns> Number of bytes read</returns>
        public int RcvData(ref byte[] rxData)
        {
            // Also serves as the write offset into rxData, so received bytes land in order from
            // index 0.
            int numBytesRead = 0;
            
            while(true)
            {
                try
                {
                    // Reads one byte per call so the loop can stop exactly when the buffer is full
                    // or when a gap longer than the read timeout appears. Example: with a 4-byte
                    // buffer and a device that sends 3 bytes and then goes silent, three reads
                    // succeed and the fourth times out after 50 ms, so 3 is returned.
                    numBytesRead += m_SerialPort.Read(rxData, numBytesRead, 1);
                    
                    if(numBytesRead == rxData.Length)
                    {
                        break;
                    }
                }
                catch(TimeoutException)
                {
                    // A timeout is the normal end of a reply, so the bytes already read are kept
                    // and their count is returned. The log prints the whole buffer, including any
                    // slots that were not filled.
                    if(numBytesRead != 0)
                    {
                        CdbUpdateMgr.Log("Rx Data", new Dictionary<string, object> { { "Data :", BitConverter.ToString(rxData) } },
                                            TraceEventType.Information, EVerbosity.DEVLOPER_LOG);
                    }
                    break;
                }
                catch (Exception e)
                {
                    CdbUpdateMgr.Log("Exception generated during receiving data", new Dictionary<string, object> { { "Exception :", e } },
                                        TraceEventType.Error, EVerbosity.ERROR_LOG);

                    if (numBytesRead != 0)
                    {
                        CdbUpdateMgr.Log("Rx Data before exception", new Dictionary<string, object> { { "Data :", BitConverter.ToString(rxData) } },
                                            TraceEventType.Information, EVerbosity.DEVLOPER_LOG);
                        CdbUpdateMgr.Log(string.Format("Number of bytes to read {0}", m_SerialPort.BytesToRead), null,
                                            TraceEventType.Information, EVerbosity.MAJOR_STEP_LOG);
                    }
                    // Any other failure discards a partial reply, so the caller sees 0 just as if
                    // nothing had arrived.
                    numBytesRead = 0;
                    break;
                }
            }
            
            return numBytesRead;
        }
        
        /// <summary>
        /// Closes the communication port
        /// </summary>
        public void ClosePort()
        {
            CdbUpdateMgr.Log("Closing serial port", null, 
                                TraceEventType.Information, EVerbosity.MINOR_STEP_LOG);
            m_SerialPort.Close();
        }
    }
}
