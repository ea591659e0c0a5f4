using System;
using Velledex.PlatformComm.Infrastructure.Common.DataTransfer;
using Velledex.PlatformComm.Infrastructure.Messaging.Common.Factories;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Common.FactoryImplementations
{
  /// <summary>
  /// The implementation of the <see cref="IDataSenderFactory"/> interface that produces senders based on the MMF mechanism.
  /// </summary>
  public class MmfDataSenderFactory : IDataSenderFactory
  {
    /// <summary>
    /// Creates an IDataSender instance.
    /// </summary>
    /// <param name="receiverName">The name of the receiver object.</param>
    /// <param name="receiverBufferSize">Maximum size of the message that can be transferred using this IDataSender instance.</param>
    /// <returns>An IDataSender instance.</returns>
    /// <exception cref="ArgumentException">The receiverName argument is empty.</exception>
    public IDataSender Create(string receiverName, int receiverBufferSize)
    {
      if (string.IsNullOrEmpty(receiverName)) {
        throw new ArgumentException("The receiver name cannot be empty", "receiverName");
      }

      // The name picks the shared-memory channel, so it must match the receiver's name exactly.
      return new MmfDataSender(receiverName);
    }
  }
}
