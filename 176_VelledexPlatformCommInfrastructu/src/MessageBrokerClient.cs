using System;
using Velledex.Dragon.Utility;
using Velledex.PlatformComm.Infrastructure.Common.DataTransfer;
using Velledex.PlatformComm.Infrastructure.Messaging.Common.DataTransferObjects;
using Velledex.PlatformComm.Infrastructure.Messaging.Common.Factories;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Common {
  /// <summary>
  /// The message broker client.
  /// </summary>
  public class MessageBrokerClient : DisposableResourceBase, IMessageBrokerClient {
    /// <summary>
    /// Keeps callback assignments and callback invocation from overlapping.
    /// </summary>
    private readonly object _syncRoot = new object();
    private readonly string _appId;
    
    private readonly IObjectSender _messageSender;
    private readonly IObjectSender _regInfoSender;
    private readonly IObjectReceiver _notificationReceiver;

    private MessageReceivedDelegate _messageReceivedCallback;
    private MessageDeliveredDelegate _messageDeliveredCallback;

    /// <summary>
    /// Initializes a new instance of the <see cref="MessageBrokerClient"/> class.
    /// </summary>
    /// <param name="appId">The application id.</param>
    /// <param name="messageBrokerAppId">The message broker application id.</param>
    /// <param name="objectSenderFactory">The object sender factory.</param>
    /// <param name="objectReceiverFactory">The object receiver factory.</param>
    /// <exception cref="ArgumentException">If the appId is null or empty string. 
    ///  If the messageBrokerAppId is null or empty string.</exception>
    /// <exception cref="ArgumentNullException">If the objectSenderFactory is null.</exception>
    public MessageBrokerClient(string appId, string messageBrokerAppId, IObjectSenderFactory objectSenderFactory,
                               IObjectReceiverFactory objectReceiverFactory) {
      if (string.IsNullOrEmpty(appId)) {
        throw new ArgumentException("The App ID cannot be empty");
      }
      if (string.IsNullOrEmpty(messageBrokerAppId)) {
        throw new ArgumentException("The Message Broker App ID cannot be empty");
      }
      if (null == objectSenderFactory) {
        throw new ArgumentNullException("objectSenderFactory");
      }

      _appId = appId;

      // Both sizes must match the broker-side receivers: 826400 for messages, 4096 for
      // registrations.
      const int messageSenderSize = Constants.MainBufferSize;
      // Messages and registrations go to the broker's channels, named after the broker app id.
      string messageSenderName = string.Format("MMF_MSG_MSG_{0}", messageBrokerAppId);
      _messageSender = objectSenderFactory.Create(messageSenderName, messageSenderSize);

      const int regInfoSenderSize = Constants.RegistrationInfoBufferSize;
      string regInfoSenderName = string.Format("MMF_MSG_REG_{0}", messageBrokerAppId);
      _regInfoSender = objectSenderFactory.Create(regInfoSenderName, regInfoSenderSize);

      const int notificationReceiverSize = Constants.MainBufferSize;
      // Notifications arrive on a channel named after this client's own app id; the broker's
      // delegates send to that name.
      string notificationreceiverName = string.Format("MMF_MSG_NTF_{0}", appId);
      _notificationReceiver = objectReceiverFactory.Create(notificationreceiverName, notificationReceiverSize);
      _notificationReceiver.SubscribeForDataReceiving(NotificationCallback);

      Sync.FinishInitialization();
    }

    /// <summary>
    /// Sends the message asynchronously.
    /// </summary>
    /// <param name="message">IMessage implementation.</param>
    public void Send(IMessage message) {
      if (null == message) {
        throw new ArgumentNullException("message");
      }

      _messageSender.Send(message);
    }

    /// <summary>
    /// Registers for message receiving.
    /// </summary>
    /// <param name="appId">The application id.</param>
    /// <param name="callback">The <see cref="MessageReceivedDelegate"/> callback method.</param>
    public void RegisterForMessageReceiving(string appId, MessageReceivedDelegate callback) {
      // A client may register only for its own app id; CmpCase decides how the ids are compared.
      if (!_appId.CmpCase(appId)) {
        throw new ArgumentException("The App ID is not valid for this client", "appId");
      }
      if (null == callback) {
        throw new ArgumentNullException("callback");
      }

      // The callback is stored before the request is sent, so a notification that arrives early
      // still finds it.
      lock (_syncRoot) {
        _messageReceivedCallback = callback;
      }

      var regInfo = new RegistrationInfo {
        AppId = appId,
        MessageReceiving = true,
        Register = true
      };

      _regInfoSender.Send(regInfo);
    }

    /// <summary>
    /// Unregisters for message receiving.
    /// </summary>
    /// <param name="appId">The application id.</param>
    public void UnregisterForMessageReceiving(string appId) {
      if (!_appId.CmpCase(appId)) {
        throw new ArgumentException("The App ID is not valid for this client", "appId");
      }

      // Clearing the field first stops local dispatch at once, even before the broker handles the
      // unregistration.
      lock (_syncRoot) {
        _messageReceivedCallback = null;
      }

      var regInfo = new RegistrationInfo {
        AppId = appId,
        MessageReceiving = true,
        Register = false
      };

      _regInfoSender.Send(regInfo);
    }

    /// <summary>
    /// Registers for message delivering.
    /// </summary>
    /// <param name="appId">The application id.</param>
    /// <param name="callback">The <see cref="MessageDeliveredDelegate"/> callback method.</param>
    public void RegisterForMessageDelivering(string appId, MessageDeliveredDelegate callback) {
      if (!_appId.CmpCase(appId)) {
        throw new ArgumentException("The App ID is not valid for this client", "appId");
      }
      if (null == callback) {
        throw new ArgumentNullException("callback");
      }

      lock (_syncRoot) {
        _messageDeliveredCallback = callback;
      }

      var regInfo = new RegistrationInfo {
        AppId = appId,
        MessageReceiving = false,
        Register = true
      };

      _regInfoSender.Send(regInfo);
    }

    /// <summary>
    /// Unregisters for message delivering.
    /// </summary>
    /// <param name="appId">The application id.</param>
    public void UnregisterForMessageDelivering(string appId) {
      if (!_appId.CmpCase(appId)) {
        throw new ArgumentException("The App ID is not valid for this client", "appId");
      }

      lock (_syncRoot) {
        _messageDeliveredCallback = null;
      }

      var regInfo = new RegistrationInfo {
        AppId = appId,
        MessageReceiving = false,
        Register = false
      };

      _regInfoSender.Send(regInfo);
    }

    /// <summary>
    /// Releases the unmanaged resources used by this component and executes other cleanup code.
    /// </summary>
    protected override void HandleDisposing() {
      // Only the receiver is disposed here; the two senders are not.
      _notificationReceiver.Dispose();
    }

    private void NotificationCallback(object instance) {
      // Callbacks run while the lock is held, so a callback that registers or unregisters on
      // another thread and waits for it will deadlock.
      lock (_syncRoot) {
        // Both callback types arrive on one channel, so the type of the data object tells which
        // callback to call; other types are ignored.
        var callbackData = instance as MessageDeliveredCallbackData;
        if (null != callbackData) {
          if (null != _messageDeliveredCallback) {
            _messageDeliveredCallback(callbackData.MessageId, callbackData.DeliveryResult);
          }
        } else {
          var message = instance as MessageReceivedCallbackData;
          if (null != message) {
            if (null != _messageReceivedCallback) {
              _messageReceivedCallback(message.Message);
            }
          }
        }
      }
    }
  }
}
