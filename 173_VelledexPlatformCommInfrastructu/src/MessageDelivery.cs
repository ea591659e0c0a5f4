using System;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Common
{
    /// <summary>
    /// Flag values may be combined to allow several links.
    /// </summary>
    [Flags]
    public enum MessageDeliveryConnectionType
    {
        None      = 0x00, //00000000
        Usb       = 0x01, //00000001
        Serial    = 0x02, //00000010
        TcpEthernet  = 0x04, //00000100
        TcpWiFi      = 0x08, //00001000
        TcpCellular     = 0x10, //00010000
        TcpBluetooth    = 0x20, //00100000

        /// <summary>
        /// All six link bits set, so every listed connection is allowed.
        /// </summary>
        UseBestFit= 0x3F,  //00111111
        All = UseBestFit
    }

    public enum MessageDeliveryEncryptionType
    {
        None,
        Encryption128Bit,
        Encryption256Bit
    }

    public enum MessageDeliveryType
    {
        None,
        Guaranteed,
        NotGuaranteed,
        /// <summary>
        /// Sent to every platform; such messages are not kept over a restart.
        /// </summary>
        Broadcast,

        // Other names the request handlers use for the same delivery types.
        Reliable = Guaranteed,
        AnyAttempts = Guaranteed,
        Queued = NotGuaranteed,
        Repeat = NotGuaranteed,
        LimitedAttempts = NotGuaranteed,
        AtMostOnce = NotGuaranteed
    }

    public enum MessageDeliveryVerificationType
    {
        None,
        Crc,
        /// <summary>
        /// The message carries a checksum of its data.
        /// </summary>
        ValueAddedChannels = Crc,
        /// <summary>
        /// The message carries no checksum.
        /// </summary>
        Negative = None,

        // Other names the request handlers use: a checked delivery carries the checksum.
        Remote = Crc,
        SourceApplication = Crc,
        OneToOne = Crc,
        DeliveryConfirmed = Crc,
        AllReceivers = None,
        NoVerification = None,
        NoDeliveryConfirmation = None
    }
}
