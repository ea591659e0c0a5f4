using System;
using Velledex.PlatformComm.Infrastructure.Common.DataTransfer;
using Velledex.PlatformComm.Infrastructure.Messaging.Common.Factories;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Common.FactoryImplementations
{
  /// <summary>
  /// The implementation of the <see cref="IDataReceiverFactory"/> interface that produces receivers based on the MMF mechanism.
  /// </summary>
  public class MmfDataReceiverFactory : IDataReceiverFactory
  {
    /// <summary>
    /// Creates an IDataReceiver instance.
    /// </summary>
    /// <param name="receiverName">The name of the receiver object.</param>
    /// <param name="receiverSize">The maximum size of the message that can be transferred using this IDataReceiver instance.</param>
    /// <returns>An IDataReceiver instance.</returns>
    /// <exception cref="ArgumentException">The receiverName argument is empty.</exception>
    public IDataReceiver Create(string receiverName, int receiverSize)
    {
      if (string.IsNullOrEmpty(receiverName)) {
        throw new ArgumentException("The receiver name cannot be empty", "receiverName");
      }

      // The receiver name must match the name the sender side uses for the same channel.
      return new MmfDataReceiver(receiverName);
    }
  }
}
