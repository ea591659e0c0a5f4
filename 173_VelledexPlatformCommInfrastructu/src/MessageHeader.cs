/*
 * Carries the routing and delivery metadata of a message: ids, type, task, three addresses,
 * status, delivery, connection, verification and encryption options, and the body size that
 * Message maintains. The constructor fills in non-null addresses and defaults. Clone produces an
 * independent copy used by Message.Clone, and the two ToString forms give a long and a short text
 * form. EnsureIdExist assigns an id only when none is set.
 */
using System;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Common
{
    /// <summary>
    /// Provides information about the message being delivered.
    /// </summary>
    [Serializable]
    public class MessageHeader : IFormattable, ICloneable
    {
        /// <summary>
        /// Addresses start empty rather than null, so the path and callback parts of ToString
        /// appear. Delivery defaults to Guaranteed, and connection to UseBestFit, which has all six
        /// connection bits set.
        /// </summary>
        public MessageHeader()
        {
            DestinationAddress = new Address();
            SourceAddress = new Address();
            CallbackAddress = new Address();
            DeliveryType = MessageDeliveryType.Guaranteed;
            ConnectionType = MessageDeliveryConnectionType.UseBestFit;
        }

        /// <summary>
        /// Unique identifier of the message.
        /// </summary>
        public String Id
        {
            get;
            set;
        }

        /// <summary>
        /// Id of message we are initiator or responding to.
        /// </summary>
        public String CorrelationId
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets message type.
        /// </summary>
        public MessageType Type
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets Task property.
        /// </summary>
        public string Task
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the receiver's address.
        /// </summary>
        public Address DestinationAddress
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets sender's address.
        /// </summary>
        public Address SourceAddress
        {
            get;
            set;
        }

        public Address CallbackAddress
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets message status.
        /// </summary>
        public MessageStatus Status
        {
            get;
            set;
        }

        public MessageDeliveryType DeliveryType
        {
            get;
            set;
        }

        public int OrderId
        {
            get;
            set;
        }

        public bool IsQueueHead
        {
            get;
            set;
        }

        public Int32 MessageDeliveryTimeout
        {
            get;
            set;
        }

        public MessageDeliveryConnectionType ConnectionType
        {
            get;
            set;
        }

        public MessageDeliveryVerificationType VerificationType
        {
            get;
            set;
        }

        public MessageDeliveryEncryptionType EncryptionType
        {
            get;
            set;
        }

        /// <summary>
        /// Body size in bytes, written by Message.SetBody. Message subtracts this value on the next
        /// body change, so overwriting it directly shifts the process-wide total.
        /// </summary>
        public Int32 Size
        {
            get;
            set;
        }

        #region IFormattable Members

        /// <summary>
        /// Returns string presentation of the <see cref="MessageHeader"/>
        /// </summary>
        public override string ToString()
        {
            // Each suffix appears only when its value is non-null, and the path needs both
            // addresses. With a null CorrelationId and a null SourceAddress, the text ends after
            // the task, or after the callback part if a callback address is set.
            var correlationSuffix = CorrelationId != null ? String.Format(" CorrID:'{0}'", CorrelationId) : string.Empty;
            var addressSuffix = SourceAddress != null && DestinationAddress != null 
                ? String.Format(" PATH: from {{{0}}} to {{{1}}}", SourceAddress, DestinationAddress)
                : string.Empty;
            var callbackSuffix = CallbackAddress != null ? String.Format(" CLB: {{{0}}}", CallbackAddress) : string.Empty;
            return String.Format("HDR: Id:'{0}' Type:'{1}' Task:'{2}'{3}{4}{5}", Id, Type, Task, correlationSuffix, addressSuffix, callbackSuffix);
        }

        public string ToString(String format, IFormatProvider formatProvider)
        {
            // A custom formatter for this type takes precedence over both built-in forms.
            if (formatProvider != null)
            {
                var formatter = formatProvider.GetFormat(GetType()) as ICustomFormatter;
                if (formatter != null)
                {
                    return formatter.Format(format, this, formatProvider);
                }
            }

            // "s", in either case, gives the short form without correlation and addresses; any
            // other format, null included, falls back to ToString.
            if (String.Compare(format, "s", StringComparison.OrdinalIgnoreCase) != 0)
            {
                return ToString();
            }

            return String.Format("HDR: Id:'{0}' Type:'{1}' Task:'{2}'", Id, Type, Task);
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Creates a copy of the <see cref="MessageHeader"/> with copied addresses.
        /// </summary>
        /// <returns>copy of the <see cref="MessageHeader"/></returns>
        public object Clone()
        {
            // Addresses are cloned, not shared, so changing the copy's routing leaves the original
            // untouched. Size is not copied and starts at 0, which Message.Clone relies on before
            // it assigns the body. IsQueueHead is not copied either and starts false.
            var header = new MessageHeader();
            header.CallbackAddress = CallbackAddress != null ? (Address) CallbackAddress.Clone() : null;
            header.ConnectionType = ConnectionType;
            header.CorrelationId = CorrelationId;
            header.DeliveryType = DeliveryType;
            header.DestinationAddress = DestinationAddress != null ? (Address) DestinationAddress.Clone() : null;
            header.EncryptionType = EncryptionType;
            header.Id = Id;
            header.MessageDeliveryTimeout = MessageDeliveryTimeout;
            header.SourceAddress = SourceAddress != null ? (Address)SourceAddress.Clone() : null;
            header.Status = Status;
            header.Task = Task;
            header.Type = Type;
            header.VerificationType = VerificationType;
            header.OrderId = OrderId;

            return header;
        }

        #endregion

        #region Additional details

        public void EnsureIdExist()
        {
            // Only a null or empty Id is replaced; an existing Id is kept. The "D" format gives 32
            // hex digits in hyphenated groups, 36 characters in all.
            if (String.IsNullOrEmpty(Id))
            {
                Id = String.Format("{0:D}", Guid.NewGuid());
            }
        }

        #endregion
    }
}
