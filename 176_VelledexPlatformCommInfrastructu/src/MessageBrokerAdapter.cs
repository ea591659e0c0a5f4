/*
 * Bridges an in-process IMessageBroker to clients in other processes through two object receivers
 * named from its own app id. It forwards every IMessage arriving on "MMF_MSG_MSG_{appId}" to the
 * broker. It turns each RegistrationInfo arriving on "MMF_MSG_REG_{appId}" into a register or
 * unregister call. For registrations it asks the client delegates factory for a callback that
 * writes back to the registering client's notification channel. As a result, a MessageBrokerClient
 * built with this adapter's app id as its broker id completes the round trip. Both receivers are
 * created and subscribed in the constructor and disposed together.
 */
using System;
using Velledex.Dragon.Utility;
using Velledex.PlatformComm.Infrastructure.Common.DataTransfer;
using Velledex.PlatformComm.Infrastructure.Messaging.Common.DataTransferObjects;
using Velledex.PlatformComm.Infrastructure.Messaging.Common.Factories;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Common {
  /// <summary>
  /// The message broker adapter.
  /// </summary>
  public class MessageBrokerAdapter : DisposableResourceBase {
    private readonly IMessageBroker _messageBroker;
    private readonly IClientDelegatesFactory _clientDelegatesFactory;
    /// <summary>
    /// Listens on the same channel name that MessageBrokerClient.Send writes to.
    /// </summary>
    private readonly IObjectReceiver _messageReceiver;
    private readonly IObjectReceiver _regInfoReceiver;

    /// <summary>
    /// Initializes a new instance of the <see cref="MessageBrokerAdapter"/> class.
    /// </summary>
    /// <param name="messageBroker">The message broker.</param>
    /// <param name="appId">The application id.</param>
    /// <param name="objectReceiverFactory">The object receiver factory.</param>
    /// <param name="clientDelegatesFactory">The client delegates factory.</param>
    /// <exception cref="ArgumentNullException">If the messageBroker is null.
    ///   If the objectReceiverFactory is null.
    ///   If the clientDelegatesFactory is null.</exception>
    public MessageBrokerAdapter(IMessageBroker messageBroker, string appId, IObjectReceiverFactory objectReceiverFactory,
                                IClientDelegatesFactory clientDelegatesFactory) {
      if (null == messageBroker) {
        throw new ArgumentNullException("messageBroker");
      }
      if (null == objectReceiverFactory) {
        throw new ArgumentNullException("objectReceiverFactory");
      }
      if (null == clientDelegatesFactory) {
        throw new ArgumentNullException("clientDelegatesFactory");
      }
      if (string.IsNullOrEmpty(appId)) {
        throw new ArgumentException("The App ID cannot be empty");
      }

      _messageBroker = messageBroker;
      _clientDelegatesFactory = clientDelegatesFactory;

      // For appId "MESSAGING" the name is "MMF_MSG_MSG_MESSAGING", which
      // BinaryObjectReceiverFactory sizes at 4194304 regardless of this constant.
      const int receiverSize = Constants.MainBufferSize;
      string messageReceiverName = string.Format("MMF_MSG_MSG_{0}", appId);
      _messageReceiver = objectReceiverFactory.Create(messageReceiverName, receiverSize);
      _messageReceiver.SubscribeForDataReceiving(MessageCallback);

      // Registration records use their own receiver with Constants.RegistrationInfoBufferSize
      // rather than the main buffer size.
      const int regInfoReceiverSize = Constants.RegistrationInfoBufferSize;
      string regInfoReceiverName = string.Format("MMF_MSG_REG_{0}", appId);
      _regInfoReceiver = objectReceiverFactory.Create(regInfoReceiverName, regInfoReceiverSize);
      _regInfoReceiver.SubscribeForDataReceiving(RegistrationInfoCallback);

      Sync.FinishInitialization();
    }

    /// <summary>
    /// Releases the unmanaged resources used by this component and executes other cleanup code.
    /// </summary>
    protected override void HandleDisposing() {
      _messageReceiver.Dispose();
      _regInfoReceiver.Dispose();
    }

    private void MessageCallback(object instance) {
      var message = instance as IMessage;
      // Objects of any other type are dropped without error or logging.
      if (null == message) {
        return;
      }
      _messageBroker.Send(message);
    }

    private void RegistrationInfoCallback(object instance) {
      var regInfo = instance as RegistrationInfo;
      if (null == regInfo) {
        return;
      }

      // MessageReceiving selects the callback kind and Register selects the action, giving four
      // branches; for example, MessageReceiving false with Register true registers a delivery
      // callback for regInfo.AppId.
      if (regInfo.MessageReceiving) {
        if (regInfo.Register) {
          // A fresh delegate, and therefore a fresh sender, is created for every register record,
          // including a repeated one for the same app id.
          MessageReceivedDelegate messageReceivedDelegate = _clientDelegatesFactory.CreateMessageReceivedDelegate(regInfo.AppId);
          _messageBroker.RegisterForMessageReceiving(regInfo.AppId, messageReceivedDelegate);
        } else {
          // Unregistering needs only the app id, so no delegate or sender is built.
          _messageBroker.UnregisterForMessageReceiving(regInfo.AppId);
        }
      } else {
        if (regInfo.Register) {
          MessageDeliveredDelegate messageDeliveredDelegate = _clientDelegatesFactory.CreateMessageDeliveredDelegate(regInfo.AppId);
          _messageBroker.RegisterForMessageDelivering(regInfo.AppId, messageDeliveredDelegate);
        } else {
          _messageBroker.UnregisterForMessageDelivering(regInfo.AppId);
        }
      }
    }
  }
}
