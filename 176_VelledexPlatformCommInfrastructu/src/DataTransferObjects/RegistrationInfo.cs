using System;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Common.DataTransferObjects {
  /// <summary>
  /// The registration info.
  /// </summary>
  [Serializable]
  public class RegistrationInfo {
    /// <summary>
    /// Gets or sets the application id.
    /// </summary>
    /// <value>The application id.</value>
    public string AppId { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether we need to register or unregister.
    /// </summary>
    /// <value><c>true</c> if we to register; otherwise, <c>false</c> - to unregister.</value>
    public bool Register { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the registration is for message delivering or receiving.
    /// </summary>
    /// <value>
    /// <c>true</c> if the registration is for message receiving; otherwise, <c>false</c> - for message delivering.
    /// </value>
    public bool MessageReceiving { get; set; }
  }
}
