using System;
using System.Threading;
using Velledex.Dragon.Utility;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Common {
  /// <summary>
  /// The queued message broker client.
  /// </summary>
  public class QueuedMessageBrokerClient : CompositeResource, IMessageBroker {
    /// <summary>
    /// Guards each callback field together with the matching inner registration, so the field and
    /// the registration change as one step.
    /// </summary>
    private readonly object _syncRoot = new object();

    private MessageReceivedDelegate _messageReceivedCallback;
    private MessageDeliveredDelegate _messageDeliveredCallback;
    private readonly IMessageBrokerClient _messageBrokerClient;
    /// <summary>
    /// Request and ControlRequest callbacks share this queue.
    /// </summary>
    private readonly QueueProcessorBase<Action> _requestCallbackQueueProcessor;
    /// <summary>
    /// Response callbacks go through their own queue, so responses are handled apart from requests.
    /// </summary>
    private readonly QueueProcessorBase<Action> _responseQueueProcessor;

    /// <summary>
    /// Initializes a new instance of the <see cref="QueuedMessageBrokerClient"/> class.
    /// </summary>
    /// <param name="messageBrokerClient">The message broker client.</param>
    /// <param name="requestCallbackQueueProcessor">The request QueueProcessor.</param>
    /// <param name="responseQueueProcessor">The response QueueProcessor.</param>
    /// <exception cref="ArgumentNullException">
    /// If messageBrokerClient is null.
    /// If requestCallbackQueueProcessor is null.
    /// If responseQueueProcessor is null.
    /// </exception>
    public QueuedMessageBrokerClient(IMessageBrokerClient messageBrokerClient, QueueProcessorBase<Action> requestCallbackQueueProcessor,
      QueueProcessorBase<Action> responseQueueProcessor)
      : base(messageBrokerClient) {
      if (null == messageBrokerClient) {
        throw new ArgumentNullException("messageBrokerClient");
      }
      if (null == requestCallbackQueueProcessor) {
        throw new ArgumentNullException("requestCallbackQueueProcessor");
      }
      if (null == responseQueueProcessor) {
        throw new ArgumentNullException("responseQueueProcessor");
      }
      _messageBrokerClient = messageBrokerClient;
      _requestCallbackQueueProcessor = requestCallbackQueueProcessor;
      _responseQueueProcessor = responseQueueProcessor;
      Sync.FinishInitialization();
    }

    /// <summary>
    /// Sends the specified message asynchronously.
    /// </summary>
    /// <param name="message">The message.</param>
    public void Send(IMessage message) {
      _messageBrokerClient.Send(message);
    }

    /// <summary>
    /// Registers for message receiving.
    /// </summary>
    /// <param name="appId">The application id.</param>
    /// <param name="callback">A method which will be called when a message is received.</param>
    public void RegisterForMessageReceiving(string appId, MessageReceivedDelegate callback) {
      lock (_syncRoot) {
        // Only one receive callback is kept; registering again replaces the earlier one, whatever
        // the app id.
        _messageReceivedCallback = callback;
        _messageBrokerClient.RegisterForMessageReceiving(appId, HandleMessage);
      }
    }

    /// <summary>
    /// Unregisters for message receiving.
    /// </summary>
    /// <param name="appId">The application id.</param>
    public void UnregisterForMessageReceiving(string appId) {
      lock (_syncRoot) {
        // The field is cleared first, so messages that arrive during unregistration are dropped
        // rather than passed on.
        _messageReceivedCallback = null;
        _messageBrokerClient.UnregisterForMessageReceiving(appId);
      }
    }

    /// <summary>
    /// Registers for message delivering.
    /// </summary>
    /// <param name="appId">The application id.</param>
    /// <param name="callback">A method which will be called when a message delivering is completed.</param>
    public void RegisterForMessageDelivering(string appId, MessageDeliveredDelegate callback) {
      lock (_syncRoot) {
        _messageDeliveredCallback = callback;
        _messageBrokerClient.RegisterForMessageDelivering(appId, HandleMessageDelivery);
      }
    }

    /// <summary>
    /// Unregisters for message delivering.
    /// </summary>
    /// <param name="appId">The application id.</param>
    public void UnregisterForMessageDelivering(string appId) {
      lock (_syncRoot) {
        _messageDeliveredCallback = null;
        _messageBrokerClient.UnregisterForMessageDelivering(appId);
      }
    }

    private void HandleMessageDelivery(string messageId, MessageDeliveryResult deliveryResult) {
      // The field is read once into a local so that an unregistration running at the same time
      // cannot null it between the check and the call.
      MessageDeliveredDelegate tempMessageDeliveredCallback = _messageDeliveredCallback;
      if (null != tempMessageDeliveredCallback) {
        // Delivery callbacks are not queued; each one runs on a thread-pool thread, so the order
        // of delivery results is not kept.
        ThreadPool.QueueUserWorkItem((s) => tempMessageDeliveredCallback(messageId, deliveryResult));
      }
    }

    /// <summary>
    /// Callbacks run on queues or pool threads, never on the thread that received the message.
    /// </summary>
    private void HandleMessage(IMessage message) {
      // This is the same single read of the field as in HandleMessageDelivery, done here without
      // taking the lock.
      MessageReceivedDelegate tempMessageReceivedCallback = _messageReceivedCallback;
      if (null != tempMessageReceivedCallback) {
        switch (message.Header.Type) {
          case MessageType.ControlRequest:
          case MessageType.Request:
            _requestCallbackQueueProcessor.Enqueue(() => tempMessageReceivedCallback(message));
            break;
          case MessageType.Response:
            _responseQueueProcessor.Enqueue(() => tempMessageReceivedCallback(message));
            break;
          default:
            // Other message types go to the thread pool, so their order is not kept.
            ThreadPool.QueueUserWorkItem((s) => tempMessageReceivedCallback(message));
            break;
        }
      }
    }
  }
}
