using System;
using Velledex.PlatformComm.Infrastructure.Common.DataTransfer;
using Velledex.PlatformComm.Infrastructure.Messaging.Common.Factories;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Common.FactoryImplementations {
  /// <summary>
  /// The implementation of the <see cref="IObjectSenderFactory"/> interface that produces senders for binary objects.
  /// </summary>
  public class BinaryObjectSenderFactory : IObjectSenderFactory {
    private readonly IDataSenderFactory _dataSenderFactory;

    /// <summary>
    /// Initializes a new instance of the <see cref="BinaryObjectSenderFactory"/> class.
    /// </summary>
    /// <param name="dataSenderFactory">The data sender factory.</param>
    /// <exception cref="ArgumentNullException">The dataSenderFactory parameter is null.</exception>
    public BinaryObjectSenderFactory(IDataSenderFactory dataSenderFactory) {
      if (null == dataSenderFactory) {
        throw new ArgumentNullException("dataSenderFactory");
      }
      _dataSenderFactory = dataSenderFactory;
    }

    /// <summary>
    /// Creates an IObjectSender instance.
    /// </summary>
    /// <param name="receiverName">The name of the receiver object.</param>
    /// <param name="receiverBufferSize">Maximum size of the message that can be transferred using this IObjectSender instance.</param>
    /// <returns>An IObjectSender instance.</returns>
    /// <exception cref="ArgumentException">The receiverName argument is empty.</exception>
    public IObjectSender Create(string receiverName, int receiverBufferSize) {
      if (string.IsNullOrEmpty(receiverName)) {
        throw new ArgumentException("The receiver name cannot be empty", "receiverName");
      }

      // The LDT notification name gets the same 4194304-byte override as in
      // BinaryObjectReceiverFactory; both factories must agree on the size of a shared channel.
      if (receiverName.Equals(string.Format("MMF_MSG_NTF_{0}", "LDT"))) {
        receiverBufferSize = 4194304;
      }
      // The broker message channel gets the 4194304-byte override, matching the receiver side.
      if (receiverName.Equals(string.Format("MMF_MSG_MSG_{0}", "MESSAGING"))) {
        receiverBufferSize = 4194304;
      }

      IDataSender dataSender = _dataSenderFactory.Create(receiverName, receiverBufferSize);
      return new BinaryObjectSender(dataSender);
    }
  }
}
