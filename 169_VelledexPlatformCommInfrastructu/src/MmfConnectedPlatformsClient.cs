using System;
using System.Linq;
using Velledex.Dragon.Utility;
using Velledex.PlatformComm.Infrastructure.Common.DataTransfer;

namespace Velledex.PlatformComm.Infrastructure.Connectivity.Platforms
{
   /// <summary>
   /// Connection client implementation based on memory mapped file.
   /// </summary>
   public class MmfConnectedPlatformsClient : DisposableResourceBase, IConnectedPlatformsClient
   {
      #region events

      /// <summary>
      /// Connected platforms reported event.
      /// </summary>
      public event EventHandler<ConnectedPlatformsReportedEventArgs> ConnectedPlatformsReported;

      #endregion events

      #region private memebers

      private readonly string _appId;

      private readonly IObjectSender _regInfoObjectSender;
      private readonly IObjectReceiver _notifObjectReceiver;

      private bool _isConnected;

      #endregion private members

      #region constructor

      /// <summary>
      /// Initializes instance of this class.
      /// </summary>
      /// <param name="appId">Application ID this client is running in.</param>
      /// <param name="connectedPlatformsServiceAppId">Application ID of connection service.</param>
      /// <exception cref="ArgumentNullException">Argument <paramref name="appId"/> is null.</exception>
      /// <exception cref="ArgumentNullException">Argument <paramref name="connectedPlatformsServiceAppId"/> is null.</exception>
      public MmfConnectedPlatformsClient(string appId, string connectedPlatformsServiceAppId)
      {
         if (appId == null)
         {
            throw new ArgumentNullException("appId");
         }
         
         if (connectedPlatformsServiceAppId == null)
         {
            throw new ArgumentNullException("connectedPlatformsServiceAppId");
         }

         _appId = appId;

         // The registration channel is named after the service's app id and the notification
         // channel after this client's, so each client gets its own notifications.
         var regInfoMmfName = string.Format("MMF_CON_REG_{0}", connectedPlatformsServiceAppId);

         var regInfoDataSender = new MmfDataSender(regInfoMmfName);
         _regInfoObjectSender = new BinaryObjectSender(regInfoDataSender);

         var notificationMmfName = string.Format("MMF_CON_NTF_{0}", appId);

         var notificationDataReceiver = new MmfDataReceiver(notificationMmfName);
         _notifObjectReceiver = new BinaryObjectReceiver(notificationDataReceiver);
         // Subscribed at construction, so reports can arrive even before Connect, once the service
         // knows this app id.
         _notifObjectReceiver.SubscribeForDataReceiving(NotificationCallback);

         Sync.FinishInitialization();
      }

      #endregion constructor

      #region public members

      /// <summary>
      /// Use for connecting to CLR topology service.
      /// Until client does not call this method, it will not be notified abot connected platforms.
      /// </summary>
      public void Connect()
      {
         Sync.ExecuteEnsuringNotDisposed(() =>
         {
            if (_isConnected)
            {
               return;
            }

            var regInfo = new RegistrationInfo
            {
               AppId = _appId,
               Register = true
            };

            // If Send throws, _isConnected stays false and a later Connect retries the
            // registration.
            _regInfoObjectSender.Send(regInfo);

            _isConnected = true;
         });
      }

      #endregion public memebers

      #region private members

      /// <summary>
      /// Unregisters even when Connect was never called; a send failure is swallowed so the
      /// receiver is still disposed.
      /// </summary>
      protected override void HandleDisposing()
      {
         try
         {
            var regInfo = new RegistrationInfo
            {
               AppId = _appId,
               Register = false
            };

            _regInfoObjectSender.Send(regInfo);
         }
         catch
         {
            // Nothing to do.
            // Whatever close reason there is, we should try to unregister ourself from receiver
            // (because it won't know we've disconnected) but ignore all exceptions.
         }

         _notifObjectReceiver.Dispose();
      }

      private void NotificationCallback(object instance)
      {
         // Objects of any other type are ignored, and no event is raised for them.
         var platforms = instance as PlatformInfo[];

         if (platforms != null)
         {
            OnConnectedPlatformsReported(new ConnectedPlatformsReportedEventArgs(platforms));
         }
      }

      private void OnConnectedPlatformsReported(ConnectedPlatformsReportedEventArgs e)
      {
         // The handler is copied first so that a subscriber removed on another thread cannot leave
         // a null to invoke.
         var handler = ConnectedPlatformsReported;

         if (handler != null)
         {
            handler(this, e);
         }
      }

      #endregion private members
   }
}
