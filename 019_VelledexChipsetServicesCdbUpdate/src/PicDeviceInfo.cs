/*
 * Turns the device ID held in m_DeviceId into the memory geometry of the part: where program and
 * configuration memory start, how many pages and configuration words there are, and how large each
 * instruction is. Each property switches on m_DeviceId and builds its value from PicDeviceConfig
 * constants. Nothing is cached, so results change as soon as the field is written. Only the
 * PIC33FJ64GP804 ID is recognised. For any other ID, including the 0 the field holds before it is
 * set, every size and address is 0 and the family is DS_PIC30_F.
 */
using System;

namespace Velledex.ChipsetServices.CdbUpdate.Implementation
{
    /// <summary>
    /// PIC33 device info
    /// </summary>
    internal class PicDeviceInfo
    {
        /// <summary>
        /// 16 bit device id
        /// </summary>
        public UInt16 m_DeviceId;
        /// <summary>
        /// Processor ID - Identification number of processor type
        /// </summary>
        public byte m_ProcessorId;
        /// <summary>
        /// Boot Block software revision number 
        /// </summary>
        public byte m_BblkSWRev;

        /// <summary>
        /// Program Memory Start Address
        /// </summary>
        public UInt32 ProgramMemStartAddress
        {
            get
            {
                // Zero is returned both for the supported device, whose program memory begins at
                // 0x0000, and for an unknown one, so this value alone cannot tell them apart.
                switch (m_DeviceId)
                {
                    case PicDeviceConfig.PIC33_FJ64_GP804_DEVICE_ID:
                        return PicDeviceConfig.PIC33_PROGRAM_MEM_START_ADDRESS;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// Number of program memory pages
        /// </summary>
        public UInt16 NumProgramMemPages
        {
            get
            {
                switch (m_DeviceId)
                {
                    case PicDeviceConfig.PIC33_FJ64_GP804_DEVICE_ID:
                        // Example: 65536 / 1536 = 42.67, which integer division truncates to 42
                        // pages covering 64512 bytes. The device check runs first, so an unknown
                        // ID returns 0 here without dividing by its zero page size.
                        return (UInt16) (PicDeviceConfig.PIC33_FJ64_GP804_FLASH_SIZE/ProgramMemPageSize);
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// Program memory page size in bytes
        /// </summary>
        public UInt16 ProgramMemPageSize
        {
            get
            {
                switch (m_DeviceId)
                {
                    case PicDeviceConfig.PIC33_FJ64_GP804_DEVICE_ID:
                        // 512 instructions x 3 bytes = 1536 bytes per page. This result and
                        // NumProgramMemPages chain through three properties, and each one checks
                        // the device ID again.
                        return (UInt16) (NumInstProgramMemPage*PicInstSizeByte);
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// Number of instruction in program memory page
        /// </summary>
        public UInt16 NumInstProgramMemPage
        {
            get
            {
                switch (m_DeviceId)
                {
                    case PicDeviceConfig.PIC33_FJ64_GP804_DEVICE_ID:
                        // 64 rows x 8 instructions per row = 512 instructions per page. Both
                        // operands are constants, so the int product of 512 converts to UInt16
                        // without a cast.
                        return PicDeviceConfig.PIC33_NUM_ROW_PROGRAM_MEM_PAGE*PicDeviceConfig.PIC33_NUM_INSTRUCTION_ROW;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// Number of bytes in pic instruction
        /// </summary>
        public byte PicInstSizeByte
        {
            get
            {
                switch (m_DeviceId)
                {
                    case PicDeviceConfig.PIC33_FJ64_GP804_DEVICE_ID:
                        // Three bytes per instruction feed the page-size arithmetic, while
                        // PicInstSizeWords counts the same instruction as 2 words.
                        return PicDeviceConfig.PIC33_INSTRUCTION_SIZE_BYTES;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// Number of words in pic instruction
        /// </summary>
        public byte PicInstSizeWords
        {
            get
            {
                switch (m_DeviceId)
                {
                    case PicDeviceConfig.PIC33_FJ64_GP804_DEVICE_ID:
                        return PicDeviceConfig.PIC33_INSTRUCTION_SIZE_WORDS;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// Configuration Memory Start Address
        /// </summary>
        public UInt32 ConfigMemStartAddress
        {
            get
            {
                switch (m_DeviceId)
                {
                    case PicDeviceConfig.PIC33_FJ64_GP804_DEVICE_ID:
                        return PicDeviceConfig.PIC33_CONFIG_MEM_START_ADDRESS;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// Number of Configuration word
        /// </summary>
        public UInt16 NumConfigWords
        {
            get
            {
                switch (m_DeviceId)
                {
                    case PicDeviceConfig.PIC33_FJ64_GP804_DEVICE_ID:
                        return PicDeviceConfig.PIC33_NUM_CONFIG_WORDS;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// Configuration word size in bytes
        /// </summary>
        public UInt16 ConfigWordSize
        {
            get
            {
                switch (m_DeviceId)
                {
                    case PicDeviceConfig.PIC33_FJ64_GP804_DEVICE_ID:
                        // Reuses the 3-byte instruction size, so each configuration word is sized
                        // as one instruction. With 8 words that is 24 bytes in total.
                        return PicDeviceConfig.PIC33_INSTRUCTION_SIZE_BYTES;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// Number of instruction in Configuration memory page
        /// </summary>
        public UInt16 NumInstConfigPage
        {
            get
            {
                switch (m_DeviceId)
                {
                    case PicDeviceConfig.PIC33_FJ64_GP804_DEVICE_ID:
                        // A configuration page holds one instruction, against 512 in a program
                        // page.
                        return PicDeviceConfig.PIC33_NUM_INSTRUCTION_CONFIG_WORD;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// PIC device family
        /// </summary>
        public PicFamily Family
        {
            get
            {
                switch (m_DeviceId)
                {
                    case PicDeviceConfig.PIC33_FJ64_GP804_DEVICE_ID:
                      return PicFamily.DS_PIC33_F;
                    default:
                      // Unlike every other property, an unknown ID does not map to zero but to
                      // DS_PIC30_F, so a family check returns a valid-looking value for an
                      // unrecognised device.
                      return PicFamily.DS_PIC30_F;
                }
            }
        }
    }
}
