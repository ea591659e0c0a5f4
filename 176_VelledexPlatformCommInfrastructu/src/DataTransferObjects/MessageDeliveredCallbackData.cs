using System;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Common.DataTransferObjects {
  /// <summary>
  /// The data for MessageDelivered callback.
  /// </summary>
  [Serializable]
  public class MessageDeliveredCallbackData {
    /// <summary>
    /// Gets or sets the application identifier.
    /// </summary>
    /// <value>The application identifier.</value>
    public string AppId { get; set; }

    /// <summary>
    /// Gets or sets the message identifier.
    /// </summary>
    /// <value>The message identifier.</value>
    public string MessageId { get; set; }

    /// <summary>
    /// Gets or sets the delivery result.
    /// </summary>
    /// <value>The delivery result.</value>
    public MessageDeliveryResult DeliveryResult { get; set; }
  }
}
