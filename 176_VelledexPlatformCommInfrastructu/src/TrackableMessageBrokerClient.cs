using System;
using Velledex.Dragon.Utility;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Common {
  /// <summary>
  /// The message broker client that tracks messages transferring.
  /// </summary>
  public class TrackableMessageBrokerClient : CompositeResource, IMessageBrokerClient {
    /// <summary>
    /// Every call is forwarded to this inner client; the base class receives it as a composed
    /// resource.
    /// </summary>
    private readonly IMessageBrokerClient _messageBrokerClient;
    /// <summary>
    /// Records sent messages by id and maps delivery results back to the callbacks registered per
    /// app id.
    /// </summary>
    private readonly IMessageDeliveryTracker _messageDeliveryTracker;

    /// <summary>
    /// Creates a new instance of the <see cref="TrackableMessageBrokerClient"/> class.
    /// </summary>
    /// <param name="messageBrokerClient">An implementation of IMessageBrokerClient.</param>
    /// <param name="messageDeliveryTracker">An implementation of IMessageDeliveryTracker.</param>
    /// <exception cref="System.ArgumentNullException">
    /// If messageBrokerClient is null.
    /// If messageDeliveryTracker is null.
    /// </exception>
    public TrackableMessageBrokerClient(IMessageBrokerClient messageBrokerClient, IMessageDeliveryTracker messageDeliveryTracker)
      : base(messageBrokerClient) {
      if (null == messageBrokerClient) {
        throw new ArgumentNullException("messageBrokerClient");
      }
      if (null == messageDeliveryTracker) {
        throw new ArgumentNullException("messageDeliveryTracker");
      }
      _messageBrokerClient = messageBrokerClient;
      _messageDeliveryTracker = messageDeliveryTracker;
      // Marks construction complete so the Sync guards accept calls from here on.
      Sync.FinishInitialization();
    }

    /// <summary>
    /// Sends the message asynchronously.
    /// </summary>
    /// <param name="message">IMessage implementation.</param>
    public void Send(IMessage message) {
      // The id must exist before sending, since the tracker keys on it and delivery results come
      // back by message id.
      message.Header.EnsureIdExist();
      // Sending and the start of tracking run under the not-disposed guard, so a disposed client
      // neither sends nor tracks.
      Sync.ExecuteEnsuringNotDisposed(() => {
        _messageBrokerClient.Send(message);
        _messageDeliveryTracker.StartTracking(message);
      });
    }

    /// <summary>
    /// Registers for message receiving.
    /// </summary>
    /// <param name="appId">The application identifier.</param>
    /// <param name="callback">The callback.</param>
    public void RegisterForMessageReceiving(string appId, MessageReceivedDelegate callback) {
      // Receiving needs no tracking, so this call goes straight to the inner client without the
      // disposal guard.
      _messageBrokerClient.RegisterForMessageReceiving(appId, callback);
    }

    /// <summary>
    /// Unregisters for message receiving.
    /// </summary>
    /// <param name="appId">The application identifier.</param>
    public void UnregisterForMessageReceiving(string appId) {
      _messageBrokerClient.UnregisterForMessageReceiving(appId);
    }

    /// <summary>
    /// Registers for message delivering.
    /// </summary>
    /// <param name="appId">The application identifier.</param>
    /// <param name="callback">The callback.</param>
    public void RegisterForMessageDelivering(string appId, MessageDeliveredDelegate callback) {
      Sync.ExecuteEnsuringNotDisposed(() => {
        // The inner client is given this class's handler, not the caller's callback; the caller's
        // callback is held by the tracker under the same app id.
        _messageBrokerClient.RegisterForMessageDelivering(appId, HandleMessageDelivery);
        _messageDeliveryTracker.RegisterCallback(appId, callback);
      });
    }

    /// <summary>
    /// Unregisters for message delivering.
    /// </summary>
    /// <param name="appId">The application identifier.</param>
    public void UnregisterForMessageDelivering(string appId) {
      Sync.ExecuteEnsuringNotDisposed(() => {
        _messageBrokerClient.UnregisterForMessageDelivering(appId);
        _messageDeliveryTracker.UnregisterCallback(appId);
      });
    }

    /// <summary>
    /// Any result other than Success, including values added to the enum later, counts as a
    /// failure.
    /// </summary>
    private void HandleMessageDelivery(string messageId, MessageDeliveryResult deliveryResult) {
      Sync.ExecuteSynchronized(() => {
                                 switch (deliveryResult) {
                                   case MessageDeliveryResult.Success:
                                     _messageDeliveryTracker.MarkAsDelivered(messageId);
                                     break;
                                   default:
                                     _messageDeliveryTracker.MarkAsFailed(messageId);
                                     break;
                                 }
                               });
    }
  }
}
