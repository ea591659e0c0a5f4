namespace Velledex.Dragon.Security
{
    /// <summary>
    /// Specifies the states of how an NFC communication ends.
    /// </summary>
    public enum NfcCommunicationStatus
    {
        /// <summary>
        /// Success.
        /// </summary>
        SUCCESS = 0,

        /// <summary>
        ///  Lower-level service call has failed.
        /// </summary>
        FAIL,

        /// <summary>
        /// PN532 not initialized.
        /// </summary>
        NOT_INITIALIZED,

        /// <summary>
        /// PN532 already initialized.
        /// </summary>
        ALREADY_INITIALIZED,

        /// <summary>
        /// Battery charge insufficient to support PN532/Tag.
        /// </summary>
        BATTERY_CHARGE_INSUFFICIENT,

        /// <summary>
        /// PN532 Configuration Error for SAM.
        /// </summary>
        SAM_CONFIG_ERROR,

        /// <summary>
        /// PN532 Configuration Error for Rx/Tx.
        /// </summary>
        RF_CONFIG_ERROR,

        /// <summary>
        /// I/F Error: RSP Code not matching the CMD Code.
        /// </summary>
        INVALID_CMD_RSP_CODE,

        /// <summary>
        /// I/F Error: Tag UID too long for the buffer.
        /// </summary>
        INVALID_TAG_UID_LEN,

        /// <summary>
        /// I/F Error: InDataExchange Status Error.
        /// </summary>
        INVALID_DATA_EXCHANGE_STATUS,

        /// <summary>
        /// Tag not present.
        /// </summary>
        NO_TAG_DETECTED,

        /// <summary>
        /// Tag Out-of-Range.
        /// </summary>
        TAG_OUT_OF_RANGE,

        /// <summary>
        /// Tag Memory: Page Address outside memory  boundaries.
        /// </summary>
        INVALID_PAGE_ADDRESS,

        /// <summary>
        /// Tag Memory: Write data length not a byte.
        /// </summary>
        INVALID_WRITE_DATA_LEN,

        /// <summary>
        /// Tag Memory: Error reading capability container.
        /// </summary>
        TAG_CC_READ_ERROR,

        /// <summary>
        /// Tag Memory: Write verification failed for a page.
        /// </summary>
        WRITE_VERIFY_FAILED,

        /// <summary>
        /// Kernel: SPI Device Open failed.
        /// </summary>
        SPI_OPEN_ERROR = 50,

        /// <summary>
        /// Kernel: Bus error in SPI communication.
        /// </summary>
        BUS_ERROR,

        /// <summary>
        /// Kernel: GPIO device open error.
        /// </summary>
        GPIO_ERROR,

        /// <summary>
        /// Kernel: GPIO Configuration error.
        /// </summary>
        GPIO_CFG_ERROR,

        /// <summary>
        /// Kernel: Failure to create NFC PN532 operation thread.
        /// </summary>
        THREAD_CREATE_ERROR,

        /// <summary>
        /// Kernel: Failure to start NFC PN532 worker thread.
        /// </summary>
        THREAD_START_ERROR,

        /// <summary>
        /// Kernel: The operation has timed out.
        /// </summary>
        TIMEOUT,

        /// <summary>
        /// lower-level service call has returned not supported.
        /// </summary>
        NOT_SUPPORTED,

        /// <summary>
        /// Kernel SPI error Count.
        /// </summary>
        NUMBER_OF_SPI_ERROR_CODES,

        /// <summary>
        /// I/F Error: ACK = NAK
        /// </summary>
        NEGATIVE_ACK = 100,

        /// <summary>
        /// I/F Error: Host to PN532 CMD/ACK sequence did not complete in 100ms
        /// </summary>
        UNKNOWN_ACK,

        /// <summary>
        /// I/F Error: Polling SR read timeout.
        /// </summary>
        TIMEOUT_POLLING_SR,

        /// <summary>
        /// Timeout waiting for ACK from the PN532
        /// </summary>
        TIMEOUT_ACK,

        /// <summary>
        /// Timeout waiting for RSP from the PN532
        /// </summary>
        TIMEOUT_RSP,

        /// <summary>
        /// RSP status = NAK --> As received from PN532.
        /// </summary>
        NEGATIVE_RSP,

        /// <summary>
        /// Command protocol error: Command length > 255 bytes
        /// </summary>
        COMMAND_ERROR,

        /// <summary>
        ///  ACK matches but didn't find the preamble from the PN532
        /// </summary>
        UNKNOWN_DATA_RCVD,

        /// <summary>
        /// Reponse Length checksum check failed
        /// </summary>
        RSP_LENGTH_CHKSUM_BAD,

        /// <summary>
        /// Response Data checksum check failed
        /// </summary>
        RSP_DATA_CHKSUM_BAD,

        /// <summary>
        /// RFID error count.
        /// </summary>
        NUMBER_OF_RFID_ERROR_CODES,
    }
}
