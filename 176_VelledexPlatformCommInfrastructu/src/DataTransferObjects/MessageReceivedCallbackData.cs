using System;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Common.DataTransferObjects {
  /// <summary>
  /// The data for MessageReceived callback.
  /// </summary>
  [Serializable]
  public class MessageReceivedCallbackData {
    /// <summary>
    /// Gets or sets the application identifier.
    /// </summary>
    /// <value>The application identifier.</value>
    public string AppId { get; set; }

    /// <summary>
    /// Gets or sets the message.
    /// </summary>
    /// <value>The message.</value>
    public IMessage Message { get; set; }
  }
}
