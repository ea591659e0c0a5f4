/*
 * Status codes are uint values where zero means success and each failure sits in a hundred-wide
 * block by its source: 0 to 99 driver, 100 to 199 physical port, 200 to 299 Hornet device, and 300
 * to 399 PIC device. Every member has an explicit value, so reordering members leaves the numbers
 * unchanged. A code's block follows from its hundreds digit; for example, 219 / 100 = 2 places it
 * in the Hornet block.
 */
namespace Velledex.ChipsetServices.CdbUpdate.Interfaces
{
    public enum EStatus : uint
    {
        //
        // Range 0 to 99 is driver error
        //
        SUCCESS = 0,
        /// <summary>
        /// FAILED and every code after it fall in the driver block below 100.
        /// </summary>
        FAILED = 1,
        DOWNLOAD_ABORT_BY_USER = 2,
        UNABLE_TO_OPEN_IMAGE_FILE = 3,
        INVALID_IMAGE_FILE_FORMATE = 4,
        INVALID_IMAGE_FILE_SIZE = 5, 
        /// <summary>
        /// This is the last driver code, so 7 to 99 are still free for new driver errors.
        /// </summary>
        WRONG_BBLK_VERSION = 6,

        //
        // Range 100 to 199 is physical port init, transmit, receive failure error
        //
        PHYSICAL_PORT_NOT_OPEN = 100,
        /// <summary>
        /// Port codes 101 to 104 cover transmit and receive timeouts and errors, which leaves 105
        /// to 199 unassigned.
        /// </summary>
        TX_REQ_TIMEOUT = 101,
        RX_REQ_TIMEOUT = 102,
        ERR_TX_REQ = 103,
        ERR_RX_REQ = 104,
        
        //
        // Range 200-299 is Hornet Device Error
        //
        HORNET_DEVICE_POLLING_TIMEOUT = 200,
        /// <summary>
        /// Hornet codes 200 to 204 cover addressing, identification and abort, and the download
        /// codes from 205 continue in this same hundred block.
        /// </summary>
        UNABLE_TO_SET_HORNET_DEVICE_ADDRESS = 201,
        UNABLE_TO_READ_HORNET_DEVICE_ID = 202,
        UNABLE_TO_READ_HORNET_PROM_ID = 203,
        UNABLE_TO_ABORT_HORNET_FLASH_DOWNLOAD = 204,

        //
        //  Here are the hornet download error codes
        //
        // Start Flash Download Init Error
        HORNET_FLASH_INIT_DOWNLOAD_TOO_BIG                              = 205,
        /// <summary>
        /// Flash init errors fill 205 to 213 and close with their timeout at 213.
        /// </summary>
        HORNET_FLASH_INIT_DOWNLOAD_INVALID_SECTOR                       = 206,
        HORNET_FLASH_INIT_DOWNLOAD_IS_WRITE_PROTECTED                   = 207,
        HORNET_FLASH_INIT_DOWNLOAD_ALREADY_ACTIVE                       = 208,
        HORNET_FLASH_INIT_DOWNLOAD_BAD_DOMAIN_NUM                       = 209,
        HORNET_FLASH_INIT_DOWNLOAD_TOO_MANY_DOMAINS                     = 210,
        HORNET_FLASH_INIT_DOWNLOAD_BOOT_BLK_MISMATCH                    = 211,
        HORNET_FLASH_INIT_DOWNLOAD_INVALID_STATUS                       = 212,
        HORNET_FLASH_INIT_DOWNLOAD_TIMEOUT                              = 213,

        // Flash Download Error
        HORNET_FLASH_DOWNLOAD_WRITE_FAILED                              = 214,
        /// <summary>
        /// Download errors 214 to 219 follow straight on and again end with a timeout.
        /// </summary>
        HORNET_FLASH_DOWNLOAD_INVALID_SECTOR                            = 215,
        HORNET_FLASH_DOWNLOAD_NOT_INITIATED                             = 216,
        HORNET_FLASH_DOWNLOAD_INVALID_MESSAGE                           = 217,
        HORNET_FLASH_DOWNLOAD_INTERNAL_PROGRAM_ERROR                    = 218,
        HORNET_FLASH_DOWNLOAD_TIMEOUT                                   = 219,

        // Terminate Download Error
        HORNET_FLASH_TERMINATE_DOWNLOAD_PACKET_NOT_RECEIVED             = 220,
        /// <summary>
        /// Terminate errors 220 to 227 finish the Hornet codes, so init, download and terminate
        /// each end in a timeout code, and 228 to 299 stay free.
        /// </summary>
        HORNET_FLASH_TERMINATE_DOWNLOAD_PACKET_FAILED_DURING_WRITE      = 221,
        HORNET_FLASH_TERMINATE_DOWNLOAD_DOWNLOAD_NOT_ACTIVE             = 222,
        HORNET_FLASH_TERMINATE_DOWNLOAD_CHECKSUM_MISMATCH               = 223,
        HORNET_FLASH_TERMINATE_DOWNLOAD_CANNOT_WRITE_PEROM_DIRECTORY    = 224,
        HORNET_FLASH_TERMINATE_DOWNLOAD_INTERNAL_PROGRAM_ERROR          = 225,
        HORNET_FLASH_TERMINATE_DOWNLOAD_NO_ACK                          = 226,
        HORNET_FLASH_TERMINATE_DOWNLOAD_TIMEOUT                         = 227,

        //
        // Range 300-399 is PIC Device Error
        //
       
        RECEIVED_NEGATIVE_ACK                       = 300,
        /// <summary>
        /// PIC codes start at 300, so 306, for example, falls in 300 to 399 and is a PIC device
        /// error.
        /// </summary>
        UNABLE_TO_READ_PIC_DEVICE_ID                = 301,
        WRONG_PIC_DEVICE_ID                         = 302,
        PIC_BBLK_SW_REV_NOT_SUPPORTED               = 303,
        /// <summary>
        /// 304 and 305 pair up as the lower and upper page memory address bounds.
        /// </summary>
        ADDRESS_IS_LESS_THAN_PAGE_MEM_ADDRESS       = 304,
        ADDRESS_IS_GREATER_THAN_PAGE_MEM_ADDRESS    = 305,
        INVALID_DATA_IN_HEX_FILE                    = 306,
        INVALID_RECORD_TYPE_IN_HEX_FILE             = 307,
        PAGE_NUM_GREATER_THAN_AVILABEL_PAGES        = 308,
        /// <summary>
        /// 309 to 311 are the PIC timeouts, and 311 is the highest value, so the enum spans 0 to
        /// 311.
        /// </summary>
        PIC_PROGRAM_PAGE_MEM_READ_TIMEOUT           = 309,
        PIC_PROGRAM_PAGE_MEM_WRITE_TIMEOUT          = 310,
        PIC_CONFIG_MEM_WRITE_TIMEOUT                = 311
    }
}
