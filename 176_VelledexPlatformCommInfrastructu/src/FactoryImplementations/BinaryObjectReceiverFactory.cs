using System;
using Velledex.PlatformComm.Infrastructure.Common.DataTransfer;
using Velledex.PlatformComm.Infrastructure.Messaging.Common.Factories;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Common.FactoryImplementations {
  /// <summary>
  /// The implementation of the <see cref="IObjectReceiverFactory"/> that produces receivers for binary objects.
  /// </summary>
  public class BinaryObjectReceiverFactory : IObjectReceiverFactory {
    private readonly IDataReceiverFactory _dataReceiverFactory;

    /// <summary>
    /// Initializes a new instance of the <see cref="BinaryObjectReceiverFactory"/> class.
    /// </summary>
    /// <param name="dataReceiverFactory">The data receiver factory.</param>
    /// <exception cref="ArgumentNullException">If the dataReceiverFactory argument is null.</exception>
    public BinaryObjectReceiverFactory(IDataReceiverFactory dataReceiverFactory) {
      if (null == dataReceiverFactory) {
        throw new ArgumentNullException("dataReceiverFactory");
      }
      _dataReceiverFactory = dataReceiverFactory;
    }

    /// <summary>
    /// Creates an IObjectReceiver instance.
    /// </summary>
    /// <param name="receiverName">The name of the receiver object.</param>
    /// <param name="receiverSize">The maximum size of the message that can be transferred using this IObjectReceiver instance.</param>
    /// <returns>An IObjectReceiver instance.</returns>
    /// <exception cref="ArgumentException">The receiverName argument is empty.</exception>
    public IObjectReceiver Create(string receiverName, int receiverSize) {
      if (string.IsNullOrEmpty(receiverName)) {
        throw new ArgumentException("The receiver name cannot be empty", "receiverName");
      }

      // The notification channel for LDT is always made 4194304 bytes (4 MiB), whatever size the
      // caller passes.
      if (receiverName.Equals(string.Format("MMF_MSG_NTF_{0}", "LDT"))) {
        receiverSize = 4194304;
      }
      // The broker's own message channel is made the same 4194304 bytes, bigger than the 826400
      // the clients pass for it.
      if (receiverName.Equals(string.Format("MMF_MSG_MSG_{0}", "MESSAGING"))) {
        receiverSize = 4194304;
      }

      // The size passed on here may be the override set above instead of the argument.
      IDataReceiver dataReceiver = _dataReceiverFactory.Create(receiverName, receiverSize);
      return new BinaryObjectReceiver(dataReceiver);
    }
  }
}
