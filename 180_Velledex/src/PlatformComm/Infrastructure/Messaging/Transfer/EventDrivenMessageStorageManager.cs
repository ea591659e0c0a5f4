using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using Velledex.PlatformComm.Infrastructure.Messaging.Common;
using Velledex.PlatformComm.Infrastructure.Messaging.MessageStorage;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Transfer
{
	/// <summary>
	/// Store and forward between the message storage and the transfer service. The head of each
	/// queue of stored messages with status Sent goes to the next platform on its route; a
	/// message that arrives is stored (Received when it is for this platform, Sent when it is to
	/// be forwarded) and confirmed to the platform it came from; a confirmation ends this
	/// platform's part: the stored copy is deleted and the delivery reported. The work runs on one
	/// thread, woken by the storage's, the transfer's and the connected platforms' events and once
	/// a second for the messages that wait for a route or for a lost confirmation.
	/// </summary>
	public sealed class EventDrivenMessageStorageManager : CompositeResource, IMessageStorageManager
	{
		private const int PassIntervalMilliseconds = 1000;
		private const int ConfirmationTimeoutSeconds = 30;

		private readonly ILog _log = LogManager.Logger;
		private readonly IMessageStorage _messageStorage;
		private readonly IMessageTransferService _messageTransferService;
		private readonly MmfConnectedPlatformsService _connectedPlatformsService;
		private readonly string _currentPlatform;
		private readonly int _maxQueuedSendRequests;
		private readonly SendRequestsManager _sendRequests = new SendRequestsManager();
		private readonly Dictionary<string, DateTime> _awaitingConfirmation = new Dictionary<string, DateTime>();
		private readonly HashSet<string> _reportedAsNotSent = new HashSet<string>();
		private readonly AutoResetEvent _workAvailable = new AutoResetEvent(true);

		public event EventHandler<MessageDeliveredEventArgs> MessageDelivered;
		public event EventHandler<MessageSentEventArgs> MessageNotSent;

		/// <param name="messageDeliveryTracker">The tracker of the messages sent here; it follows
		/// this manager's events.</param>
		/// <param name="maxQueuedSendRequests">How many messages may wait in the platforms' send
		/// queues at once.</param>
		public EventDrivenMessageStorageManager(IMessageStorage messageStorage, IMessageDeliveryTracker messageDeliveryTracker,
			IMessageTransferService messageTransferService, IConnectedPlatformsService connectedPlatformsService,
			string currentPlatform, int maxQueuedSendRequests)
			: base(messageTransferService)
		{
			if (messageStorage == null)
				throw new ArgumentNullException("messageStorage");
			if (messageDeliveryTracker == null)
				throw new ArgumentNullException("messageDeliveryTracker");
			if (connectedPlatformsService == null)
				throw new ArgumentNullException("connectedPlatformsService");
			if (string.IsNullOrEmpty(currentPlatform))
				throw new ArgumentException("The current platform cannot be empty", "currentPlatform");
			if (maxQueuedSendRequests < 1)
				throw new ArgumentOutOfRangeException("maxQueuedSendRequests", "At least one send request must be allowed");

			_messageStorage = messageStorage;
			_messageTransferService = messageTransferService;
			_currentPlatform = currentPlatform;
			_maxQueuedSendRequests = maxQueuedSendRequests;

			_messageStorage.MessagesInserted += StorageChanged;
			_messageStorage.MessagesStatusUpdated += StorageChanged;
			_messageTransferService.MessageReceived += TransferServiceMessageReceived;
			_messageTransferService.MessageConfirmationReceived += TransferServiceMessageConfirmationReceived;
			_sendRequests.RequestProcessed += SendRequestProcessed;
			// The host's service tells when the platforms change; other services are only reported to.
			_connectedPlatformsService = connectedPlatformsService as MmfConnectedPlatformsService;
			if (_connectedPlatformsService != null)
			{
				_connectedPlatformsService.ConnectedPlatformsReported += ConnectedPlatformsReported;
			}

			var thread = new Thread(SendUntilDisposed) { IsBackground = true, Name = string.Format("MSG STORAGE MANAGER of '{0}'", currentPlatform) };
			thread.Start();

			Sync.FinishInitialization();

			_messageTransferService.StartMessageManagement();
		}

		protected override void HandleDisposing()
		{
			_messageStorage.MessagesInserted -= StorageChanged;
			_messageStorage.MessagesStatusUpdated -= StorageChanged;
			_messageTransferService.MessageReceived -= TransferServiceMessageReceived;
			_messageTransferService.MessageConfirmationReceived -= TransferServiceMessageConfirmationReceived;
			_sendRequests.RequestProcessed -= SendRequestProcessed;
			if (_connectedPlatformsService != null)
			{
				_connectedPlatformsService.ConnectedPlatformsReported -= ConnectedPlatformsReported;
			}

			_workAvailable.Set();

			base.HandleDisposing();
		}

		private void SendUntilDisposed()
		{
			while (!IsDisposed)
			{
				_workAvailable.WaitOne(PassIntervalMilliseconds);
				try
				{
					SendPendingMessages();
				}
				catch (ObjectDisposedException)
				{
					break;
				}
				catch (Exception ex)
				{
					_log.Warn("{0}: an exception is caught while sending the stored messages: {1}", _currentPlatform, ex);
				}
			}
		}

		private void SendPendingMessages()
		{
			var queued = new HashSet<string>(_sendRequests.GetActive());
			var heads = _messageStorage.GetHeaders()
				.Where(h => h.IsQueueHead && h.Status == MessageStatus.Sent && !h.DestinationAddress.Server.Cmp(_currentPlatform))
				.ToList();

			foreach (var header in heads)
			{
				if (IsDisposed || queued.Count >= _maxQueuedSendRequests)
				{
					break;
				}

				if (queued.Contains(header.Id) || IsAwaitingConfirmation(header.Id))
				{
					continue;
				}

				var message = _messageStorage.GetMessages(new[] { header.Id }).FirstOrDefault();
				if (message == null)
				{
					continue;
				}

				var request = _messageTransferService.Send(message);
				if (request == null)
				{
					ReportNotSent(message);
					continue;
				}

				lock (_awaitingConfirmation)
				{
					_awaitingConfirmation[header.Id] = DateTime.Now;
				}
				queued.Add(header.Id);
				_sendRequests.AddRequest(request, header.Id);
				_log.Trace("{0}: message {1} has been handed to the transfer service", _currentPlatform, header.Id);
			}
		}

		/// <summary>
		/// A message sent but not confirmed in time is sent again; the receiving storage keeps
		/// one copy of each id.
		/// </summary>
		private bool IsAwaitingConfirmation(string messageId)
		{
			lock (_awaitingConfirmation)
			{
				DateTime sent;
				return _awaitingConfirmation.TryGetValue(messageId, out sent)
					&& (DateTime.Now - sent).TotalSeconds < ConfirmationTimeoutSeconds;
			}
		}

		/// <summary>
		/// A message without a route waits for one, unless its delivery is not guaranteed: then its
		/// failure is reported once.
		/// </summary>
		private void ReportNotSent(IMessage message)
		{
			if (message.Header.DeliveryType == MessageDeliveryType.Guaranteed)
			{
				return;
			}

			lock (_reportedAsNotSent)
			{
				if (!_reportedAsNotSent.Add(message.Header.Id))
				{
					return;
				}
			}

			_log.Trace("{0}: no route for message {1}", _currentPlatform, message.Header.Id);
			var handler = MessageNotSent;
			if (handler != null)
			{
				handler(this, new MessageSentEventArgs(message));
			}
		}

		private void TransferServiceMessageReceived(object sender, MessageReceivedEventArgs e)
		{
			var message = e.Message;
			var isForThisPlatform = message.Header.DestinationAddress.Server.Cmp(_currentPlatform);
			try
			{
				message.Header.Status = isForThisPlatform ? MessageStatus.Received : MessageStatus.Sent;
				_messageStorage.Insert(message, true);
				_messageTransferService.ConfirmReceiving(e.PlatformName, message.Header.Id,
					isForThisPlatform ? ConfirmationType.Delivered : ConfirmationType.Received);
				_log.Trace("{0}: message {1} from '{2}' has been stored", _currentPlatform, message.Header.Id, e.PlatformName);
			}
			catch (Exception ex)
			{
				// Not confirmed, so the sending platform sends it again.
				_log.Warn("{0}: failed to store message {1}: {2}", _currentPlatform, message.Header.Id, ex);
			}
		}

		private void TransferServiceMessageConfirmationReceived(object sender, MessageConfirmationReceivedEventArgs e)
		{
			_log.Trace("{0}: message {1} confirmed by '{2}' as {3}", _currentPlatform, e.MessageId, e.PlatformName, e.ConfirmationType);
			try
			{
				_messageStorage.Delete(e.MessageId, true);
			}
			catch (Exception ex)
			{
				_log.Warn("{0}: failed to delete the confirmed message {1}: {2}", _currentPlatform, e.MessageId, ex);
			}

			lock (_awaitingConfirmation)
			{
				_awaitingConfirmation.Remove(e.MessageId);
			}

			var handler = MessageDelivered;
			if (handler != null)
			{
				handler(this, new MessageDeliveredEventArgs(e.MessageId));
			}

			_workAvailable.Set();
		}

		private void StorageChanged(object sender, MessageIdsEventArgs e)
		{
			_workAvailable.Set();
		}

		private void SendRequestProcessed(object sender, EventArgs e)
		{
			_workAvailable.Set();
		}

		private void ConnectedPlatformsReported(object sender, ConnectedPlatformsReportedEventArgs e)
		{
			_workAvailable.Set();
		}
	}
}
