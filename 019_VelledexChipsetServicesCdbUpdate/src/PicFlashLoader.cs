using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Velledex.ChipsetServices.CdbUpdate.Interfaces;

namespace Velledex.ChipsetServices.CdbUpdate.Implementation
{
    class PicFlashLoader
    {
        private enum Command : byte
        {
            NACK = 0,                   // Failure response for PIC flash loader request
            ACK = 1,                    // Success response for PIC flash loader request
            READ_PM = 2,                // Request to read PIC Program memory
            WRITE_PM = 3,               // Request to write into PIC Program memory
            WRITE_CM = 7,               // Request to write into PIC Configuration memory
            RESET = 8,                  // Request to reset PIC processor
            READ_ID = 9,                // Request to read PIC Device ID
        }

        private enum RecordType : byte
        {
            DATA = 0,
            END_OF_FILE = 1,
            EXT_SEGMENT_ADDRESS = 2,
            START_SEGMENT_ADDRESS = 3,
            EXT_LINER_ADDRESS = 4,
            START_LINER_ADDRESS = 5
        }
        //-------------------------------------------------------------------------------------------------
        //Notes:
        //1) Current download functionality works only for certain PIC micro-controllers*
        //* PIC24FJ64GA006, PIC24FJ256GA106, PIC24FJ64GA010, and functionally similar PIC micro-controllers
        //2) For all other existing PIC micro-controller, Latest PIC boot block is pre-programmed into the
        // PIC that is used for application purpose
        //
        // Check responsibilities of latest PIC Boot block APIs
        //1) To get and verify its BB version (PIC Boot Block)
        //   CheckBootBlkVersion()
        //2) Flash PIC
        //   ImageDownload()
        //3) To get the current download progress
        //   GetDownloadProgress()
        //-------------------------------------------------------------------------------------------------
       
        private readonly IPhysicalPort m_PhysicalPort;
        private readonly PicDeviceInfo m_PicDeviceInfo;

        private PicPageMem[] m_ProgramMemPages;
        private PicPageMem[] m_ConfigWords;

        private UInt32 m_TotalBytesToDownload;
        private UInt32 m_TotalBytesDownloaded;
        /// <summary>
        /// This flag is polled during parsing and while waiting for device replies. Setting it
        /// makes the running step reset the chip and return DOWNLOAD_ABORT. Nothing here clears it,
        /// so it stays set for later calls.
        /// </summary>
        public Boolean m_AbortDownload;

        // Enumerate the IdentifyConstants

        private const UInt32 MAX_RSP_MESSAGE_SIZE = 15;
        private const UInt16 PIC_BBLK_REQ_SIZE = 6;
        private const UInt16 PIC_ADDRESS_SIZE = 3;

        private const Byte FRAME_CONTROL = 0x11;
        private const Byte ADDRESS = 0x01;
        private const Byte PIC_DEVICE_ID_LOW_BYTE = 0;
        private const Byte PIC_DEVICE_ID_HIGH_BYTE = 1;
        private const Byte PIC_PROCESSOR_ID_BYTE = 5;
        private const Byte PIC_BBLK_REV_BYTE = 8;

        // For boot block rev 2:
        // Working mode (Enter into boot mode only from user code)
        // For all other latest versions: (First boot block is programmed in user mode and then application code is programmed in boot)

        private const Byte PIC_BBLK_SW_REV_SUPPORTED = 1;
        private const byte NUM_BYTES_FIELD_OFFSET = 1;
        private const byte ADDRESS_FIELD_OFFSET = 3;
        private const byte RECORD_TYPE_FIELD_OFFSET = 7;
        private const byte DATA_FIELD_OFFSET = 9;
        private const byte BASE_OF_DATA_FIELD = 16;
        private const byte EXT_ADDRESS_SHIFT = 16;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="physicalPort">port to use to comm with device</param>
        public PicFlashLoader(IPhysicalPort physicalPort)
        {
            m_PhysicalPort = physicalPort;
            m_TotalBytesDownloaded = 0;
            m_TotalBytesToDownload = 0;
            m_AbortDownload = false;
            m_PicDeviceInfo = new PicDeviceInfo();
        }

        /// <summary>
        /// Image download to PIC microcontroller
        ///     Flash PIC
        /// </summary>
        /// <param name="hexFilePath">downloaded PIC hex image file path</param>
        /// <returns>EStatus.SUCCESS if download successful, EStatus enum error code otherwise</returns>
        public EStatus ImageDownload(String hexFilePath)
        {
            EStatus retStatus;

            CdbUpdateMgr.Log("Starting PIC flash download", null, System.Diagnostics.TraceEventType.Start, EVerbosity.DEVLOPER_LOG);

            // The counters are cleared on each call so progress from an earlier download is not
            // added in. The byte total is rebuilt while the hex file is parsed.
            m_TotalBytesDownloaded = 0;
            m_TotalBytesToDownload = 0;
           
            // Read PIC DeviceID
            // Check for Device ID: -> DSPIC30F, DSPIC33F, PIC24H and PIC24F - Production mode type of device
            retStatus = ReadId();
            if (retStatus != EStatus.SUCCESS)
            {
                CdbUpdateMgr.Log("Error while reading PIC part ID", new Dictionary<String, Object>() {
                    {"Status :",retStatus}
                });
            }
            else
            {
                CdbUpdateMgr.Log("PIC device info", new Dictionary<String, Object>(){
                        {"Device Id :", m_PicDeviceInfo.m_DeviceId}, 
                        {"Num PM pages:", m_PicDeviceInfo.NumProgramMemPages}, 
                        {"Num CM words:", m_PicDeviceInfo.NumConfigWords}
                    }, System.Diagnostics.TraceEventType.Information, EVerbosity.MINOR_STEP_LOG);

                // Extraction of hex file data
                retStatus = ExtractHexFile(hexFilePath);
                if (retStatus != EStatus.SUCCESS)
                {
                    CdbUpdateMgr.Log("Error while reading PIC hex image file", new Dictionary<String, Object>() {
                        {"Status :",retStatus}
                    });
                }
                else
                {
                    // Download
                    retStatus = Download();
                    if (retStatus != EStatus.SUCCESS)
                    {
                        CdbUpdateMgr.Log("Error while downloading PIC flash", new Dictionary<String, Object>() {
                            {"Status :",retStatus}
                        });
                    }
                    else
                    {
                        // Restart automatically upon completion
                        retStatus = RestartProcessor();
                        if (retStatus != EStatus.SUCCESS)
                        {
                            CdbUpdateMgr.Log("Error while restarting PIC", new Dictionary<String, Object>() {
                                {"Status :",retStatus}
                            });
                        }
                    }
                }
            }
            return retStatus;
        }

        /// <summary>
        /// Get PIC download process percentage complete
        /// </summary>
        /// <returns>Percentage value of PIC download process</returns>
        public UInt32 GetDownloadProgress()
        {
            // Integer percentage, truncated toward zero. For example, 4608 of 12288 bytes gives
            // 37. Before any data has been counted the total is 0, and 0 is returned so there is
            // no division by zero.
            UInt32 downloadProgress = m_TotalBytesToDownload == 0 ? 0 : m_TotalBytesDownloaded * 100 / m_TotalBytesToDownload;
            CdbUpdateMgr.Log(String.Format("PIC flash download progress: {0}%", downloadProgress), null, System.Diagnostics.TraceEventType.Information, EVerbosity.MESSAGE_DATA_LOG);
            return downloadProgress;
        }

        /// <summary>
        /// Verifies the PIC boot block version
        /// </summary>
        /// <returns>
        /// EStatus.PIC_BBLK_SW_REV_NOT_SUPPORTED - if PIC boot block version is not latest
        /// EStatus.RX_REQ_TIMEOUT - if there is no response from device during boot block version read
        /// EStatus.SUCCESS - if actual boot block version and new boot block version are same
        /// </returns>
        //Responsibility of latest PIC boot block > To get and verify its BB version (PIC Boot Block)
        public EStatus CheckBootBlkVersion()
        {
            // The same device read is used as by ImageDownload, so this also refreshes the stored
            // device info.
            return ReadId();
        }

        /// <summary>
        /// Read PIC DeviceId
        /// </summary>
        /// <returns>EStatus.RX_REQ_TIMEOUT if there is no response from device; EStatus.SUCCESS otherwise</returns>
        private EStatus ReadId()
        {
            Byte[] responseMsg = new Byte[MAX_RSP_MESSAGE_SIZE];
            // A request with no payload is five header bytes (frame control, address, command, two
            // length bytes) plus one checksum byte, which is PIC_BBLK_REQ_SIZE.
            Byte[] requestMsg = new Byte[PIC_BBLK_REQ_SIZE];

            Int32 count = 0;

            //0,1  PIC_DEVICE_ID Device ID low and high bytes
            //2 PIC_VERSION_ID Device ID revision low byte
            //3,4 CONFIG_AREA_START_ADD Configuration ID start address (low, high)
            //5,6 CONFIG_AREA_INFO Configuration Functional Block assembly (high byte) and the number of implemented Functional Blocks (low byte)
            //7,8 PIC_BBLK_REV Boot Block low and high bytes  (MINOR_RELEASE and MAJOR_RELEASE: READ_ID and MAJOR_RELEASE = 0x02, MINOR_MINOR_RELEASE = 0x00)
            //9 NACK/ACK response from device 
            requestMsg[count++] = FRAME_CONTROL;
            requestMsg[count++] = ADDRESS;
            requestMsg[count++] = (Byte)Command.READ_ID;
            requestMsg[count++] = 0x00; //No Data
            requestMsg[count++] = 0x00;

            // The checksum is the XOR of every byte in the request. The last slot is still zero at
            // this point, so it adds nothing to the result, and the device can check the frame by
            // XOR-ing all six bytes to zero.
            Byte checksum = requestMsg.Aggregate<Byte, Byte>(0, (current, dataByte) => (Byte)(current ^ dataByte));
            requestMsg[count] = checksum;

            count = 0;
            CdbUpdateMgr.Log("Reading PIC device Id", null, System.Diagnostics.TraceEventType.Information, EVerbosity.MESSAGE_DATA_LOG);

            // 100 attempts to read id
            while (count < (50 * 100))
            {
                // The request is sent again on every pass, so an unanswered READ_ID is simply
                // repeated until a reply comes or the attempts run out.
                if (!m_PhysicalPort.SendData(requestMsg))
                {
                    return EStatus.ERR_TX_REQ; // Header transmission failed
                }

                if (m_PhysicalPort.RcvData(ref responseMsg) != 0)
                {
                    // The device ID is little-endian in the reply, for example low byte 0x05 and
                    // high byte 0x04 give 0x0405.
                    m_PicDeviceInfo.m_DeviceId = (UInt16)(((responseMsg[PIC_DEVICE_ID_HIGH_BYTE] << 8) & 0xFF00) |                        
                                                    (responseMsg[PIC_DEVICE_ID_LOW_BYTE] & 0x00FF));
                    // Only the upper nibble of byte 5 is kept, for example 0x3A gives processor ID
                    // 3.
                    m_PicDeviceInfo.m_ProcessorId = (Byte)((((UInt32)responseMsg[PIC_PROCESSOR_ID_BYTE] >> 4) & 0x0F));
                    //Get PicBblkSwRev (MAJOR RELEASE 0x02 MINOR RELEASE 0x00
                    m_PicDeviceInfo.m_BblkSWRev = responseMsg[PIC_BBLK_REV_BYTE];

                    CdbUpdateMgr.Log("PIC device Id successfully read", new Dictionary<String, Object>() {
                        {"Time :",count},
                        {"Response :",BitConverter.ToString(responseMsg)}
                    }, System.Diagnostics.TraceEventType.Information, EVerbosity.MINOR_STEP_LOG);

                    // Only the supported boot block version can be updated
                    if (m_PicDeviceInfo.m_BblkSWRev != PIC_BBLK_SW_REV_SUPPORTED)
                    {
                        return EStatus.PIC_BBLK_SW_REV_NOT_SUPPORTED;
                    }
                    return EStatus.SUCCESS; // Received header as required
                }

                // The counter steps by 50 up to 5000, so the loop makes at most 100 attempts. No
                // delay is taken between them here, so any timing comes from SendData and RcvData.
                count += 50;
            }
            return EStatus.RX_REQ_TIMEOUT; // Didn’t get the Header response
        }

        /// <summary>
        /// Extracts the hex file contents into Program Memory and Configuration words
        /// </summary>
        /// <param name="filePath">downloaded PIC hex image file path</param>
        /// <returns>EStatus.SUCCESS if Hex file contents are extracted successfully; EStatus enum error code otherwise</returns>
        private EStatus ExtractHexFile(String filePath)
        {
            CdbUpdateMgr.Log("Extracting PIC hex image file", new Dictionary<String, Object>() {
                {"File :",filePath}
            }, System.Diagnostics.TraceEventType.Information, EVerbosity.MESSAGE_DATA_LOG);
            // Initialize the page mem array containing program memory pages based on the detected device
            if (m_PicDeviceInfo.Family == PicFamily.DS_PIC30_F)
            {
                return EStatus.WRONG_PIC_DEVICE_ID;
            }

            UInt16 numPages = m_PicDeviceInfo.NumProgramMemPages;
            UInt16 numConfigWords = m_PicDeviceInfo.NumConfigWords;

            m_ProgramMemPages = new PicPageMem[numPages];
            m_ConfigWords = new PicPageMem[numConfigWords];

            for (UInt16 page = 0; page < numPages; page++)
            {
                // Program page N starts at ProgramMemStartAddress + N * NumInstProgramMemPage *
                // PicInstSizeWords, which is in word addresses and not bytes.
                m_ProgramMemPages[page] = new PicPageMem(
                    m_PicDeviceInfo.ProgramMemStartAddress + ((UInt32)m_PicDeviceInfo.NumInstProgramMemPage * page * m_PicDeviceInfo.PicInstSizeWords),
                    PageMemoryType.PROGRAM,
                    m_PicDeviceInfo.ProgramMemPageSize);
            }
            for (UInt16 cmWord = 0; cmWord < numConfigWords; cmWord++)
            {
                m_ConfigWords[cmWord] = new PicPageMem(
                        m_PicDeviceInfo.ConfigMemStartAddress + (UInt32)(cmWord * m_PicDeviceInfo.PicInstSizeWords),
                    PageMemoryType.CONFIGURATION,
                    m_PicDeviceInfo.ConfigWordSize);
            }

            // This comparison is exact and case-sensitive, so ".HEX" is rejected. It runs after
            // the page arrays are built, so a rejected file still leaves empty pages behind.
            if (new FileInfo(filePath).Extension != ".hex")
            {
                return EStatus.INVALID_IMAGE_FILE_FORMATE;
            }

            using (StreamReader hexFileReader = new StreamReader(new FileStream(filePath, FileMode.Open, FileAccess.Read)))
            {

            UInt32 extendedAddress = 0;

            // Default return status
            EStatus retStatus = EStatus.INVALID_DATA_IN_HEX_FILE;

            while (!hexFileReader.EndOfStream)
            {
                String hexDataLine = hexFileReader.ReadLine();
                if (!String.IsNullOrEmpty(hexDataLine))
                {
                    //first 2 bytes has record count 
                    Byte count = Convert.ToByte(hexDataLine.Substring(1, 2), 16);
                    UInt32 address = Convert.ToUInt32(hexDataLine.Substring(3, 4), 16);
                    Byte recordType = Convert.ToByte(hexDataLine.Substring(7, 2), 16);

                    retStatus = EStatus.SUCCESS;

                    switch (recordType)
                    {
                        case (Byte)RecordType.EXT_LINER_ADDRESS:
                            // Only the upper 16 bits come from an extended linear record. For
                            // example, data "0001" sets extendedAddress to 0x00010000, and it
                            // applies to every later data record until the next type-4 record.
                            extendedAddress = Convert.ToUInt32(hexDataLine.Substring(9, 4), 16);
                            extendedAddress <<= EXT_ADDRESS_SHIFT;
                            break;
                        case (Byte)RecordType.DATA:
                            // PIC address is in word memory which is different than byte memory
                            // So address needs to be divided by bytes per word
                            // Extended address needs to be added since it is linear
                            address = (address + extendedAddress) / m_PicDeviceInfo.PicInstSizeWords;
                            retStatus = ExtractPageData(address, count, hexDataLine.Substring(9));
                            break;
                        // END_OF_FILE does not stop the loop. Any lines after it are still parsed.
                        case (Byte)RecordType.END_OF_FILE:
                            break;
                        // These remaining file types are not supported
                        case (Byte)RecordType.EXT_SEGMENT_ADDRESS:
                        case (Byte)RecordType.START_SEGMENT_ADDRESS:
                        case (Byte)RecordType.START_LINER_ADDRESS:
                        default:
                            retStatus = EStatus.INVALID_RECORD_TYPE_IN_HEX_FILE;
                            break;
                    }
                }
                else
                {
                    CdbUpdateMgr.Log("Blank line in hex image", null, System.Diagnostics.TraceEventType.Information, EVerbosity.MINOR_STEP_LOG);
                }
                // Abort is polled once per line. It resets the chip and returns DOWNLOAD_ABORT
                // even though nothing has been written yet.
                if (m_AbortDownload == true)
                {
                    RestartProcessor();
                    retStatus = EStatus.DOWNLOAD_ABORT_BY_USER;
                }
                // The first failing line stops parsing, and that line is logged so it can be
                // found.
                if (retStatus != EStatus.SUCCESS)
                {
                    CdbUpdateMgr.Log("Parsing hex image data failed", new Dictionary<String, Object>() {
                        {"Status :", retStatus},
                        {"hex image data :", hexDataLine},
                    });
                    break;
                }
            }

            return retStatus;
            }
        }

        /// <summary>
        /// Downloads the Program Memory and Configuration blocks data into PIC flash
        /// </summary>
        /// <returns>EStatus.SUCCESS if downloaded successfully; EStatus enum error code otherwise</returns>
        private EStatus Download()
        {
            CdbUpdateMgr.Log("Starting PIC PM and CM pages download", null, System.Diagnostics.TraceEventType.Information, EVerbosity.MESSAGE_DATA_LOG);

            // The buffer is one byte longer than a page, and only its first three bytes are used
            // below.
            Byte[] readResponseData = new Byte[(m_PicDeviceInfo.ProgramMemPageSize) + 1];
            // The pages must already be filled by ExtractHexFile. The first page's start address
            // is used to read back what the chip currently holds there.
            EStatus retStatus = ReadPm(m_ProgramMemPages[0].StartAddress, ref readResponseData);

            if (retStatus != EStatus.SUCCESS)
            {
                CdbUpdateMgr.Log("Reading first PM page failed", new Dictionary<String, Object>() {
                    {"Status :", retStatus},
                });
                return retStatus;
            }

            // Check to see if the PIC Boot Block has already been flashed. If so, it skips the modified reading of the reset vector.
            // This is because the PIC reset vector contains the jump instruction to the bootblock.
            //
            // Differentiation between First Flash and Upgrade Flash. Upgrade flash will start from intended start address,
            // whereas in first flash first boot block is programmed and new application is programmed later followed by PM and CM.

            Byte[] instructionWord = new Byte[m_PicDeviceInfo.PicInstSizeByte];

            // Create instruction word from reset vector page data
            //Ext Addr[23:16], 
            instructionWord[0] = readResponseData[2];
            //High [15:8] and           
            instructionWord[1] = readResponseData[1];
            //Low [7:0] Address           
            instructionWord[2] = readResponseData[0];

            // Writing the chip's own word at ProgramMemStartAddress replaces whatever the image
            // had there. This keeps the reset-vector jump into the boot block that is already on
            // the chip. It also marks page 0 as non-empty, so page 0 is always written.
            retStatus = m_ProgramMemPages[0].InsertData(m_PicDeviceInfo, m_PicDeviceInfo.ProgramMemStartAddress, instructionWord);
            if (retStatus == EStatus.SUCCESS)
            {
                // Populate the pages in the Program Memory that have valid data
                for (UInt32 pageMem = 0; pageMem < m_PicDeviceInfo.NumProgramMemPages; pageMem++)
                {
                    // Only pages that got data from the image, or the reset-vector insert above,
                    // are sent. Untouched pages are skipped and do not count toward progress.
                    if (m_ProgramMemPages[pageMem].IsEmpty == false)
                    {
                        CdbUpdateMgr.Log(String.Format("Downloading PIC PM page {0}", pageMem), new Dictionary<String, Object>(){
                            {"Address :", m_ProgramMemPages[pageMem].StartAddress}
                        }, System.Diagnostics.TraceEventType.Information, EVerbosity.MESSAGE_DATA_LOG);

                        retStatus = WritePm(m_ProgramMemPages[pageMem].StartAddress, m_ProgramMemPages[pageMem].PageData);

                        // Just a fail safe- should not happen
                        // No need to restart if it fails here since it is used only for the first program
                        // memory page, the one presented in application, should multiple pages have data.

                        if (retStatus != EStatus.SUCCESS)
                        {
                            break;
                        }

                        // Progress adds a full page per page written. This matches
                        // ExtractPageData, which counts a program page once when it first gets
                        // data.
                        m_TotalBytesDownloaded += m_PicDeviceInfo.ProgramMemPageSize;
                        OnPageDownloadEvent(null);
                    }
                }

                if (retStatus == EStatus.SUCCESS)
                {
                    // Populate the page of the Configuration Words that have valid data
                    for (UInt32 cmEntry = 0; cmEntry < m_PicDeviceInfo.NumConfigWords; cmEntry++)
                    {
                        if (m_ConfigWords[cmEntry].IsEmpty) continue;
                        CdbUpdateMgr.Log(String.Format("Downloading PIC CM word {0}", cmEntry), new Dictionary<String, Object>() {
                            {"Address :", m_ConfigWords[cmEntry].StartAddress},
                        }, System.Diagnostics.TraceEventType.Information, EVerbosity.MESSAGE_DATA_LOG);

                        retStatus = WriteCm(m_ConfigWords[cmEntry].StartAddress, m_ConfigWords[cmEntry].PageData);

                        // Just a fail safe - should not happen
                        // No need to restart here since it is used only for the last high address configuration words
                        if (retStatus != EStatus.SUCCESS)
                        {
                            break;
                        }

                        // Progress is added per configuration word written, using ConfigWordSize.
                        m_TotalBytesDownloaded += (UInt32)m_PicDeviceInfo.ConfigWordSize;
                        OnPageDownloadEvent(null);
                    }
                }
            }

            return retStatus;
        }

        /// <summary>
        /// Parses a specified number of data bytes from the data stream and populates that data
        /// to the appropriate location(according to the address) in the Program Memory 
        /// and Configuration words arrays
        /// </summary>
        /// <param name="address">address where the data bytes are to be stored in PIC memory</param>
        /// <param name="numBytes">number of bytes to be populated in PIC memory</param>
        /// <param name="dataStream">data byte stream in hex form</param>
        /// <returns>EStatus.SUCCESS if data bytes are populated successfully; EStatus enum error code otherwise</returns>
        private EStatus ExtractPageData(UInt32 address, Byte numBytes, String dataStream)
        {
            // One buffer is reused for every instruction. This relies on InsertData copying the
            // bytes into the page at once and not keeping the array.
            Byte[] data = new Byte[m_PicDeviceInfo.PicInstSizeByte];
            // If numBytes is 0 the loop never runs, and the record comes back as
            // PIC_HEX_FILE_INCOMPLETE, which stops parsing.
            EStatus retStatus = EStatus.INVALID_DATA_IN_HEX_FILE;

            // Intel-hex data for the PIC holds four bytes per instruction. The loop steps by 4 and
            // keeps only the first three. For example, "563412 00" yields 0x56 0x34 0x12, and the
            // fourth byte is dropped.
            for (Byte curByte = 0; curByte < numBytes; curByte += 4)
            {
                data[0] = Convert.ToByte(dataStream.Substring(curByte * 2, 2), 16);
                data[1] = Convert.ToByte(dataStream.Substring((curByte + 1) * 2, 2), 16);
                data[2] = Convert.ToByte(dataStream.Substring((curByte + 2) * 2, 2), 16);

                // Addresses below ConfigMemStartAddress are treated as program memory, and
                // everything from that address up as configuration memory.
                if (address < m_PicDeviceInfo.ConfigMemStartAddress)
                {
                    // Page index = (address - ProgramMemStartAddress) / (NumInstProgramMemPage *
                    // PicInstSizeWords). If the address lies below the program start, the unsigned
                    // subtraction wraps to a very large number. That fails the range test below
                    // and is not indexed.
                    UInt32 pageNum = (address - m_PicDeviceInfo.ProgramMemStartAddress) /
                        (UInt32)(m_PicDeviceInfo.NumInstProgramMemPage * m_PicDeviceInfo.PicInstSizeWords);

                    if (pageNum >= (UInt32)m_PicDeviceInfo.NumProgramMemPages)
                    {
                        // Address is not in the Program Memory range
                        retStatus = EStatus.PAGE_NUM_GREATER_THAN_AVILABEL_PAGES;
                    }
                    else
                    {
                        // The total is counted only when a page first becomes non-empty, so many
                        // records landing in the same page add its size only once.
                        if (m_ProgramMemPages[pageNum].IsEmpty)
                        {
                            m_TotalBytesToDownload += (UInt32)m_PicDeviceInfo.ProgramMemPageSize;
                        }
                        retStatus = m_ProgramMemPages[pageNum].InsertData(m_PicDeviceInfo, address, data);
                    }
                }
                else
                {
                    UInt32 configpageNum = (address - m_PicDeviceInfo.ConfigMemStartAddress) /
                        (UInt32)(m_PicDeviceInfo.NumInstConfigPage * m_PicDeviceInfo.PicInstSizeWords);

                    if (configpageNum >= (UInt32)m_PicDeviceInfo.NumConfigWords)
                    {
                        // Address is not in the Configuration Memory range
                        retStatus = EStatus.PAGE_NUM_GREATER_THAN_AVILABEL_PAGES;
                    }
                    else
                    {
                        // Unlike program pages, a configuration entry adds PicInstSizeByte on
                        // every insert, even when the same word is written again.
                        m_TotalBytesToDownload += m_PicDeviceInfo.PicInstSizeByte;
                        retStatus = m_ConfigWords[configpageNum].InsertData(m_PicDeviceInfo, address, data);
                    }
                }

                if (retStatus != EStatus.SUCCESS)
                {
                    CdbUpdateMgr.Log("Error while extracting page data", new Dictionary<String, Object>() {
                        {"Status :",retStatus},
                        {"Count :",curByte},
                        {"Address :",address},
                        {"data :",BitConverter.ToString(data)}
                    }, System.Diagnostics.TraceEventType.Information, EVerbosity.MINOR_STEP_LOG);
                    break;
                }

                // Get to the next valid PIC address in current line
                address += m_PicDeviceInfo.PicInstSizeWords;
            }

            return retStatus;
        }

        /// <summary>
        /// Reads a PIC program memory word(24 bits)
        /// </summary>
        /// <param name="address">program memory address to be read</param>
        /// <param name="pageData">read program memory word(2 Instructions - 24 bits - 6 Bytes)</param>
        /// <returns>EStatus.SUCCESS if the specified program memory is read successfully; EStatus enum error code otherwise</returns>
        private EStatus ReadPm(UInt32 address, ref Byte[] pageData)
        {
            // Only the low three bytes of the little-endian UInt32 are sent (Length - 1 = 3). For
            // example, 0x012345 goes on the wire as 0x45 0x23 0x01, and bits above 23 are dropped.
            Byte[] addressByte = BitConverter.GetBytes(address);
            // The length field is the 16-bit payload size, sent low byte first. Here it is 3, for
            // the address alone.
            Byte[] lengthByte = BitConverter.GetBytes(PIC_ADDRESS_SIZE);

            // Read frame: five header bytes, three address bytes and one checksum byte, nine bytes
            // in total.
            Byte[] requestMsg = new Byte[PIC_BBLK_REQ_SIZE + PIC_ADDRESS_SIZE];
            Int32 count = 0;

            requestMsg[count++] = FRAME_CONTROL;
            requestMsg[count++] = ADDRESS;
            requestMsg[count++] = (Byte)Command.READ_PM;
            requestMsg[count++] = lengthByte[0];
            requestMsg[count++] = lengthByte[1];
            Array.Copy(addressByte, 0, requestMsg, count, (addressByte.Length - sizeof(Byte)));
            count += (addressByte.Length - sizeof(Byte));

            Byte checksum = requestMsg.Aggregate<Byte, Byte>(0, (current, dataByte) => (Byte)(current ^ dataByte));
            requestMsg[count] = checksum;

            count = 0;
            CdbUpdateMgr.Log("Reading PM page", new Dictionary<String, Object>(){
                {"Address :", address},
            }, System.Diagnostics.TraceEventType.Information, EVerbosity.MESSAGE_DATA_LOG);
            //Try sending request 3 sec no response exit
            while (count < PicDeviceConfig.READ_PAGE_MEM_TIMEOUT_MS)
            {
                if (m_PhysicalPort.SendData(requestMsg))
                {
                    break; //header transmitted
                }
                else
                {
                    return EStatus.ERR_TX_REQ; //Header transmission failed
                }
            }

            // The count goes up by 50 only after an empty receive, so the limit is 60 empty polls.
            // This is treated as 3000 ms only if each RcvData poll takes about 50 ms.
            while (count < PicDeviceConfig.READ_PAGE_MEM_TIMEOUT_MS) //Wait for 3 Seconds for High End PIC devices.
            {
                if (m_PhysicalPort.RcvData(ref pageData) != 0)
                {
                    CdbUpdateMgr.Log("PM Page successfully read", new Dictionary<String, Object>() {
                        {"Read time :",count},
                    }, System.Diagnostics.TraceEventType.Information, EVerbosity.MINOR_STEP_LOG);
                    return EStatus.SUCCESS; //Received header as reqd
                }
                else
                {
                    // Abort is checked only while waiting for the reply. It resets the chip before
                    // returning, so the boot loader is not left mid-operation.
                    if (m_AbortDownload == true)
                    {
                        RestartProcessor();
                        return EStatus.DOWNLOAD_ABORT_BY_USER;
                    }
                    count += 50; //50 ms each time more clock stretches
                }
            }
            return EStatus.PIC_PROGRAM_PAGE_MEM_READ_TIMEOUT; //Didn’t get the Header response
        }

        /// <summary>
        /// Writes the data to a PIC program memory word
        /// </summary>
        /// <param name="address">address where the data are to be stored in PIC memory</param>
        /// <param name="pageData">data bytes to be written in the specified PIC memory</param>
        /// <returns>EStatus.SUCCESS if memory is successfully written; EStatus enum error code otherwise</returns>
        private EStatus WritePm(UInt32 address, Byte[] pageData)
        {
            Byte[] addressByte = BitConverter.GetBytes(address);
            Byte[] dummyByte = new Byte[MAX_RSP_MESSAGE_SIZE];
            // Write frame: five header bytes, three address bytes, the page data and one checksum
            // byte.
            Byte[] requestMsg = new Byte[PIC_BBLK_REQ_SIZE + PIC_ADDRESS_SIZE + pageData.Length];
            // The length field counts the address plus the data. For example, a 6-byte page gives
            // 3 + 6 = 9, sent as 0x09 0x00.
            Byte[] requestMsgNBytes = BitConverter.GetBytes(PIC_ADDRESS_SIZE + pageData.Length);

            Int32 count = 0;

            requestMsg[count++] = FRAME_CONTROL;
            requestMsg[count++] = ADDRESS;
            requestMsg[count++] = (Byte)Command.WRITE_PM;
            requestMsg[count++] = requestMsgNBytes[0];
            requestMsg[count++] = requestMsgNBytes[1];
            Array.Copy(addressByte, 0, requestMsg, count, (addressByte.Length - sizeof(Byte)));
            count += (addressByte.Length - sizeof(Byte));
            Array.Copy(pageData, 0, requestMsg, count, pageData.Length);
            count += pageData.Length;

            Byte checksum = requestMsg.Aggregate<Byte, Byte>(0, (current, dataByte) => (Byte)(current ^ dataByte));
            requestMsg[count] = checksum; //Attach the checksum

            count = 0;
            CdbUpdateMgr.Log("Writing PM page", new Dictionary<String, Object>(){
                {"Address :", address},
            }, System.Diagnostics.TraceEventType.Information, EVerbosity.MESSAGE_DATA_LOG);

            //msg transmit - ok msg recv from device like 01h if not ok timeout
            while (count < PicDeviceConfig.WRITE_PAGE_MEM_TIMEOUT_MS)
            {
                if (m_PhysicalPort.SendData(requestMsg))
                {
                    break; //header transmitted
                }
                else
                {
                    return EStatus.ERR_TX_REQ; //Header transmission failed
                }
            }

            while (count < PicDeviceConfig.WRITE_PAGE_MEM_TIMEOUT_MS)
            {
                if (m_PhysicalPort.RcvData(ref dummyByte) != 0)
                {
                    // Only the first reply byte is checked. ACK succeeds and NACK fails at once,
                    // while any other byte is logged and the loop keeps waiting.
                    if (dummyByte[0] == (Byte)Command.ACK)
                    {
                        CdbUpdateMgr.Log("PM Page successfully written", new Dictionary<String, Object>() {
                        {"Write time :",count},
                    }, System.Diagnostics.TraceEventType.Information, EVerbosity.MINOR_STEP_LOG);
                        return EStatus.SUCCESS; //Received header as reqd
                    }
                    else if (dummyByte[0] == (Byte)Command.NACK)
                    {
                        return EStatus.RECEIVED_NEGATIVE_ACK; //NAK Resp recieved.
                    }
                    else
                    {
                        CdbUpdateMgr.Log("Invalid response to write PM request", new Dictionary<String, Object>() {
                        {"Response :", BitConverter.ToString(dummyByte)}
                    }, System.Diagnostics.TraceEventType.Error, EVerbosity.MINOR_STEP_LOG);
                    }
                }
                // Unlike ReadPm, abort is checked after every poll here, including after an
                // invalid reply.
                if (m_AbortDownload == true)
                {
                    RestartProcessor();
                    return EStatus.DOWNLOAD_ABORT_BY_USER;
                }
                count += 50; //50ms each time more clock stretches
            }
            return EStatus.PIC_PROGRAM_PAGE_MEM_WRITE_TIMEOUT; //Didn’t get the Header response
        }

        /// <summary>
        /// Writes the data to PIC configuration words
        /// </summary>
        /// <param name="address">address where the data are to be stored in PIC memory</param>
        /// <param name="configData">configuration bits data to be written in the specified PIC memory(2 Instructions 24 bits- 6 Bytes)</param>
        /// <returns>EStatus.SUCCESS if configuration bits are successfully written; EStatus enum error code otherwise</returns>
        private EStatus WriteCm(UInt32 address, Byte[] configData)
        {
            Byte[] addressByte = BitConverter.GetBytes(address);
            Byte[] dummyByte = new Byte[MAX_RSP_MESSAGE_SIZE];
            Byte[] requestMsg = new Byte[PIC_BBLK_REQ_SIZE + PIC_ADDRESS_SIZE + configData.Length];
            Byte[] requestMsgNBytes = BitConverter.GetBytes(PIC_ADDRESS_SIZE + configData.Length);

            Int32 count = 0;

            requestMsg[count++] = FRAME_CONTROL;
            requestMsg[count++] = ADDRESS;
            requestMsg[count++] = (Byte)Command.WRITE_CM;
            requestMsg[count++] = requestMsgNBytes[0];
            requestMsg[count++] = requestMsgNBytes[1];
            Array.Copy(addressByte, 0, requestMsg, count, (addressByte.Length - sizeof(Byte)));
            count += (addressByte.Length - sizeof(Byte));
            Array.Copy(configData, 0, requestMsg, count, configData.Length);
            count += configData.Length;

            Byte checksum = requestMsg.Aggregate<Byte, Byte>(0, (current, dataByte) => (Byte)(current ^ dataByte));
            requestMsg[count] = checksum; //Attach the checksum

            count = 0;
            CdbUpdateMgr.Log("Writing CM word", new Dictionary<String, Object>() {
                {"Address :", address},
            }, System.Diagnostics.TraceEventType.Information, EVerbosity.MESSAGE_DATA_LOG);

            while (count < PicDeviceConfig.WRITE_CONFIG_MEM_TIMEOUT_MS)
            {
                if (m_PhysicalPort.SendData(requestMsg))
                {
                    break; //header transmitted
                }
                else
                {
                    return EStatus.ERR_TX_REQ; //Header transmission failed
                }
            }

            while (count < PicDeviceConfig.WRITE_CONFIG_MEM_TIMEOUT_MS)
            {
                if (m_PhysicalPort.RcvData(ref dummyByte) != 0)
                {
                    // Unlike WritePm, a NACK is not treated as a failure. It is logged as an
                    // invalid reply and the wait goes on until ACK, abort or time-out.
                    if (dummyByte[0] == (Byte)Command.ACK)
                    {
                        CdbUpdateMgr.Log("CM word successfully written", new Dictionary<String, Object>() {
                        {"Write time :",count},
                    }, System.Diagnostics.TraceEventType.Information, EVerbosity.MINOR_STEP_LOG);
                        return EStatus.SUCCESS; //Received header as reqd
                    }
                    else
                    {
                        CdbUpdateMgr.Log("Invalid response to write CM request", new Dictionary<String, Object>() {
                        {"Response :", BitConverter.ToString(dummyByte)}
                    }, System.Diagnostics.TraceEventType.Error, EVerbosity.MINOR_STEP_LOG);
                    }
                }

                if (m_AbortDownload == true)
                {
                    RestartProcessor();
                    return EStatus.DOWNLOAD_ABORT_BY_USER;
                }
                count += 50; //50ms each time more clock stretches
            }
            return EStatus.PIC_CONFIG_MEM_WRITE_TIMEOUT; //Didn’t get the Header response
        }

        /// <summary>
        /// Restart PIC
        /// </summary>
        /// <returns>EStatus.SUCCESS if PIC is restarted. EStatus.ERR_TX_REQ error code otherwise</returns>
        private EStatus RestartProcessor()
        {
            // Reset carries no payload and no reply is read. Success only means that SendData
            // reported the frame as sent.
            Byte[] requestMsg = new Byte[PIC_BBLK_REQ_SIZE];
            Int32 count = 0;

            requestMsg[count++] = FRAME_CONTROL;
            requestMsg[count++] = ADDRESS;
            requestMsg[count++] = (Byte)Command.RESET;
            requestMsg[count++] = 0x00; //No Data
            requestMsg[count++] = 0x00;

            Byte checksum = requestMsg.Aggregate<Byte, Byte>(0, (current, dataByte) => (Byte)(current ^ dataByte));
            requestMsg[count] = checksum; //Attach the checksum
            CdbUpdateMgr.Log("Restarting PIC processor", null, System.Diagnostics.TraceEventType.Information, EVerbosity.MESSAGE_DATA_LOG);

            // The chip's reply to the reset is not awaited, so a caller that reuses the port right
            // after this may still receive one.
            if (m_PhysicalPort.SendData(requestMsg))
            {
                return EStatus.SUCCESS; //header transmission success
            }
            else
            {
                return EStatus.ERR_TX_REQ;
            }
        }

        /// <summary>
        /// Handler to notify listeners of PIC page download event
        /// </summary>
        /// <param name="evArgs">event-related information</param>
        private void OnPageDownloadEvent(EventArgs evArgs)
        {
            CdbUpdateMgr.Log("Sending PIC page download event", null, System.Diagnostics.TraceEventType.Information, EVerbosity.MESSAGE_DATA_LOG);
            // The handler is copied to a local first, so a listener unsubscribing between the null
            // check and the call cannot cause a null invocation.
            EventHandler evCalculateDownloadProgress = EvCalculateDownloadProgress;
            if (evCalculateDownloadProgress != null) evCalculateDownloadProgress(this, evArgs);
        }

        public event EventHandler EvCalculateDownloadProgress;
    }

    // Each page has a start address and page memory type - along with the size of memory required
    // Each page is constructed to have a size equal to the PIC's program memory page size
    // Data is populated into the appropriate page, based on the address - for both program memory and configuration words
    // Pages with valid data (checked based on the IsEmpty variable) are considered when downloading to PIC flash
    public enum PageMemoryType : byte
    {
        PROGRAM = 0,
        CONFIGURATION = 1
    }

    public enum PicFamily : byte
    {
        DS_PIC30_F = 0,
        DS_PIC33_F = 1,
        PIC24_H = 2,
        PIC24_F = 3
    }

    class PicPageMem
    {
        private readonly UInt32 m_StartAddress;
        private Boolean m_bIsEmpty;
        private readonly PageMemoryType m_MemType;
        private readonly Byte[] m_Data;

        /// <summary>
        /// Pages start filled with 0xFF, the value of erased flash. Any part of a page the image
        /// does not fill is written as erased.
        /// </summary>
        private const byte FLASH_VALUE_WHEN_ERASED = 0xFF;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="startAddress">start address of the specified page memory type</param>
        /// <param name="memType">type of memory - program memory or configuration memory</param>
        /// <param name="dataLength">page memory size</param>
        public PicPageMem(UInt32 startAddress, PageMemoryType memType, UInt32 dataLength)
        {
            m_StartAddress = startAddress;
            m_bIsEmpty = true;
            m_MemType = memType;
            m_Data = new Byte[dataLength];

            for (UInt32 i = 0; i < m_Data.Length; i++)
            {
                m_Data[i] = FLASH_VALUE_WHEN_ERASED;
            }
        }

        /// <summary>
        /// Populates the data into the specified address of program/configuration memory
        /// </summary>
        /// <param name="devInfo">PIC device information</param>
        /// <param name="address">address where the data is to be populated</param>
        /// <param name="data">data bytes to be populated</param>
        /// <returns>
        /// EStatus.ADDRESS_IS_LESS_THAN_PAGE_MEM_ADDRESS - if specified address is below the page start address
        /// EStatus.ADDRESS_IS_GREATER_THAN_PAGE_MEM_ADDRESS - if specified address is beyond the page
        /// EStatus.SUCCESS - if data populated successfully
        /// </returns>
        public EStatus InsertData(PicDeviceInfo devInfo, UInt32 address, Byte[] data)
        {
            if (address < m_StartAddress)
            {
                return EStatus.ADDRESS_IS_LESS_THAN_PAGE_MEM_ADDRESS;
            }

            if (m_MemType == PageMemoryType.PROGRAM)
            {
                // A program page covers NumInstProgramMemPage * PicInstSizeWords address units. A
                // configuration entry covers a single instruction, PicInstSizeWords units.
                if (address >= (m_StartAddress + ((UInt32)devInfo.NumInstProgramMemPage * devInfo.PicInstSizeWords)))
                {
                    return EStatus.ADDRESS_IS_GREATER_THAN_PAGE_MEM_ADDRESS;
                }
            }
            else if (m_MemType == PageMemoryType.CONFIGURATION)
            {
                if (address >= (m_StartAddress + devInfo.PicInstSizeWords))
                {
                    return EStatus.ADDRESS_IS_GREATER_THAN_PAGE_MEM_ADDRESS;
                }
            }

            // The page is marked non-empty before the copy. If CopyTo throws because the data
            // overruns the buffer, the flag stays set.
            m_bIsEmpty = false;

            if (m_MemType == PageMemoryType.PROGRAM)
            {
                // The word offset is turned into a byte offset. For example, start + 4 with 2
                // words and 3 bytes per instruction gives 4 / 2 * 3 = 6.
                data.CopyTo(m_Data, (int)(address - m_StartAddress) / devInfo.PicInstSizeWords * devInfo.PicInstSizeByte);
            }
            else
            {
                // Configuration data is placed at the raw address difference, not scaled like
                // program data.
                data.CopyTo(m_Data, (int)(address - m_StartAddress));
            }

            return EStatus.SUCCESS;
        }

        public Boolean IsEmpty
        {
            get { return m_bIsEmpty; }
        }

        public UInt32 StartAddress
        {
            get { return m_StartAddress; }
        }

        public Byte[] PageData
        {
            get { return m_Data; }
        }
    }
}
