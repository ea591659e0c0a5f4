/*
 * Fixed timeouts and memory-layout constants for the dsPIC33 family and the one supported device,
 * which PicDeviceInfo combines to size program and configuration memory.
 */
using System;

namespace Velledex.ChipsetServices.CdbUpdate.Implementation
{
    /// <summary>
    /// Internal class containing configuration information of PIC33 device
    /// </summary>
    internal class PicDeviceConfig
    {
        // Common PIC33F function device specific parameters
        public const uint READ_ID_TIMEOUT_MS = 5000;
        public const uint READ_PAGE_MEM_TIMEOUT_MS = 3000;
        public const uint WRITE_PAGE_MEM_TIMEOUT_MS = 3000;
        public const uint WRITE_CONFIG_MEM_TIMEOUT_MS = 3000;

        // PIC33FJ64GP804 specific parameters
        public const UInt16 PIC33_FJ64_GP804_DEVICE_ID = 0x061F;
        public const byte PIC33_FJ64_GP804_PROCESSOR_ID = 0x03;
        /// <summary>
        /// 0x010000 is 65536 bytes, which PicDeviceInfo divides by the page size to count pages.
        /// </summary>
        public const UInt32 PIC33_FJ64_GP804_FLASH_SIZE = 0x010000;  // 64K bytes
        public const UInt32 PIC33_PROGRAM_MEM_START_ADDRESS = 0x0000;
        public const byte PIC33_NUM_INSTRUCTION_ROW = 8;
        /// <summary>
        /// This gives 8 x 8 = 64 rows per page. PicDeviceInfo multiplies it again by 8 instructions
        /// per row to get 512 instructions per page.
        /// </summary>
        public const byte PIC33_NUM_ROW_PROGRAM_MEM_PAGE = PIC33_NUM_INSTRUCTION_ROW * PIC33_NUM_INSTRUCTION_ROW;
        public const byte PIC33_INSTRUCTION_SIZE_BYTES = 3;
        public const byte PIC33_INSTRUCTION_SIZE_WORDS = 2;
        public const UInt32 PIC33_CONFIG_MEM_START_ADDRESS = 0xF80000;
        public const UInt16 PIC33_NUM_INSTRUCTION_CONFIG_WORD = 1;
        public const UInt16 PIC33_NUM_CONFIG_WORDS = 8;
    }
}
