/*
 * Holds the identification bytes reported by a Hornet device and derives flash layout values from
 * its flash manufacturer id. The size and address properties work the same way: an Atmel id
 * selects the Atmel constants, and every other id selects the shared Numonyx constants, including
 * AMD, Micron, ST and unrecognised ids. BinImageData uses the manufacturer id and revision bytes
 * to gate extraction and place the image.
 */
namespace Velledex.ChipsetServices.CdbUpdate.Implementation
{
    class HornetDeviceInfo
    {

        public byte m_DeviceAddress;
        public byte m_SoftwareRevMajor;
        public byte m_SoftwareRevMinor;
        public byte m_SystemRam;
        public byte m_OtherRam;
        public byte m_SystemRom;
        public byte m_SystemEProm;
        public byte m_SystemClock;
        public byte m_SystemBusWidth;
        public byte m_SystemRomMfgId;
        public byte m_SystemRomPartId1;
        public byte m_SystemRomPartId2;
        public byte m_SystemRomPartId3;
        public byte m_SystemRomLockStatus;

        /// <summary>
        /// Gives the largest image, in bytes, that the application area accepts: 0xE0000 for Atmel
        /// and 0x180000 otherwise.
        /// </summary>
        public uint SystemApplicationSize
        {
            get
            {
                switch( m_SystemRomMfgId )
                {
                    case HornetDeviceConfig.FLASH_MFG_ATMEL:
                        return HornetDeviceConfig.APPLICATION_SIZE_HORNET_ATMEL_FLASH;
                    // Putting default with the named non-Atmel ids means an unknown manufacturer
                    // is treated as Numonyx-layout flash.
                    default:
                    case HornetDeviceConfig.FLASH_MFG_AMD:
                    case HornetDeviceConfig.FLASH_MFG_MICRON:
                    case HornetDeviceConfig.FLASH_MFG_ST:
                        return HornetDeviceConfig.APPLICATION_SIZE_HORNET_NUMONYX_FLASH;
                }
            }
        }

        /// <summary>
        /// Gives the address where an image is placed, and BinImageData uses it as the image start.
        /// </summary>
        public uint LowApplicationStartAddress
        {
            get
            {
                switch( m_SystemRomMfgId )
                {
                    case HornetDeviceConfig.FLASH_MFG_ATMEL:
                        return HornetDeviceConfig.LOW_IMAGE_ADDRESS_HORNET_ATMEL_FLASH;
                    default:
                    case HornetDeviceConfig.FLASH_MFG_AMD:
                    case HornetDeviceConfig.FLASH_MFG_MICRON:
                    case HornetDeviceConfig.FLASH_MFG_ST:
                        return HornetDeviceConfig.LOW_IMAGE_ADDRESS_HORNET_NUMONYX_FLASH;
                }
            }
        }

        public uint HighApplicationStartAddress
        {
            get
            {
                switch( m_SystemRomMfgId )
                {
                    case HornetDeviceConfig.FLASH_MFG_ATMEL:
                        return HornetDeviceConfig.HIGH_IMAGE_ADDRESS_HORNET_ATMEL_FLASH;
                    default:
                    case HornetDeviceConfig.FLASH_MFG_AMD:
                    case HornetDeviceConfig.FLASH_MFG_MICRON:
                    case HornetDeviceConfig.FLASH_MFG_ST:
                        return HornetDeviceConfig.HIGH_IMAGE_ADDRESS_HORNET_NUMONYX_FLASH;
                }
            }
        }

        /// <summary>
        /// Reports whether device data has been filled in, judged only by a nonzero major software
        /// revision, so a device that reports major revision 0 reads as uninitialized.
        /// </summary>
        public bool IsInitialized
        {
            get { return ( m_SoftwareRevMajor != 0 ) ? true : false; }
        }
    }
}
