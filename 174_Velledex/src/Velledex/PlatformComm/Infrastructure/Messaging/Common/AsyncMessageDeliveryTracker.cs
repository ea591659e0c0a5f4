/*
 * Tracks each sent message from StartTracking until it is confirmed delivered, reported failed or
 * runs out of time, then reports the outcome to the callback registered for the message's source
 * application. Delivery and not-sent events from the storage manager, like the public MarkAs
 * calls, only end or fail the matching tracked entry. A timer polls all entries every tracking
 * delay, removes the finished ones and reports each on its own background thread. Timed-out or
 * failed not-guaranteed messages are also deleted from storage. The entry map and the callback map
 * are shared by caller, event and timer threads and are touched only inside Sync calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using System.Diagnostics;
using Velledex.PlatformComm.Infrastructure.Messaging.MessageStorage;
using Velledex.PlatformComm.Infrastructure.Messaging.Transfer;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Common
{
	/// <include file='../../Common/Include/MessageBroker.xml' path='AsyncMessageDeliveryTracker/Class'/>
	public sealed class AsyncMessageDeliveryTracker : CompositeResource, IMessageDeliveryTracker
	{
		#region Private constants
		/// <summary>
		/// Default timer period, in milliseconds, between polls of the tracked deliveries.
		/// </summary>
		private const Int32 TrackingDelayMillisecondsDefault = 100;
		/// <summary>
		/// Default confirmation time, in milliseconds, for a not-guaranteed message whose header
		/// timeout is 0.
		/// </summary>
		private const Int32 NotGuaranteedConfirmationTimeoutDefault = 5000;
		#endregion

		#region Private fields
		private readonly ILog _log = LogManager.Logger;

		private readonly IMessageStorageManager _messageStorageManager;
		private readonly IMessageStorage _messageStorage;
		private readonly String _currentPlatform;
		private readonly Int32 _notGuaranteedConfirmationTimeout;

		/// <summary>
		/// Fires CheckDeliveries at once and then every tracking-delay milliseconds until the
		/// tracker is disposed.
		/// </summary>
		private readonly Timer _deliveryCheckTimer;

		//  - String is App Id
		private readonly Dictionary<String, MessageDeliveredDelegate> _registeredCallbacks = new Dictionary<String, MessageDeliveredDelegate>();

		//  - String is Message Id
		private readonly Dictionary<String, ItemDelivery<IMessage>> _deliveries = new Dictionary<String, ItemDelivery<IMessage>>();

		public Boolean SpawnedThreadExited { get; set; }
		#endregion

		#region Constructor

		/// <summary>
		/// Uses the 100 ms tracking delay and the 5000 ms not-guaranteed timeout.
		/// </summary>
		public AsyncMessageDeliveryTracker(
			IMessageStorageManager messageStorageManager,
			IMessageStorage messageStorage,
			String currentPlatform)
			: this(
				messageStorageManager, 
				messageStorage,
				currentPlatform,
				TrackingDelayMillisecondsDefault,
				NotGuaranteedConfirmationTimeoutDefault)
		{
		}

		public AsyncMessageDeliveryTracker(
			IMessageStorageManager messageStorageManager,
			IMessageStorage messageStorage,
			String currentPlatform,
			Int32 trackingDelay,
			Int32 notGuaranteedConfirmationTimeout)
			: base(messageStorageManager)
		{
			// Both periods must be positive; zero or negative values are rejected before any field
			// is set or event subscribed.
			if (trackingDelay <= 0)
			{
				throw new ArgumentOutOfRangeException("trackingDelay");
			}
			if (notGuaranteedConfirmationTimeout <= 0)
			{
				throw new ArgumentOutOfRangeException("notGuaranteedConfirmationTimeout");
			}
			if (messageStorageManager == null)
			{
				_log.Error("The message storage manager is null");
				throw new ArgumentNullException("messageStorageManager");
			}
			if (messageStorage == null)
			{
				_log.Error("The message storage is null");
				throw new ArgumentNullException("messageStorage");
			}

			_messageStorageManager = messageStorageManager;
			_messageStorage = messageStorage;
			_currentPlatform = currentPlatform;
			_notGuaranteedConfirmationTimeout = notGuaranteedConfirmationTimeout;

			// These events are the route by which confirmations and send failures from the storage
			// manager reach the tracked entries.
			_messageStorageManager.MessageDelivered += MessageStorageManagerMessageDelivered;
			_messageStorageManager.MessageNotSent += MessageStorageManagerMessageNotSent;

			_deliveryCheckTimer = new Timer(CheckDeliveries, null, 0, trackingDelay);
			
			base.Sync.FinishInitialization();
		}
		#endregion

		#region IMessageDelivery implementation

		/// <include file='../../Common/Include/MessageBroker.xml' path='AsyncMessageDeliveryTracker/Method[@name="StartTracking"]/docs/*' />
		public void StartTracking(IMessage message)
		{
			_log.Trace("Starting to track a message: {0}", message);
			if (message == null)
			{
				_log.Error("The message is null");
				throw new ArgumentNullException("message");
			}
			Sync.ExecuteEnsuringNotDisposed(() => 
				{
					// Ids are unique in the map; tracking the same id twice throws instead of
					// replacing the running entry.
					if (_deliveries.ContainsKey(message.Header.Id))
					{
						_log.Error("The message is already being tracked");
						throw new ArgumentException("The message is already being tracked", "message");
					}
					var delivery = new ItemDelivery<IMessage>(message);
					if (
						(message.Header.DeliveryType == MessageDeliveryType.NotGuaranteed) &&
						(message.Header.MessageDeliveryTimeout == 0))
					{
						// A not-guaranteed message with no timeout of its own falls back to the
						// configured confirmation timeout, 5000 ms by default; every other message
						// uses its header timeout as given.
						delivery.Start(_notGuaranteedConfirmationTimeout);
					}
					else
					{
						delivery.Start(message.Header.MessageDeliveryTimeout);
					}
					_deliveries.Add(message.Header.Id, delivery);
				});
			_log.Trace("The tracking has been started");
		}

		/// <include file='../../Common/Include/MessageBroker.xml' path='AsyncMessageDeliveryTracker/Method[@name="RegisterCallback"]/docs/*' />
		public void RegisterCallback(String appId, MessageDeliveredDelegate callback)
		{
			_log.Trace("Registering an app id for message delivering: {0}", appId);
			if (String.IsNullOrEmpty(appId))
			{
				_log.Error("The app id is empty");
				throw new ArgumentException("The app id is empty", "appId");
			}
			if (callback == null)
			{
				_log.Error("The callback is null");
				throw new ArgumentNullException("callback");
			}
			Sync.ExecuteEnsuringNotDisposed(() =>
				{
					if (_registeredCallbacks.ContainsKey(appId))
					{
						_registeredCallbacks[appId] = callback;
					}
					else
					{
						_registeredCallbacks.Add(appId, callback);
					}
				});
			_log.Trace("The app id has been registered for message delivering");
		}

		/// <include file='../../Common/Include/MessageBroker.xml' path='AsyncMessageDeliveryTracker/Method[@name="UnregisterCallback"]/docs/*' />
		public void UnregisterCallback(String appId)
		{
			_log.Trace("Unregistering an app id from message delivering: {0}", appId);
			if (String.IsNullOrEmpty(appId))
			{
				_log.Error("The app id is empty");
				throw new ArgumentException("The app id is empty", "appId");
			}
			Sync.ExecuteEnsuringNotDisposed(() =>
				{
					if (!_registeredCallbacks.ContainsKey(appId))
					{
						_log.Error("The app id is not registered for message delivering");
						throw new ArgumentException("The app id is not registered for message delivering", "appId");
					}
					_registeredCallbacks.Remove(appId);
				});
			_log.Trace("The app id has been unregistered from message delivering");
		}

		/// <include file='../../Common/Include/MessageBroker.xml' path='AsyncMessageDeliveryTracker/Method[@name="MarkAsDelivered"]/docs/*' />
		[SuppressMessage("Microsoft.Design", "CA1062: Validate arguments of public methods")]
		public void MarkAsDelivered(String messageId)
		{
			if (messageId == null)
			{
				_log.Error("The message is null");
				throw new ArgumentNullException("messageId");
			}
			_log.Trace("Marking a message as a delivered one: {0}", messageId);
			// An id the tracker does not hold is ignored by the internal call rather than reported
			// as an error.
			MarkAsDeliveredInternal(messageId);
		}

		/// <include file='../../Common/Include/MessageBroker.xml' path='AsyncMessageDeliveryTracker/Method[@name="MarkAsFailed"]/docs/*' />
		[SuppressMessage("Microsoft.Design", "CA1062: Validate arguments of public methods")]
		public void MarkAsFailed(String messageId)
		{
			if (messageId == null)
			{
				_log.Error("The messageId is null");
				throw new ArgumentNullException("messageId");
			}
			_log.Trace("Marking a message as a delivered one: {0}", messageId);
			MarkAsFailedInternal(messageId);
		}
		#endregion

		#region CompositeResource
		protected override void HandleDisposing()
		{
			// Prepare to dispose owned resources
			_messageStorageManager.MessageDelivered -= MessageStorageManagerMessageDelivered;
			_messageStorageManager.MessageNotSent -= MessageStorageManagerMessageNotSent;
			// The events are removed before the timer, so late confirmations stop reaching the
			// entries; disposing the timer stops further scheduled polls.
			_deliveryCheckTimer.Dispose();

			// Dispose itself
			base.HandleDisposing();
			_log.Trace("The message tracker has been disposed");
		}
		#endregion

		#region Private methods

		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		private void CheckDeliveries(object state)
		{
			try
			{
				// Collect delivery that have to been complited.
				var deliveries = Sync.ExecuteEnsuringNotDisposed(
					() => _deliveries.Values.ToList()
						.Where(d =>						{
							// An entry counts as finished once it is started and is delivered,
							// timed out or failed; removing it here means each outcome is reported
							// only once.
							if (d.IsStarted)
							{
								if (d.IsDelivered || d.IsTimeoutExpired || d.IsFailed )
								{
									_deliveries.Remove(d.Item.Header.Id);
									return true;
								}
							}
							return false;
						}).
						Select(
							d => new
								{
									Delivery = d,
									Callback = _registeredCallbacks.ContainsKey(d.Item.Header.SourceAddress.Application)
										? _registeredCallbacks[d.Item.Header.SourceAddress.Application]
										: null
								})
						.ToList());

				// Callbacks are found by source application id; an entry whose app has none still
				// goes through MakeCallbackAsync so that not-guaranteed cleanup happens.
				foreach (var callbackDelivery in deliveries)
				{
					MakeCallbackAsync(callbackDelivery.Callback, callbackDelivery.Delivery);	
				}
			}
			catch (Exception e)
			{
				// The exception is logged and swallowed so it does not escape the timer thread;
				// the next tick polls again.
				_log.Error("Error on message delivery tracking {0}", e);
			}
		}

		private void MakeCallbackAsync(MessageDeliveredDelegate callback, ItemDelivery<IMessage> delivery)
		{
			// Timeout takes precedence over failure: an entry that both timed out and failed
			// reports TimeoutExpired, and only an entry with neither flag reports Success.
			var deliveryResult = MessageDeliveryResult.Success;
			if (delivery.IsTimeoutExpired)
			{
				deliveryResult = MessageDeliveryResult.TimeoutExpired;
			}
			else if (delivery.IsFailed)
			{
				deliveryResult = MessageDeliveryResult.Fail;
			}

			// A not-guaranteed message that did not succeed is deleted from storage; guaranteed
			// messages stay in storage whatever the result.
			if (delivery.Item.Header.DeliveryType == MessageDeliveryType.NotGuaranteed)
			{
				if (
					(deliveryResult == MessageDeliveryResult.Fail) ||
					(deliveryResult == MessageDeliveryResult.TimeoutExpired)
				)
				{
					_log.Trace("Not guaranteed message delivery of '{0}' failed due to '{1}'. Removing the original message...", delivery.Item, deliveryResult);
					try
					{
						_messageStorage.Delete(delivery.Item.Header.Id, true);
					}
					catch (InvalidOperationException)
					{
						// A failed delete is only traced, so the result callback below is still
						// attempted.
						_log.Trace("Could not delete original message '{0}' when its not guaranteed delivery failed", delivery.Item.Header.Id);
					}
				}
			}
			
			// The result is reported only when a callback exists and the message came from this
			// platform; entries from other servers end here after cleanup.
			if (
				(callback != null) &&
				(delivery.Item.Header.SourceAddress.Server.Cmp(_currentPlatform))
			)
			{
				// Have to make a copy of the app ID in the closure, because the closure executes in another thread
				String callbackAppId = delivery.Item.Header.SourceAddress.Application;
				String threadName = String.Format("MSG DLVRD CLBK for APP ID: '{0}'", callbackAppId);

				// Each report runs on its own background thread, so a slow or throwing callback
				// holds up neither the timer nor other reports; its exceptions are logged with the
				// message text only.
				new Thread(() =>
					{
						try
						{
							callback(delivery.Item.Header.Id, deliveryResult);
						}
						catch (Exception e)
						{
							_log.Warn(
								"An exception is caught while reporting the message delivery result: {0}. App ID: {1}. Message ID: {2}. Suppressing the exception...",
								e.Message,
								callbackAppId,
								delivery.Item.Header.Id);

						}
					}) { IsBackground = true, Name = threadName } .Start();
			}
		}
		
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		private void MessageStorageManagerMessageDelivered(Object sender, MessageDeliveredEventArgs e)
		{
			try
			{
				MarkAsDeliveredInternal(e.MessageId);
			}
			catch (ObjectDisposedException)
			{
				// This means that the tracker is already disposed
				// and we should simply _silently_ ignore the event
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		private void MessageStorageManagerMessageNotSent(Object sender, MessageSentEventArgs e)
		{
			try
			{
				// Failing the entry makes the next timer poll report it as Fail, unless it has
				// also timed out, which reports TimeoutExpired.
				MarkAsFailedInternal(e.Message.Header.Id);
			}
			catch (ObjectDisposedException)
			{
				// This means that the tracker is already disposed
				// and we should simply _silently_ ignore the event
			}
		}

		/// <summary>
		/// Ending an entry only changes its state; removal and the callback wait for the next
		/// CheckDeliveries poll, so reporting lags by up to about one tracking delay.
		/// </summary>
		private void MarkAsDeliveredInternal(String messageId)
		{
			Sync.ExecuteEnsuringNotDisposed(() =>
				{
					if (_deliveries.ContainsKey(messageId))
					{
						_deliveries[messageId].End();
					}
				});
		}
		private void MarkAsFailedInternal(String messageId)
		{
			Sync.ExecuteEnsuringNotDisposed(() =>
				{
					// Unknown ids, such as those already reported and removed by a poll, are
					// ignored.
					if (_deliveries.ContainsKey(messageId))
					{
						_deliveries[messageId].Fail();
					}
				});
		}
		#endregion
	}
}
