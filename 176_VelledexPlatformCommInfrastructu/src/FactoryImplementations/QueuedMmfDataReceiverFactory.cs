using System;
using Velledex.Dragon.Utility;
using Velledex.PlatformComm.Infrastructure.Common.DataTransfer;
using Velledex.PlatformComm.Infrastructure.Messaging.Common.Factories;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Common.FactoryImplementations
{
  /// <summary>
  /// The implementation of the <see cref="IDataReceiverFactory"/> interface that produces queued MMF receivers.
  /// </summary>
  public class QueuedMmfDataReceiverFactory : IDataReceiverFactory {
    /// <summary>
    /// A single callback queue is shared by every receiver this factory creates, so their callbacks
    /// run one after another.
    /// </summary>
    private readonly CallbackQueueProcessor _callbackQueueProcessor = new CallbackQueueProcessor();

    /// <summary>
    /// Creates an IDataReceiver instance.
    /// </summary>
    /// <param name="receiverName">The name of the receiver object.</param>
    /// <param name="receiverSize">The maximum size of the message that can be transferred using this IDataReceiver instance.</param>
    /// <returns>An IDataReceiver instance.</returns>
    /// <exception cref="ArgumentException">The receiverName argument is empty.</exception>
    public IDataReceiver Create(string receiverName, int receiverSize) {
      if (string.IsNullOrEmpty(receiverName)) {
        throw new ArgumentException("The receiver name cannot be empty", "receiverName");
      }

      // Every receiver made by this factory feeds the shared queue processor above.
      return new QueuedMmfDataReceiver(receiverName, _callbackQueueProcessor);
    }
  }
}
