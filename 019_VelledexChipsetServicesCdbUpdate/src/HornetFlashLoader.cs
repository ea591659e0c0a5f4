using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Velledex.ChipsetServices.CdbUpdate.Interfaces;

namespace Velledex.ChipsetServices.CdbUpdate.Implementation
{
    /// <summary>
    /// Class to download flash on Hornet device
    /// </summary>
    internal class HornetFlashLoader
    {
        #region Private Class Properties

        /// <summary>
        /// To frame the messages for downloading flash
        /// </summary>
        private enum MessagesDesignator : byte
        {
            RESET_MICRO = 0,
            ADDRESS_POLL = 1,
            SET_ADDRESS = 2,
            IDENTIFY = 3,
            READ_MEMORY = 4,
            WRITE_MEMORY = 5,
            READ_PEROM_ID = 6,
            PEROM_DIRECTORY = 7,
            INITIATE_DOWNLOAD = 8,
            DOWNLOAD = 9,
            TERMINATE_DOWNLOAD = 10,
            DOWNLOAD_BURST = 25,
            ABORT_DOWNLOAD = 42,
            INIT_MFG_DOWNLOAD = 11,
            EXECUTE_DIAG_TEST = 14,
            EXECUTE_DIAG_TEST_NOACK = 46,
            READ_DIAG_TEST_RESULTS = 15,
            SERIAL_EE_ERASE = 16,
            SERIAL_EE_READ = 17,
            SERIAL_EE_WRITE = 18,
            /// <summary>
            /// Each acknowledgement is its request designator plus 128, for example IDENTIFY 3
            /// gives IDENTIFY_ACK 131. The terminate error ack and the abort ack do not follow this
            /// rule.
            /// </summary>
            ADDRESS_POLL_ACK = 129,			  // + 128 of request 
            SET_ADDRESS_ACK = 130,         
            IDENTIFY_ACK = 131,
            READ_MEMORY_ACK = 132,
            WRITE_MEMORY_ACK = 133,
            READ_PEROM_ID_ACK = 134,
            PEROM_DIRECTORY_ACK = 135,
            INITIATE_DOWNLOAD_ACK = 136,
            DOWNLOAD_ACK = 137,
            TERMINATE_DOWNLOAD_ACK_OK = 138,  // response for successful download
            TERMINATE_DOWNLOAD_ACK_ERROR = 202,  // response for unsuccessful download
            ABORT_DOWNLOAD_ACK = 170,
            INIT_MFG_DOWNLOAD_ACK = 139,
            EXECUTE_DIAG_TEST_ACK = 142,
            READ_DIAG_TEST_RESULTS_ACK = 143,
            SERIAL_EE_ERASE_ACK = 144,
            SERIAL_EE_READ_ACK = 145,
            SERIAL_EE_WRITE_ACK = 146,
            GENERIC_NEGATIVE_ACK = 255
        }

        /// <summary>
        /// To indicate status of downloading
        /// </summary>
        private enum DownloadStatus : byte
        {
            SUCCESS = 0,
            WRITE_FAILED = 2,
            INVALID_SECTOR = 3, 
            NOT_INITIATED = 5,
            INVALID_DOWNLOAD_MSG = 8
        }

        /// <summary>
        /// To indicate status of Initialise Download
        /// </summary>
        private enum InitiateDownloadStatus : byte
        {
            READY = 0,                  // Only when system is ready to load software.
            TOO_BIG_FOR_ROM = 1,         // Indicates source address + message size attempts to write past user ROM space.
            INVALID_SECTOR = 2,          // Indicates memory segment specified for download does not fit within user ROM.
            IS_WRITE_PROTECTED = 3,          // Indicates ROM sector within memory segment is write protected
            SEQUENCE_ALREADY_ACTIVE = 4,	// Only when a sequence is already active, start unsuccessful.
            BAD_DOMAIN_NUMBER = 5,		// Problem with PEROM specified, initiate sequence aborted.
            TOO_MANY_DOMAINS = 6,		// PEROM contains too many entries for full size image described in bin file;
            BOOT_BLOCK_MISMATCH = 7		// Indicates boot block of move up image not compatible with boot block in Hornet flash
        }

        /// <summary>
        /// To indicate status of Terminate Download
        /// </summary>
        private enum TerminateDownloadStatus
        {
			NOT_RECEIVED = 1,	 			// Only when all bytes not received or unknown failure.
			WRITE_FAILED = 2,				// Indicates verify failed
			NOT_ACTIVE = 5,                  // Indicates CDB not in proper state to process terminate.
			CHECKSUM_BAD = 6,                // CHecksum do not match
			CANNOT_WRITE_PEROMDIR = 7        // Failure in writing in PEROM directory entry
        }

        /// <summary>
        /// Values to constitute Messages
        /// </summary>
        private const byte FRAME_CONTROL = 0;
        /// <summary>
        /// Byte offsets inside a frame. The payload starts at MESSAGE_BODY, so response fields are
        /// read relative to it.
        /// </summary>
        private const byte REC_ADDRESS = 1;
        private const byte SEND_ADDRESS = 2;
        private const byte DESIGNATOR = 3;
        private const byte MESSAGE_BODY = 4;

        /// <summary>
        /// Send address constant
        /// </summary>
        private const byte HOST_ADDRESS = 0xF0;

        /// <summary>
        /// Temporary (device default) address for Hornet device
        /// </summary>
        private const byte TEMPORARY_ADDRESS = 0x00;

        /// <summary>
        /// Max byte of messages expected as response
        /// </summary>
        private const byte MAX_RSP_MESSAGE_SIZE = 15;

        /// <summary>
        /// Initiate payload is a 4-byte start address, a 4-byte end address and one type byte, so 9
        /// bytes in all.
        /// </summary>
        private const byte PAYLOAD_DATA_INIT_DOWNLOAD_REQ = 9;
        /// <summary>
        /// Download payload is a 4-byte page address followed by one 128-byte page, so 132 bytes in
        /// all.
        /// </summary>
        private const byte PAYLOAD_DATA_DOWNLOAD_REQ = BinImageData.HORNET_PAGE_SIZE + 4;

        #endregion

        #region Private Properties

        private readonly IPhysicalPort m_PhysicalPort;
        private readonly HornetDeviceInfo m_HornetDeviceInfo;
        private readonly BinImageData m_BinImageData;
        private uint m_TotalBytesToDownload;
        private uint m_TotalBytesDownloaded;

        #endregion

        #region Public Class Properties

        /// <summary>
        /// Another thread may set this flag. It is read only between receive attempts in the
        /// initiate and page loops, and after the terminate wait.
        /// </summary>
        public bool m_AbortDownload;

        public event EventHandler EvCalculateDownloadProgress;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="physicalPort">Physical port through which communication happens</param>
        public HornetFlashLoader(IPhysicalPort physicalPort)
        {
            // Set the physical port selected by Mgr.
            m_PhysicalPort = physicalPort;

            m_AbortDownload = false;

            // Initialize
            m_TotalBytesDownloaded = 0;
            m_TotalBytesToDownload = 0;
            m_HornetDeviceInfo = new HornetDeviceInfo {m_DeviceAddress = 0x01};
            m_BinImageData = new BinImageData();
        }

        #endregion

        public EStatus EraseFlash()
        {
            // The counters are cleared so that progress reads 0 during an erase, because no pages
            // are sent.
            m_TotalBytesDownloaded = 0;
            m_TotalBytesToDownload = 0;

            CdbUpdateMgr.Log("Erasing hornet flash", null, TraceEventType.Information, EVerbosity.ERROR_LOG);

            // Erase lower application area
            EStatus eRetStatus = InitiateDownload(m_HornetDeviceInfo.LowApplicationStartAddress,
                                                  m_HornetDeviceInfo.LowApplicationStartAddress +
                                                  (m_HornetDeviceInfo.SystemApplicationSize - 1));

            if (eRetStatus != EStatus.SUCCESS)
            {
                CdbUpdateMgr.Log("Erasing hornet lower flash section failed",
                                 new Dictionary<string, object> {{"Status :", eRetStatus}},
                                 TraceEventType.Error, EVerbosity.ERROR_LOG);
                return eRetStatus;
            }

            // Terminate hornet flash updation i.e. persform hornet reset as it does not need to
            eRetStatus = AbortDownload();

            // If the first abort fails, the high area is not erased, and the abort failure status
            // is returned.
            if (eRetStatus != EStatus.SUCCESS)
            {
                CdbUpdateMgr.Log("Hornet abort download failed", new Dictionary<string, object> { { "Status :", eRetStatus } },
                                 TraceEventType.Error, EVerbosity.ERROR_LOG);
            }
            else
            {
                // Erase higher application area
                eRetStatus = InitiateDownload(m_HornetDeviceInfo.HighApplicationStartAddress,
                                              m_HornetDeviceInfo.HighApplicationStartAddress +
                                              (m_HornetDeviceInfo.SystemApplicationSize - 1));

                if (eRetStatus != EStatus.SUCCESS)
                {
                    CdbUpdateMgr.Log("Erasing hornet higher flash section failed",
                                     new Dictionary<string, object> {{"Status :", eRetStatus}},
                                     TraceEventType.Error, EVerbosity.ERROR_LOG);
                    return eRetStatus;
                }

                // Terminate hornet flash updation i.e. persform hornet reset as it does not need to
                eRetStatus = AbortDownload();

                if (eRetStatus != EStatus.SUCCESS)
                {
                    CdbUpdateMgr.Log("Hornet abort download failed",
                                     new Dictionary<string, object> { { "Status :", eRetStatus } },
                                     TraceEventType.Error, EVerbosity.ERROR_LOG);
                }
            }

            return eRetStatus;
        }

        /// <summary>
        /// To download the Bin images to Hornet device
        /// </summary>
        /// <param name="binFilePath">Bin file path to be downloaded</param>
        /// <returns>Result in form of macros</returns>
        public EStatus ImageDownload(string binFilePath)
        {
            CdbUpdateMgr.Log("Starting hornet flash download", null, TraceEventType.Information,
                             EVerbosity.ERROR_LOG);

            // Initialize
            m_TotalBytesDownloaded = 0;
            m_TotalBytesToDownload = 0;

            CdbUpdateMgr.Log("Hornet device identity",
                             new Dictionary<string, object>
                                 {
                                     {
                                         "Boot block major revision", 
                                         m_HornetDeviceInfo.m_SoftwareRevMajor
                                     },
                                     {
                                         "Boot block minor revision", 
                                         m_HornetDeviceInfo.m_SoftwareRevMinor
                                     },
                                     {
                                         "ROM mfg Id", 
                                         m_HornetDeviceInfo.m_SystemRomMfgId
                                     }
                                 }, TraceEventType.Verbose, EVerbosity.DEVLOPER_LOG);

            // Extract Bin Image
            EStatus eRetStatus = m_BinImageData.Extract(binFilePath, m_HornetDeviceInfo);

            if (eRetStatus != EStatus.SUCCESS)
            {
                CdbUpdateMgr.Log("Extracting hornet bin image failed",
                                 new Dictionary<string, object> { { "Status :", eRetStatus } },
                                 TraceEventType.Error, EVerbosity.ERROR_LOG);
                return eRetStatus;
            }

            // Initiate Download
            eRetStatus = InitiateDownload(m_HornetDeviceInfo.LowApplicationStartAddress,
                                          m_HornetDeviceInfo.LowApplicationStartAddress +
                                          (m_HornetDeviceInfo.SystemApplicationSize - 1));

            if (eRetStatus != EStatus.SUCCESS)
            {
                CdbUpdateMgr.Log("Initiating hornet flash download failed",
                                 new Dictionary<string, object> { { "Status :", eRetStatus } },
                                 TraceEventType.Error, EVerbosity.ERROR_LOG);
                return eRetStatus;
            }

            // Download
            eRetStatus = Download();

            if (eRetStatus != EStatus.SUCCESS)
            {
                CdbUpdateMgr.Log("Hornet flash download failed", new Dictionary<string, object> { { "Status :", eRetStatus } },
                                 TraceEventType.Error, EVerbosity.ERROR_LOG);
                return eRetStatus;
            }

            // Terminate
            eRetStatus = TerminateDownload();

            if (eRetStatus != EStatus.SUCCESS)
            {
                CdbUpdateMgr.Log("Terminate hornet flash download failed",
                                 new Dictionary<string, object> { { "Status :", eRetStatus } },
                                 TraceEventType.Error, EVerbosity.ERROR_LOG);
            }

            return eRetStatus;
        }

        /// <summary>
        /// Set Hornet device in boot loader mode
        /// </summary>
        /// <returns>EStatus.SUCCESS if hornet device put in boot loader mode, a positive number as a result of MACROs otherwise</returns>
        public EStatus PrepareBootLoader()
        {
            CdbUpdateMgr.Log("Preparing hornet in boot loader mode", null, TraceEventType.Information,
                             EVerbosity.ERROR_LOG);

            // Poll the device to put in boot loader mode
            // Check for device availability
            EStatus eRetStatus = Poll();

            if (eRetStatus != EStatus.SUCCESS)
            {
                CdbUpdateMgr.Log("Hornet polling failed", new Dictionary<string, object> { { "Status :", eRetStatus } },
                                 TraceEventType.Error, EVerbosity.ERROR_LOG);
                return eRetStatus;
            }

            // Set the address of device
            // This is not required for Arthur product
            eRetStatus = SetAddress();

            if (eRetStatus != EStatus.SUCCESS)
            {
                CdbUpdateMgr.Log("Hornet set address failed", new Dictionary<string, object> { { "Status :", eRetStatus } },
                                 TraceEventType.Error, EVerbosity.ERROR_LOG);
                return eRetStatus;
            }

            // Request device information
            // Get device software revision, mfg id, etc
            // Identity Process is performed once one time, check device is Initialized
            if(!m_HornetDeviceInfo.IsInitialized)
            {
                eRetStatus = Identity();

                if (eRetStatus != EStatus.SUCCESS)
                {
                    CdbUpdateMgr.Log("Hornet identity request failed",
                                     new Dictionary<string, object> { { "Status :", eRetStatus } },
                                     TraceEventType.Error, EVerbosity.ERROR_LOG);
                    return eRetStatus;
                }

                // Request device flash part information
                // Read PROM Id, True ABend is only supported for Arthur/Alpha/HMI
                // but not required in our implementation
                eRetStatus = ReadPromId();

                if(eRetStatus != EStatus.SUCCESS)
                {
                    CdbUpdateMgr.Log("Hornet read prom Id failed", new Dictionary<string, object> { { "Status :", eRetStatus } },
                                    TraceEventType.Error, EVerbosity.ERROR_LOG);
                }
            }

            return eRetStatus;
        }

        #region Private/Others Methods

        /// <summary>
        /// Poll the Hornet device to check its availability
        /// </summary>
        /// <returns>EStatus.SUCCESS if device is available, EStatus.HORNET_DEVICE_POLLING_TIMEOUT if device unavailable, positive number as a result of MACROs otherwise</returns>
        private EStatus Poll()
        {
            const UInt32 timeout = HornetDeviceConfig.POLLING_TIMEOUT_MS;
            const UInt16 waitTime = 50;

            // Prepare request
            byte[] requestBytes = BuildTxReq(TEMPORARY_ADDRESS, HOST_ADDRESS, MessagesDesignator.ADDRESS_POLL, null);

            // Poll the device for a maximum of 5 seconds
            byte[] responseBytes = new byte[MAX_RSP_MESSAGE_SIZE];

            CdbUpdateMgr.Log("Polling hornet device", null, TraceEventType.Verbose, EVerbosity.MINOR_STEP_LOG);

            // The loop counts in 50 ms steps up to 5000. That gives up to 100 poll attempts, each
            // re-sending the request, and the loop ends early on the first poll ack.
            for (UInt32 count = 0; count < timeout; count += waitTime)
            {
                if (!m_PhysicalPort.SendData(requestBytes))
                    return EStatus.ERR_TX_REQ;

                // Check response
                if (m_PhysicalPort.RcvData(ref responseBytes) == 0)
                    continue;

                // Is response correct
                if (responseBytes[DESIGNATOR] == (byte)MessagesDesignator.ADDRESS_POLL_ACK)
                {
                    CdbUpdateMgr.Log("Found hornet device", 
                                     new Dictionary<string, object>
                                         {
                                             {
                                                 "Polling time :", 
                                                 count
                                             }
                                         }, 
                                         TraceEventType.Verbose, EVerbosity.MINOR_STEP_LOG);
                    return EStatus.SUCCESS;
                }

                // Invalid respose
                CdbUpdateMgr.Log("Invalid response received to polling request",
                                 new Dictionary<string, object>
                                     {
                                         {
                                             "Response :", 
                                             BitConverter.ToString(responseBytes)
                                         }
                                     }, 
                                     TraceEventType.Error, EVerbosity.DEVLOPER_LOG);
            }

            return EStatus.HORNET_DEVICE_POLLING_TIMEOUT;
        }

        /// <summary>
        /// Set the address of Hornet device
        /// </summary>
        /// <returns>EStatus.SUCCESS if address set properly, a positive number as a result of MACROs otherwise</returns>
        private EStatus SetAddress()
        {
            // Payload
            byte[] addressBytes = { m_HornetDeviceInfo.m_DeviceAddress };

            // To read messages
            byte[] responseBytes = new byte[MAX_RSP_MESSAGE_SIZE];

            // Prepare Request
            CdbUpdateMgr.Log("Setting hornet device to permanent address", null,
                             TraceEventType.Verbose, EVerbosity.MINOR_STEP_LOG);
            // Set-address is still sent to the temporary address. Every request after it goes to
            // m_DeviceAddress, which the constructor sets to 0x01.
            byte[] requestBytes = BuildTxReq(TEMPORARY_ADDRESS, HOST_ADDRESS,
                                             MessagesDesignator.SET_ADDRESS, addressBytes);

            // Send request
            if (!m_PhysicalPort.SendData(requestBytes))
                return EStatus.ERR_TX_REQ;

            // Check response
            if (m_PhysicalPort.RcvData(ref responseBytes) != 0)
            {
                // Is response correct
                if (responseBytes[DESIGNATOR] == (byte)MessagesDesignator.SET_ADDRESS_ACK &&
                        responseBytes[MESSAGE_BODY] == 0x00)
                    return EStatus.SUCCESS;

                // Invalid respose
                CdbUpdateMgr.Log("Invalid response received to set address request", 
                                 new Dictionary<string, object>
                                     {
                                         {
                                             "Response :", 
                                             BitConverter.ToString(responseBytes)
                                         }
                                     }, 
                                     TraceEventType.Error, EVerbosity.DEVLOPER_LOG);
            }

            return EStatus.UNABLE_TO_SET_HORNET_DEVICE_ADDRESS;
        }

        /// <summary>
        /// To get the identity of hornet device
        /// </summary>
        /// <returns>EStatus.SUCCESS in Identity received successfully and device initialized in passed connection mode
        ///  EStatus.UNABLE_TO_READ_HORNET_DEVICE_ID if identity message not received on port passed, a positive number as a result of MACROs</returns>
        private EStatus Identity()
        {
            // Read messages
            byte[] responseBytes = new byte[MAX_RSP_MESSAGE_SIZE];

            CdbUpdateMgr.Log("Reading hornet device information", null, TraceEventType.Verbose,
                             EVerbosity.MINOR_STEP_LOG);

            // Prepare Identity request
            byte[] requestBytes = BuildTxReq(m_HornetDeviceInfo.m_DeviceAddress, HOST_ADDRESS,
                                             MessagesDesignator.IDENTIFY, null);

            // Send identity request
            if (!m_PhysicalPort.SendData(requestBytes))
                return EStatus.ERR_TX_REQ;

            // Check response
            if (m_PhysicalPort.RcvData(ref responseBytes) != 0)
            {
                if (responseBytes[DESIGNATOR] == (byte)MessagesDesignator.IDENTIFY_ACK)
                {
                    // Fill identity info
                    m_HornetDeviceInfo.m_SoftwareRevMajor = responseBytes[MESSAGE_BODY];
                    m_HornetDeviceInfo.m_SoftwareRevMinor = responseBytes[MESSAGE_BODY + 1];
                    m_HornetDeviceInfo.m_SystemRam = responseBytes[MESSAGE_BODY + 2];
                    m_HornetDeviceInfo.m_OtherRam = responseBytes[MESSAGE_BODY + 3];
                    m_HornetDeviceInfo.m_SystemRom = responseBytes[MESSAGE_BODY + 4];
                    m_HornetDeviceInfo.m_SystemEProm = responseBytes[MESSAGE_BODY + 5];
                    m_HornetDeviceInfo.m_SystemClock = responseBytes[MESSAGE_BODY + 6];
                    m_HornetDeviceInfo.m_SystemBusWidth = responseBytes[MESSAGE_BODY + 7];
                    
                    return EStatus.SUCCESS;
                }

                // Invalid respose
                CdbUpdateMgr.Log("Invalid response received to hornet identity request",
                                 new Dictionary<string, object>
                                     {
                                         {
                                             "Response :", 
                                             BitConverter.ToString(responseBytes)
                                         }
                                     }, 
                                     TraceEventType.Error, EVerbosity.DEVLOPER_LOG);
            }

            return EStatus.UNABLE_TO_READ_HORNET_DEVICE_ID;
        }

        /// <summary>
        /// To read PROM Id
        /// </summary>
        /// <returns>EStatus.SUCCESS in Identity received successfully. EHornetError.HORNET_READ_PROM_ID_FAILED otherwise</returns>
        private EStatus ReadPromId()
        {
            // To read messages
            byte[] responseBytes = new byte[MAX_RSP_MESSAGE_SIZE];

            CdbUpdateMgr.Log("Reading hornet device flash part information", null,
                             TraceEventType.Verbose, EVerbosity.MINOR_STEP_LOG);

            // Prepare request
            byte[] requestBytes = BuildTxReq(m_HornetDeviceInfo.m_DeviceAddress, HOST_ADDRESS, MessagesDesignator.READ_PEROM_ID, null);

            // Send request
            if (!m_PhysicalPort.SendData(requestBytes))
                return EStatus.ERR_TX_REQ;
            
            // Check response
            if (m_PhysicalPort.RcvData(ref responseBytes) != 0)
            {
                // Is response correct
                if (responseBytes[DESIGNATOR] == (byte)MessagesDesignator.READ_PEROM_ID_ACK)
                {
                    // Fill identity info
                    m_HornetDeviceInfo.m_SystemRomMfgId = responseBytes[MESSAGE_BODY];
                    m_HornetDeviceInfo.m_SystemRomPartId1 = responseBytes[MESSAGE_BODY + 1];
                    m_HornetDeviceInfo.m_SystemRomPartId2 = responseBytes[MESSAGE_BODY + 2];
                    m_HornetDeviceInfo.m_SystemRomPartId3 = responseBytes[MESSAGE_BODY + 3];
                    m_HornetDeviceInfo.m_SystemRomLockStatus = responseBytes[MESSAGE_BODY + 4];

                    return EStatus.SUCCESS;
                }

                // Invalid respose
                CdbUpdateMgr.Log("Invalid response received to hornet read prom id request",
                                 new Dictionary<string, object>
                                     {
                                         {
                                             "Response :", 
                                             BitConverter.ToString(responseBytes)
                                         }
                                     }, 
                                     TraceEventType.Error, EVerbosity.DEVLOPER_LOG);
            }

            return EStatus.UNABLE_TO_READ_HORNET_PROM_ID;
        }

        /// <summary>
        /// Informs the Hornet device to initiate input message sequence
        /// </summary>
        /// <param name="startAddress">Download start address</param>
        /// <param name="endAddress">Download end address</param>
        /// <returns>EStatus.SUCCESS on success, positive number as a result of MACROs otherwise</returns>
        private EStatus InitiateDownload(UInt32 startAddress, UInt32 endAddress)
        {
            // To read messages
            byte[] responseBytes = new byte[MAX_RSP_MESSAGE_SIZE];
            byte[] dataBytes = new byte[PAYLOAD_DATA_INIT_DOWNLOAD_REQ];

            UInt32 time = 0;

            // Build data
            ConvUInt32toByteArr(ref dataBytes, 0, startAddress);
            ConvUInt32toByteArr(ref dataBytes, 4, endAddress);

            // The type byte is fixed to 1 for every initiate request, both for an erase and for a
            // download.
            dataBytes[8] = 1; // For download firmware on this download type is not supported

            // Prepare request
            CdbUpdateMgr.Log("Initiating hornet flash download", null, TraceEventType.Verbose, EVerbosity.MINOR_STEP_LOG);
            byte[] requestBytes = BuildTxReq(m_HornetDeviceInfo.m_DeviceAddress, HOST_ADDRESS,
                                             MessagesDesignator.INITIATE_DOWNLOAD, dataBytes);

            // Send request
            if (!m_PhysicalPort.SendData(requestBytes))
                return EStatus.ERR_TX_REQ;

            // Check response
            do
            {
                // Each empty read counts as 50 ms. Up to 90000 / 50 = 1800 reads are tried while
                // the device erases before the timeout.
                if (m_PhysicalPort.RcvData(ref responseBytes) != 0)
                {
                    if (responseBytes[DESIGNATOR] == (byte)MessagesDesignator.INITIATE_DOWNLOAD_ACK)
                    {
                        // The first body byte holds the initiate status. Each known code maps to
                        // its own EStatus, and unknown codes map to the general failure.
                        switch ((InitiateDownloadStatus)responseBytes[MESSAGE_BODY])
                        {
                            case InitiateDownloadStatus.READY:
                                CdbUpdateMgr.Log("Hornet flash download successfully initiated",
                                                 new Dictionary<string, object>
                                                     {
                                                         {
                                                             "Time :", 
                                                             time
                                                         }
                                                     }, 
                                                      TraceEventType.Verbose, EVerbosity.DEVLOPER_LOG);
                                return EStatus.SUCCESS;
                            case InitiateDownloadStatus.TOO_BIG_FOR_ROM:
                                return EStatus.HORNET_FLASH_INIT_DOWNLOAD_TOO_BIG;
                            case InitiateDownloadStatus.INVALID_SECTOR:
                                return EStatus.HORNET_FLASH_INIT_DOWNLOAD_INVALID_SECTOR;
                            case InitiateDownloadStatus.IS_WRITE_PROTECTED:
                                return EStatus.HORNET_FLASH_INIT_DOWNLOAD_IS_WRITE_PROTECTED;
                            case InitiateDownloadStatus.SEQUENCE_ALREADY_ACTIVE:
                                return EStatus.HORNET_FLASH_INIT_DOWNLOAD_ALREADY_ACTIVE;
                            case InitiateDownloadStatus.BAD_DOMAIN_NUMBER:
                                return EStatus.HORNET_FLASH_INIT_DOWNLOAD_BAD_DOMAIN_NUM;
                            case InitiateDownloadStatus.TOO_MANY_DOMAINS:
                                return EStatus.HORNET_FLASH_INIT_DOWNLOAD_TOO_MANY_DOMAINS;
                            case InitiateDownloadStatus.BOOT_BLOCK_MISMATCH:
                                return EStatus.HORNET_FLASH_INIT_DOWNLOAD_BOOT_BLK_MISMATCH;
                            default:
                                return EStatus.HORNET_FLASH_INIT_DOWNLOAD_INVALID_STATUS;
                        }
                    }

                    // Invalid respose
                    CdbUpdateMgr.Log("Invalid response received to hornet init download request",
                                 new Dictionary<string, object>
                                     {
                                         {
                                             "Response :", 
                                             BitConverter.ToString(responseBytes)
                                         }
                                     }, 
                                     TraceEventType.Error, EVerbosity.DEVLOPER_LOG);
                }

                // Check incase download has to be aborted
                if (m_AbortDownload)
                {
                    AbortDownload();
                    return EStatus.DOWNLOAD_ABORT_BY_USER;
                }

                // Time tick
                time += 50;
            }
            while (time < HornetDeviceConfig.INIT_DOWNLOAD_TIMEOUT_MS);

            // Timeout
            return EStatus.HORNET_FLASH_INIT_DOWNLOAD_TIMEOUT;
        }

        /// <summary>
        /// To abort the download in process
        /// </summary>
        /// <returns>EStatus.SUCCESS on success, positive number as a result of MACROs otherwise</returns>
        private EStatus AbortDownload()
        {
            // To read messages
            byte[] responseBytes = new byte[MAX_RSP_MESSAGE_SIZE];

            // Prepare Request
            CdbUpdateMgr.Log("Aborting hornet flash download", null,
                             TraceEventType.Verbose, EVerbosity.MINOR_STEP_LOG);
            byte[] requestBytes = BuildTxReq(m_HornetDeviceInfo.m_DeviceAddress, HOST_ADDRESS,
                                             MessagesDesignator.ABORT_DOWNLOAD, null);

            // Send request
            if (!m_PhysicalPort.SendData(requestBytes))
                return EStatus.ERR_TX_REQ;

            // Check response
            if (m_PhysicalPort.RcvData(ref responseBytes) != 0)
            {
                // Is response correct
                if (responseBytes[DESIGNATOR] == (byte)MessagesDesignator.ABORT_DOWNLOAD_ACK)
                    return EStatus.SUCCESS;

                // Invalid respose
                CdbUpdateMgr.Log("Invalid response received to hornet abort download request",
                                 new Dictionary<string, object>
                                     {
                                         {
                                             "Response :", 
                                             BitConverter.ToString(responseBytes)
                                         }
                                     }, 
                                     TraceEventType.Error, EVerbosity.DEVLOPER_LOG);
            }

            return EStatus.UNABLE_TO_ABORT_HORNET_FLASH_DOWNLOAD;
        }

        /// <summary>
        /// Download in Hornet device
        /// </summary>
        /// <returns>EStatus.SUCCESS on success, positive number as a result of MACROs otherwise</returns>
        private EStatus Download()
        {
            // To read messages
            byte[] responseBytes = new byte[MAX_RSP_MESSAGE_SIZE];
            byte[] dataBytes = new byte[PAYLOAD_DATA_DOWNLOAD_REQ];

            // Initialize
            m_TotalBytesToDownload = (UInt32)m_BinImageData.GetData.Length;
            m_TotalBytesDownloaded = 0;

            var startAddress = m_BinImageData.m_StartAddress;

            // Integer division, so only whole 128-byte pages are sent. For example 1000 bytes
            // gives 7 pages, and the last 104 bytes are not sent, yet they still count in
            // m_TotalBytesToDownload.
            var pageCount = (m_TotalBytesToDownload / BinImageData.HORNET_PAGE_SIZE);
            UInt32 totalTime = 0;

            CdbUpdateMgr.Log("Hornet flash download", 
                             new Dictionary<string, object>(){ { "Page Count :", pageCount } },
                             TraceEventType.Verbose, EVerbosity.MINOR_STEP_LOG);

            for (UInt32 i = 0; i < pageCount; i++)
            {
                ConvUInt32toByteArr(ref dataBytes, 0, startAddress); // Copy page start address
                // The source offset is m_TotalBytesDownloaded, so that counter must go up by
                // exactly one page per iteration.
                Array.Copy(m_BinImageData.GetData, (int)m_TotalBytesDownloaded, dataBytes, 4, BinImageData.HORNET_PAGE_SIZE);

                // Prepare Request
                byte[] requestBytes = BuildTxReq(m_HornetDeviceInfo.m_DeviceAddress, HOST_ADDRESS, 
                                                 MessagesDesignator.DOWNLOAD, dataBytes);

                CdbUpdateMgr.Log(string.Format("Downloading hornet page : {0}", i), 
                                 new Dictionary<string, object>
                                     {
                                         {
                                             "Address :", 
                                             startAddress
                                         }
                                     }, 
                                     TraceEventType.Verbose, EVerbosity.MINOR_STEP_LOG);

                // Send request
                if (!m_PhysicalPort.SendData(requestBytes))
                    return EStatus.ERR_TX_REQ;

                UInt32 time = 0;
                bool isSuccessGet = false;

                // A page ends only on a success ack, an error ack, a timeout or an abort.
                // Responses with another designator are logged and the wait goes on.
                while(!isSuccessGet)
                {
                    // Response
                    if (m_PhysicalPort.RcvData(ref responseBytes) != 0)
                    {
                        // Is response correct
                        if (responseBytes[DESIGNATOR] == (byte)MessagesDesignator.DOWNLOAD_ACK)
                        {
                            switch((DownloadStatus)responseBytes[MESSAGE_BODY])
                            {
                                case DownloadStatus.SUCCESS:
                                    isSuccessGet = true; // Page download achived success
                                    break;
                                case DownloadStatus.WRITE_FAILED:
                                    AbortDownload();
                                    return EStatus.HORNET_FLASH_DOWNLOAD_WRITE_FAILED;
                                case DownloadStatus.INVALID_SECTOR:
                                    AbortDownload();
                                    return EStatus.HORNET_FLASH_DOWNLOAD_INVALID_SECTOR;
                                case DownloadStatus.NOT_INITIATED:
                                    AbortDownload();
                                    return EStatus.HORNET_FLASH_DOWNLOAD_NOT_INITIATED;
                                case DownloadStatus.INVALID_DOWNLOAD_MSG:
                                    AbortDownload();
                                    return EStatus.HORNET_FLASH_DOWNLOAD_INVALID_MESSAGE;
                                default:
                                    AbortDownload();
                                    return EStatus.HORNET_FLASH_DOWNLOAD_INTERNAL_PROGRAM_ERROR;
                            }
                        }
                        else
                        {
                            // Invalid respose
                            CdbUpdateMgr.Log("Invalid response received to hornet page download request",
                                                new Dictionary<string, object>
                                                    {
                                                        {
                                                            "Response :", 
                                                            BitConverter.ToString(responseBytes)
                                                        }
                                                    },
                                                    TraceEventType.Error, EVerbosity.DEVLOPER_LOG);
                        }
                    }
                    else
                    {
                        // Check if reponse not received in timeout time, return fail
                        if (5000 < time)
                            // Timeout
                        {
                            AbortDownload();
                            return EStatus.HORNET_FLASH_DOWNLOAD_TIMEOUT;
                        }

                        // Time tick
                        time += 50;
                    }

                    CdbUpdateMgr.Log(string.Format("Hornet Page {0} successfully downloaded", i), 
                                     new Dictionary<string, object>
                                         {
                                             {
                                                 "Download time :", 
                                                 time
                                             }
                                         }, 
                                         TraceEventType.Verbose, EVerbosity.DEVLOPER_LOG);

                    // This adds 50 on every receive attempt, including ones that got data, so the
                    // logged total is an attempt count times 50, not measured time.
                    totalTime += 50;

                    // Check incase download has to be aborted
                    if (m_AbortDownload)
                    {
                        AbortDownload();
                        return EStatus.DOWNLOAD_ABORT_BY_USER;
                    }
                }

                // Calculate progress
                m_TotalBytesDownloaded += BinImageData.HORNET_PAGE_SIZE;
                startAddress += BinImageData.HORNET_PAGE_SIZE;

                // Raise event
                OnPageDownloadEvent(null);
            }

            // Total time
            CdbUpdateMgr.Log("Overall hornet pages download time", 
                             new Dictionary<string, object>
                                 {
                                     {
                                         "Download time :", 
                                         totalTime
                                     }
                                 }, 
                                 TraceEventType.Verbose, EVerbosity.DEVLOPER_LOG);


            // Download completed
            return EStatus.SUCCESS;
        }

        /// <summary>
        /// To terminate the download
        /// </summary>
        /// <returns></returns>
        private EStatus TerminateDownload()
        {
            byte[] responseBytes = new byte[MAX_RSP_MESSAGE_SIZE];
            byte[] requestBytes = BuildTxReq(m_HornetDeviceInfo.m_DeviceAddress, HOST_ADDRESS,
                                             MessagesDesignator.TERMINATE_DOWNLOAD, null);

            UInt32 time = 0;

            const UInt32 timeout = HornetDeviceConfig.TERMINATE_DOWNLOAD_TIMEOUT_MS;
            const UInt16 waitTime = 50;

            CdbUpdateMgr.Log("Terminating hornet flash download", null,
                             TraceEventType.Verbose, EVerbosity.MINOR_STEP_LOG);

            // Send request
            if (!m_PhysicalPort.SendData(requestBytes))
                return EStatus.ERR_TX_REQ;

            do
            {
                // Check response
                if (m_PhysicalPort.RcvData(ref responseBytes) != 0)
                {
                    // Ok response for the successful download
                    if (responseBytes[DESIGNATOR] == (byte)MessagesDesignator.TERMINATE_DOWNLOAD_ACK_OK)
                    {
                        CdbUpdateMgr.Log("Hornet flash download successfully terminated",
                                         new Dictionary<string, object>
                                             {
                                                 {
                                                     "Time :", 
                                                     time
                                                 }
                                             }, 
                                             TraceEventType.Verbose, EVerbosity.DEVLOPER_LOG);
                        return EStatus.SUCCESS;
                    }

                    // Abort download
                    AbortDownload();

                    if(responseBytes[DESIGNATOR] == (byte)MessagesDesignator.TERMINATE_DOWNLOAD_ACK_ERROR)
                    {
                        //***************************************************************
                        // Download fails                              
                        //***************************************************************
                        switch ((TerminateDownloadStatus)responseBytes[MESSAGE_BODY])
                        {
                            case TerminateDownloadStatus.NOT_RECEIVED:
                                return EStatus.HORNET_FLASH_TERMINATE_DOWNLOAD_PACKET_NOT_RECEIVED;
                            case TerminateDownloadStatus.WRITE_FAILED:
                                return EStatus.HORNET_FLASH_TERMINATE_DOWNLOAD_PACKET_FAILED_DURING_WRITE;
                            case TerminateDownloadStatus.NOT_ACTIVE:
                                return EStatus.HORNET_FLASH_TERMINATE_DOWNLOAD_DOWNLOAD_NOT_ACTIVE;
                            case TerminateDownloadStatus.CHECKSUM_BAD:
                                return EStatus.HORNET_FLASH_TERMINATE_DOWNLOAD_CHECKSUM_MISMATCH;
                            case TerminateDownloadStatus.CANNOT_WRITE_PEROMDIR:
                                return EStatus.HORNET_FLASH_TERMINATE_DOWNLOAD_CANNOT_WRITE_PEROM_DIRECTORY;
                            default:
                                return EStatus.HORNET_FLASH_TERMINATE_DOWNLOAD_INTERNAL_PROGRAM_ERROR;
                        }
                    }

                    // Invalid respose
                    CdbUpdateMgr.Log("Invalid response received to hornet terminate download request",
                                 new Dictionary<string, object>
                                     {
                                         {
                                             "Response :", 
                                             BitConverter.ToString(responseBytes)
                                         }
                                     }, 
                                     TraceEventType.Error, EVerbosity.DEVLOPER_LOG);

                    // A response that is neither ack fails at once with no retry, unlike the empty
                    // reads, which go on waiting.
                    return EStatus.HORNET_FLASH_TERMINATE_DOWNLOAD_NO_ACK;
                }

                //***************************************************************
                // Wait time no message received, so it can be timeout                                  
                //***************************************************************
                time += waitTime;
            } 
            while (time < timeout);

            // Abort download
            AbortDownload();

            // Timeout
            if (m_AbortDownload)
                return EStatus.DOWNLOAD_ABORT_BY_USER;
            return EStatus.HORNET_FLASH_TERMINATE_DOWNLOAD_TIMEOUT;
        }

        /// <summary>
        /// To raise page download event
        /// </summary>
        /// <param name="evArgs"></param>
        private void OnPageDownloadEvent(EventArgs evArgs)
        {
            CdbUpdateMgr.Log("Sending hornet page download event", null,
                             TraceEventType.Verbose, EVerbosity.MINOR_STEP_LOG);

            // Raise the event
            EventHandler ev = EvCalculateDownloadProgress;
            if (ev != null)
                ev(this, evArgs);
        }

        /// <summary>
        /// To build message request
        /// </summary>
        /// <param name="rcvAddr">Receive address</param>
        /// <param name="sendAddr">Send address</param>
        /// <param name="designator">Designator</param>
        /// <param name="data">Data to be send</param>
        /// <returns>Message request to be send to device</returns>
        private byte[] BuildTxReq(byte rcvAddr, byte sendAddr, MessagesDesignator designator, byte[] data)
        {
            // First three bytes will always be present
            byte[] messageBytes = new byte[3 + 1 + 1];

            // Build request
            int index = 0;
            messageBytes[index++] = FRAME_CONTROL;
            messageBytes[index++] = rcvAddr;
            messageBytes[index++] = sendAddr;
            messageBytes[index++] = (byte)designator;

            // Copy size bytes
            if (data != null)
            {
                // The frame starts as 5 bytes (control, receive address, send address, designator,
                // checksum slot) and grows by the payload length, so the checksum slot always
                // stays last.
                Array.Resize(ref messageBytes, messageBytes.Length + data.Length);

                Array.Copy(data, 0, messageBytes, index, data.Length);

                index += data.Length;
            }

            // Calculate checksum
            var checksum = messageBytes.Aggregate((byte)0, (current, dataByte) => (byte)(current ^ dataByte));

            // Add checksum
            messageBytes[index] = checksum;

            return messageBytes;
        }

        /// <summary>
        /// Private utility  function to convert Unit32 value to byte order
        /// </summary>
        /// <param name="data">Pointer to byte array</param>
        /// <param name="index">Start index for assignment</param>
        /// <param name="value">uint32 value</param>
        private void ConvUInt32toByteArr(ref byte[] data, uint index, uint value)
        {
            // Big-endian order, most significant byte first. For example 0x00012340 becomes 00 01
            // 23 40. The caller must leave room for 4 bytes from index.
            data[index++] = (byte)((value & 0xFF000000) >> 24);
            data[index++] = (byte)((value & 0x00FF0000) >> 16);
            data[index++] = (byte)((value & 0x0000FF00) >> 8);
            data[index] = (byte)((value & 0x000000FF));
        }

        /// <summary>
        /// To get the download progress
        /// </summary>
        /// <returns>Hornet flash download progress</returns>
        public UInt32 GetDownloadProgress()
        {
            // Progress calculation done
            var progress = m_TotalBytesToDownload == 0 ? 0 : (m_TotalBytesDownloaded * 100) / m_TotalBytesToDownload;

            // Return progress
            CdbUpdateMgr.Log(string.Format("Hornet flash download progress: {0}%", progress),
                             null,
                             TraceEventType.Verbose, EVerbosity.MINOR_STEP_LOG);

            return progress;
        }

        #endregion
    }
}
