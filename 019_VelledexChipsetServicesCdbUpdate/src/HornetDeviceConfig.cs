namespace Velledex.ChipsetServices.CdbUpdate.Implementation
{
    /// <summary>
    /// Timeouts, flash manufacturer ids, and per-flash sizes and addresses that HornetDeviceInfo
    /// selects from.
    /// </summary>
    class HornetDeviceConfig
    {

        /// <summary>
        /// Polling frame timeout
        /// </summary>
        public const uint POLLING_TIMEOUT_MS = 5000;

        /// <summary>
        /// Init download command timeout
        /// </summary>
        public const uint INIT_DOWNLOAD_TIMEOUT_MS = 90000;

        /// <summary>
        /// Install application command timeout
        /// </summary>
        public const uint INSTALL_APP_TIMEOUT_MS = 5000;

        /// <summary>
        /// Terminate download timeout
        /// </summary>
        public const uint TERMINATE_DOWNLOAD_TIMEOUT_MS = 65000;

        /// <summary>
        /// Atmel flash manufacturer id
        /// </summary>
        public const byte FLASH_MFG_ATMEL = 0x1F;

        /// <summary>
        /// Atmel flash Application Size (In Bytes)
        /// </summary>
        public const uint APPLICATION_SIZE_HORNET_ATMEL_FLASH = 0xE0000;

        /// <summary>
        /// Atmel flash High Image start address
        /// </summary>
        public const uint HIGH_IMAGE_ADDRESS_HORNET_ATMEL_FLASH = 0x10110000;
        
        /// <summary>
        /// Atmel flash Low Image start address
        /// </summary>
        public const uint LOW_IMAGE_ADDRESS_HORNET_ATMEL_FLASH = 0x10010000;

        /// <summary>
        /// ST flash manufacturer id
        /// </summary>
        public const byte FLASH_MFG_ST = 0x20;

        /// <summary>
        /// Micron Flash mfg id
        /// </summary>
        public const byte FLASH_MFG_MICRON = 0x89;

        /// <summary>
        /// Amd flash mfg id
        /// </summary>
        public const byte FLASH_MFG_AMD = 0x01;

        /// <summary>
        /// Numonyx flash Application Size (In Bytes)
        /// </summary>
        public const uint APPLICATION_SIZE_HORNET_NUMONYX_FLASH = 0x180000;

        /// <summary>
        /// Numonyx flash High Image start address
        /// </summary>
        public const uint HIGH_IMAGE_ADDRESS_HORNET_NUMONYX_FLASH = 0x10220000;

        /// <summary>
        /// Numonyx flash Low Image start address
        /// </summary>
        public const uint LOW_IMAGE_ADDRESS_HORNET_NUMONYX_FLASH = 0x10020000;

    }
}
