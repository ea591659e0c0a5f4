/*
 * Builds the callbacks a message broker invokes for a registered application. Each callback packs
 * its arguments into a callback-data object and pushes it through an object sender on that
 * application's notification channel. Both factory methods name the channel "MMF_MSG_NTF_" plus
 * the app id, so for appId "App1" received-message and delivery notifications share the one sender
 * name "MMF_MSG_NTF_App1". The receiving MessageBrokerClient tells them apart only by the object's
 * type. The returned delegate is a method bound to a private helper instance, which keeps the app
 * id and sender alive for as long as the delegate is held.
 */
using System;
using Velledex.PlatformComm.Infrastructure.Common.DataTransfer;
using Velledex.PlatformComm.Infrastructure.Messaging.Common.DataTransferObjects;
using Velledex.PlatformComm.Infrastructure.Messaging.Common.Factories;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Common.FactoryImplementations {
  /// <summary>
  /// The implementation of <see cref="IClientDelegatesFactory"/> interface.
  /// </summary>
  public class ClientDelegatesFactory : IClientDelegatesFactory {
    /// <summary>
    /// Source of the senders; every call to either Create method asks it for a new sender, so each
    /// delegate owns its own sender.
    /// </summary>
    private readonly IObjectSenderFactory _objectSenderFactory;

    /// <summary>
    /// Initializes a new instance of the <see cref="ClientDelegatesFactory"/> class.
    /// </summary>
    /// <param name="objectSenderFactory">The object sender factory.</param>
    /// <exception cref="ArgumentNullException">If the objectSenderFactory is null.</exception>
    public ClientDelegatesFactory(IObjectSenderFactory objectSenderFactory) {
      if (null == objectSenderFactory) {
        throw new ArgumentNullException("objectSenderFactory");
      }
      _objectSenderFactory = objectSenderFactory;
    }

    /// <summary>
    /// Creates the message received delegate.
    /// </summary>
    /// <param name="appId">The app id.</param>
    /// <returns>A message received delegate.</returns>
    /// <exception cref="ArgumentException">If the appId is null or empty string.</exception>
    public MessageReceivedDelegate CreateMessageReceivedDelegate(string appId) {
      if (string.IsNullOrEmpty(appId)) {
        throw new ArgumentException("The App ID cannot be empty", "appId");
      }
      // The size is only a request: for appId "LDT" the name becomes "MMF_MSG_NTF_LDT", which
      // BinaryObjectSenderFactory sizes at 4194304 instead of this constant.
      const int receiverSize = Constants.MainBufferSize;
      string objectSenderName = string.Format("MMF_MSG_NTF_{0}", appId);
      IObjectSender objectSender = _objectSenderFactory.Create(objectSenderName, receiverSize);
      var helper = new MessageReceivedDelegateHelper(appId, objectSender);
      // Method group conversion binds the delegate to this helper instance, so the delegate itself
      // keeps the helper and its sender reachable.
      return helper.MakeClientCallback;
    }

    /// <summary>
    /// Creates the message delivered delegate.
    /// </summary>
    /// <param name="appId">The app id.</param>
    /// <returns>A message delivered delegate.</returns>
    /// <exception cref="ArgumentException">If the appId is null or empty string.</exception>
    public MessageDeliveredDelegate CreateMessageDeliveredDelegate(string appId) {
      if (string.IsNullOrEmpty(appId)) {
        throw new ArgumentException("The App ID cannot be empty", "appId");
      }
      const int receiverSize = Constants.MainBufferSize;
      // Same channel name as the received-message delegate, so both notification kinds reach the
      // single receiver the client opened for this app id.
      string objectSenderName = string.Format("MMF_MSG_NTF_{0}", appId);
      IObjectSender objectSender = _objectSenderFactory.Create(objectSenderName, receiverSize);
      var helper = new MessageDeliveredDelegateHelper(appId, objectSender);
      return helper.MakeClientCallback;
    }

    #region Helper classes

    /// <summary>
    /// Captures the app id and sender so the broker can call back with only the message; the
    /// captured app id is stamped on every MessageReceivedCallbackData it sends.
    /// </summary>
    private class MessageReceivedDelegateHelper {
      private readonly string _appId;
      private readonly IObjectSender _callbackDataSender;

      public MessageReceivedDelegateHelper(string appId, IObjectSender callbackDataSender) {
        // The checks are repeated here so a helper cannot hold an empty app id or null sender even
        // if built outside the factory methods.
        if (string.IsNullOrEmpty(appId)) {
          throw new ArgumentException("The App ID cannot be empty", "appId");
        }
        if (null == callbackDataSender) {
          throw new ArgumentNullException("callbackDataSender");
        }
        _appId = appId;
        _callbackDataSender = callbackDataSender;
      }

      public void MakeClientCallback(IMessage message) {
        // A null message is rejected before anything is sent, so no callback data with an empty
        // Message reaches the client.
        if (null == message) {
          throw new ArgumentNullException("message");
        }

        var callbackData = new MessageReceivedCallbackData {
          AppId = _appId,
          Message = message
        };

        _callbackDataSender.Send(callbackData);
      }
    }
    /// <summary>
    /// Same pattern as the received-message helper, but the callback carries a message id and a
    /// delivery result instead of a message.
    /// </summary>
    private class MessageDeliveredDelegateHelper {
      private readonly string _appId;
      private readonly IObjectSender _callbackDataSender;

      public MessageDeliveredDelegateHelper(string appId, IObjectSender callbackDataSender) {
        if (string.IsNullOrEmpty(appId)) {
          throw new ArgumentException("The App ID cannot be empty", "appId");
        }
        if (null == callbackDataSender) {
          throw new ArgumentNullException("callbackDataSender");
        }
        _appId = appId;
        _callbackDataSender = callbackDataSender;
      }

      public void MakeClientCallback(string messageId, MessageDeliveryResult deliveryResult) {
        // Only null is rejected; an empty message id is sent as is, and deliveryResult is passed
        // through unchecked.
        if (null == messageId) {
          throw new ArgumentNullException("messageId");
        }

        var callbackData = new MessageDeliveredCallbackData {
          AppId = _appId,
          MessageId = messageId,
          DeliveryResult = deliveryResult
        };

        // Any exception from Send propagates to the broker code that invoked this callback.
        _callbackDataSender.Send(callbackData);
      }
    }
    #endregion
  }
}
