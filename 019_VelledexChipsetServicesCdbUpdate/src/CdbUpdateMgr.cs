using Velledex.ChipsetServices.CdbUpdate.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Threading;
using Velledex.Dragon.CcsStyle.Common.Logging;

using Velledex.Dragon.LibSystemMX.Implementation;
using Velledex.Dragon.LibSystemMX.Interfaces;

namespace Velledex.ChipsetServices.CdbUpdate.Implementation
{
    /// <summary>
    /// Manager implementation of CdbUpdate interface
    /// </summary>
    public class CdbUpdateMgr : ICdbUpdate
    {
        /// <summary>
        /// Mgr instance
        /// </summary>
        private static CdbUpdateMgr m_Instance;
        /// <summary>
        /// lock object to synchronize access to Mgr singleton instance
        /// </summary>
        private static readonly object MgrLock = new object();

        /// <summary>
        /// physical serial port instance
        /// </summary>
        private readonly PhysicalSerialPort m_PhysicalPort;

        /// <summary>
        /// Default COM port
        /// </summary>
        private const string DEFAULT_COM_PORT = "COM1";
        /// <summary>
        /// Default baud rate
        /// </summary>
        private const int DEFAULT_BAUD_RATE = 115200;
        /// <summary>
        /// Hornet cdb flash loader instance
        /// </summary>
        private readonly HornetFlashLoader m_HornetFlashLoader;
        /// <summary>
        /// PIC cdb flash loader instance
        /// </summary>
        private readonly PicFlashLoader m_PicFlashLoader;

        /// <summary>
        /// libsystemmx instance to access platform hardware features.
        /// </summary>
        private ILibSystemMx m_LibSystemMx = new LibSystemMx();

        /// <summary>
        /// GPIO pin driving the cdb reset line
        /// </summary>
        private const uint CDB_RESET_PIN = 1000;
        /// <summary>
        /// Low pin state
        /// </summary>
        private const uint PIN_STATE_LOW = 0;
        /// <summary>
        /// High pin state
        /// </summary>
        private const uint PIN_STATE_HIGH = 1;

        /// <summary>
        /// ILogger instance
        /// </summary>
        private static ILogger m_Logger;
        /// <summary>
        /// Current verbosity
        /// </summary>
        private static EVerbosity m_VerbosityLevel;
        /// <summary>
        /// Default verbosity level
        /// </summary>
        private const EVerbosity DEFAULT_VERBOSITY_LEVEL = EVerbosity.MAJOR_STEP_LOG;

        /// <summary>
        /// Cdb EEprom download progress
        /// </summary>
        private uint m_DownloadProgress = 0;

        /// <summary>
        /// download progress update event
        /// </summary>
        public event EventHandler<DownloadProgressUpdateArgs> evDownloadProgressUpdate;

        /// <summary>
        /// Download abort complete
        /// </summary>
        public event EventHandler evAbortDownloadComplete;

        /// <summary>
        /// CdbUpdateMgr constructor
        /// </summary>
        /// <param name="logger">A logger reference</param>
        /// <param name="config">Initialization parameters</param>
        private CdbUpdateMgr( ILogger logger, Dictionary<string, object> config )
        {
            m_Logger = logger;
            string portName;
            // A COM_PORT value that is not a string, or a BAUDRATE value that is not a boxed int,
            // throws an invalid cast here.
            if( config.ContainsKey( "COM_PORT" ) )
            {
                portName = ( string ) config[ "COM_PORT" ];
            }
            else
            {
                portName = DEFAULT_COM_PORT;
            }
            int baudRate;
            if( config.ContainsKey( "BAUDRATE" ) )
            {
                baudRate = ( int ) config[ "BAUDRATE" ];
            }
            else
            {
                baudRate = DEFAULT_BAUD_RATE;
            }
            if( config.ContainsKey( "VERBOSITY" ) )
            {
                m_VerbosityLevel = ( EVerbosity ) config[ "VERBOSITY" ];
            }
            else
            {
                m_VerbosityLevel = DEFAULT_VERBOSITY_LEVEL;
            }
            m_PhysicalPort = new PhysicalSerialPort( portName, baudRate, Parity.None, 8, StopBits.One );
            m_HornetFlashLoader = new HornetFlashLoader( m_PhysicalPort );
            // Both loaders report through the same handler, which combines their progress into one
            // value.
            m_HornetFlashLoader.EvCalculateDownloadProgress += CalculateDownloadProgress;
            m_PicFlashLoader = new PicFlashLoader( m_PhysicalPort );
            m_PicFlashLoader.EvCalculateDownloadProgress += CalculateDownloadProgress;
        }

        /// <summary>
        /// Creates a CdbUpdateMgr instance if not already created and returns this instance.
        /// </summary>
        /// <param name="logger">A logger reference</param>
        /// <param name="config">Initialization parameters</param>
        /// <returns>CdbUpdateMgr instance</returns>
        static public CdbUpdateMgr InvokeSingleInstance( ILogger logger, Dictionary<string, object> config )
        {
            lock( MgrLock )
            {
                // Config and logger are used only on the first call. Later calls return the
                // existing instance and ignore their arguments.
                return m_Instance ?? ( m_Instance = new CdbUpdateMgr( logger, config ) );
            }
        }

        /// <summary>
        /// Download hornet and pic flash
        /// </summary>
        /// <param name="hornetImagePath">Path to hornet image</param>
        /// <param name="picImagePath">Path to Pic image</param>
        /// <returns>Status</returns>
        public EStatus Download( string hornetImagePath, string picImagePath )
        {
            Log( "Starting Cdb hardware flash download", null, TraceEventType.Start, EVerbosity.MAJOR_STEP_LOG );

            // Uses the same lock as instance creation, so only one download runs at a time. A
            // second caller blocks until the first one returns.
            lock( MgrLock )
            {
                m_DownloadProgress = 0;

                m_PhysicalPort.OpenPort();

                // The board is reset before each stage, so every loader starts from a fresh boot.
                RestartCdbHw();

                //Move hornet to boot loader mode
                EStatus eResult = m_HornetFlashLoader.PrepareBootLoader();
                if( eResult != EStatus.SUCCESS )
                {
                    Log( "Error while preparing hornet in boot loader mode", new Dictionary<string, object>() { { "Status :", eResult } }, TraceEventType.Error, EVerbosity.MAJOR_STEP_LOG );
                }
                else
                {
                    Log( "Erasing hornet flash", null, TraceEventType.Start, EVerbosity.MAJOR_STEP_LOG ); //Erase Hornet flash
                    // The Hornet flash is erased before the PIC image is written, and the Hornet
                    // image is written last, after a second boot loader entry.
                    eResult = m_HornetFlashLoader.EraseFlash();
                    if( eResult != EStatus.SUCCESS )
                    {
                        Log( "Hornet flash erase operation failed ", new Dictionary<string, object>() { { "Status :", eResult } }, TraceEventType.Error, EVerbosity.MAJOR_STEP_LOG );
                    }
                    else
                    {
                        RestartCdbHw();
                        //Flash PIC
                        Log( "Downloading PIC flash", null, TraceEventType.Start, EVerbosity.MAJOR_STEP_LOG );
                        eResult = m_PicFlashLoader.ImageDownload( picImagePath );
                        if( eResult != EStatus.SUCCESS )
                        {
                            Log( "PIC flash download operation failed", new Dictionary<string, object>() { { "Status :", eResult } }, TraceEventType.Error, EVerbosity.MAJOR_STEP_LOG );
                        }
                        else
                        {
                            RestartCdbHw();
                            //Flash Hornet
                            Log( "Downloading Hornet flash", null, TraceEventType.Start, EVerbosity.MAJOR_STEP_LOG );
                            eResult = m_HornetFlashLoader.PrepareBootLoader(); //Move hornet to boot loader mode

                            if( eResult != EStatus.SUCCESS )
                            {
                                Log( "Error while preparing hornet in boot loader mode", new Dictionary<string, object>() { { "Status :", eResult } }, TraceEventType.Error, EVerbosity.MAJOR_STEP_LOG );
                            }
                            else
                            {

                                eResult = m_HornetFlashLoader.ImageDownload( hornetImagePath );
                                if( eResult != EStatus.SUCCESS )
                                {
                                    Log( "Hornet flash download operation failed", new Dictionary<string, object>() { { "Status :", eResult } }, TraceEventType.Error, EVerbosity.MAJOR_STEP_LOG );
                                }
                                else
                                {
                                    RestartCdbHw();
                                }
                            }
                        }
                    }
                }
                // The port is closed whichever step failed, because every failure path falls
                // through to here.
                m_PhysicalPort.ClosePort();

                // The abort event fires only when a step reports USER_ABORT, and it resets the
                // board once more before firing.
                if( eResult == EStatus.DOWNLOAD_ABORT_BY_USER )
                {
                    OnAbortDownloadCompleteEvent( null );
                }
                return eResult;

            }
        }

        /// <summary>
        /// Abort Cbd hardware flash download
        /// </summary>
        public void AbortDownload()
        {
            Log( "Download abort by user", null, TraceEventType.Suspend, EVerbosity.ERROR_LOG );
            // The flags are only set here. The running loaders read them, and this method does not
            // take MgrLock, so it can run during a download.
            m_HornetFlashLoader.m_AbortDownload = true;
            m_PicFlashLoader.m_AbortDownload = true;
        }

        /// <summary>
        /// Check for Pic boot block version
        /// </summary>
        /// <returns>Status</returns>
        public EStatus CheckPicBootBlkVersion()
        {

            // Takes the same lock as a download, so it never shares the open port with one.
            lock( MgrLock )
            {
                m_PhysicalPort.OpenPort();

                RestartCdbHw();
                var eResult = m_PicFlashLoader.CheckBootBlkVersion();
                RestartCdbHw();
                m_PhysicalPort.ClosePort();

                return eResult;
            }
        }

        /// <summary>
        /// Calculates EEprom image download progress
        /// </summary>
        /// <param name="sender">sender instance</param>
        /// <param name="evArgs">event arguments</param>
        private void CalculateDownloadProgress( object sender, EventArgs evArgs )
        {
            Log( "Received calculate download progress event", null, TraceEventType.Information, EVerbosity.MAJOR_STEP_LOG );
            uint progress = m_HornetFlashLoader.GetDownloadProgress();
            progress += m_PicFlashLoader.GetDownloadProgress();
            // Averages the two loaders, so each one finishing alone gives at most 50 percent.
            progress /= 2;

            // Only increases are reported, so clients never see progress go backwards within one
            // download.
            if( progress > m_DownloadProgress )
            {
                Log( string.Format( "Download progress :{0}", progress ), null, TraceEventType.Information, EVerbosity.MAJOR_STEP_LOG );
                var progressArgs = new DownloadProgressUpdateArgs();
                progressArgs.Percent = progress;
                //Send event to client
                OnDownloadProgressUpdateEvent( progressArgs );
                m_DownloadProgress = progress;
            }
        }

        /// <summary>
        /// Sends download progress event.
        /// </summary>
        /// <param name="evArgs">Event arguments</param>
        private void OnDownloadProgressUpdateEvent( DownloadProgressUpdateArgs evArgs )
        {
            Log( "Sending download progress update event", null, TraceEventType.Information, EVerbosity.MAJOR_STEP_LOG );
            // The handler is copied first, so an unsubscribe on another thread cannot null it
            // between the check and the call.
            var downloadProgressHandler = evDownloadProgressUpdate;
            if( downloadProgressHandler != null )
            {
                downloadProgressHandler( this, evArgs );
            }
        }

        /// <summary>
        /// Sends abort download complete event.
        /// </summary>
        /// <param name="evArgs">Event args</param>
        private void OnAbortDownloadCompleteEvent( EventArgs evArgs )
        {
            RestartCdbHw();
            Log( "Sending abort download complete event", null, TraceEventType.Information, EVerbosity.MAJOR_STEP_LOG );
            var AbortDownloadCompleteHandler = evAbortDownloadComplete;
            if( AbortDownloadCompleteHandler != null )
            {
                AbortDownloadCompleteHandler( this, evArgs );
            }

        }

        /// <summary>
        /// Restarts cdb hardware
        /// </summary>
        private void RestartCdbHw()
        {
            Log( "Restarting Cdb hardware", null, TraceEventType.Information, EVerbosity.ERROR_LOG );
            // Holds the reset line low for 100 ms and then releases it. Callers block for that
            // time.
            m_LibSystemMx.SetPinMx( CDB_RESET_PIN, PIN_STATE_LOW ); //Hold reset line low
            Thread.Sleep( 100 );
            m_LibSystemMx.SetPinMx( CDB_RESET_PIN, PIN_STATE_HIGH );

        }

        internal static void Log( string message, Dictionary<string, object> properties = null, TraceEventType severity = TraceEventType.Verbose, EVerbosity verbosity = EVerbosity.MAJOR_STEP_LOG )
        {
            // Entries are dropped until a logger is set, and any entry whose verbosity is above
            // the configured level is also dropped.
            if( m_Logger != null && m_VerbosityLevel >= verbosity )
            {
                var entry = new LogEntry( message, new string[] { "Cdb update" }, properties, severity );
                m_Logger.Log( entry );
            }
        }
    }
}
