using System;
using Velledex.Dragon.Utility;
using Velledex.PlatformComm.Infrastructure.Common.DataTransfer;
using Velledex.PlatformComm.Infrastructure.Messaging.Common.Factories;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Common.FactoryImplementations {
  /// <summary>
  /// The implementation of the <see cref="IObjectSenderFactory"/> that produces synchronized object senders.
  /// </summary>
  public class QueuedObjectSenderFactory : IObjectSenderFactory {
    private readonly IObjectSenderFactory _objectSenderFactory;
    /// <summary>
    /// One lock is shared by every sender this factory creates, so sends across all channels happen
    /// one at a time.
    /// </summary>
    private readonly QueuedLock _queuedLock = new QueuedLock();

    /// <summary>
    /// Initializes a new instance of the <see cref="QueuedObjectSenderFactory"/> class.
    /// </summary>
    /// <param name="objectSenderFactory">The object sender factory.</param>
    /// <exception cref="ArgumentNullException">If the objectSenderFactory is null.</exception>
    public QueuedObjectSenderFactory(IObjectSenderFactory objectSenderFactory) {
      if (null == objectSenderFactory) {
        throw new ArgumentNullException("objectSenderFactory");
      }
      _objectSenderFactory = objectSenderFactory;
    }

    /// <summary>
    /// Creates an IObjectSender instance.
    /// </summary>
    /// <param name="receiverName">The name of the receiver object.</param>
    /// <param name="receiverBufferSize">Maximum size of the message that can be transferred using this IObjectSender instance.</param>
    /// <returns>An IObjectSender instance.</returns>
    public IObjectSender Create(string receiverName, int receiverBufferSize) {
      return new QueuedObjectSender(_objectSenderFactory.Create(receiverName, receiverBufferSize), _queuedLock);
    }
  }
}
