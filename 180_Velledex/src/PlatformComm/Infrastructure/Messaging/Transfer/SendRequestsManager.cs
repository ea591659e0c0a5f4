/*
 * Tracks pending send requests with their message IDs, keyed by request Id, and drops them once
 * processed. AddRequest subscribes to each request's Processed event. When that event fires, the
 * handler unsubscribes and calls GetActive, which removes every processed entry and raises
 * RequestProcessed if any were removed. GetActive then returns the IDs still pending. One lock
 * guards the dictionary throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Transfer
{
	internal class SendRequestsManager
	{
		#region Internal classes

		private class ManagerParameters
		{
			public SendRequest Request { get; set; }
			public String MessageId { get; set; }
		}

		#endregion

		#region Fields

		private readonly object _syncRoot = new object();
		private readonly Dictionary<Guid, ManagerParameters> _sendRequests = new Dictionary<Guid, ManagerParameters>();

		#endregion

		#region Events

		public event EventHandler RequestProcessed;

		#endregion

		#region Methods

		public void AddRequest(SendRequest request, String messageId)
		{
			if (request == null)
			{
				throw new ArgumentNullException("request");
			}

			if (messageId == null)
			{
				throw new ArgumentNullException("messageId");
			}

			lock (_syncRoot)
			{
				// Subscribing before checking IsProcessed means a request finishing in between is
				// not missed. An already-processed request runs the handler now, before its entry
				// is added, so it is removed only on a later GetActive call.
				request.Processed += RequestOnProcessed;
				if (request.IsProcessed)
				{
					RequestOnProcessed(request, EventArgs.Empty); 
				}
				
				// Add throws ArgumentException for a request Id already tracked.
				_sendRequests.Add(request.Id, new ManagerParameters
					                              {
						                              MessageId = messageId,
						                              Request = request
					                              });
			}
		}

		private void RequestOnProcessed(object sender, EventArgs eventArgs)
		{
			lock (_syncRoot)
			{
				try
				{
					((SendRequest)sender).Processed -= RequestOnProcessed;
					// Called for its cleanup and event side effects; the returned list is
					// discarded, and any exception is swallowed.
					GetActive();
				}
				catch (Exception)
				{}
			}
		}

		public IEnumerable<string> GetActive()
		{
			List<string> result = new List<string>();

			lock (_syncRoot)
			{
				bool eventRaise = false;
				// Keys are collected into a list first because the dictionary cannot be changed
				// while it is being enumerated.
				var keysToDelete = _sendRequests.Where(kvp => kvp.Value.Request.IsProcessed).Select(kvp => kvp.Key).ToList();
				
				foreach (var keyValuePair in keysToDelete)
				{
					_sendRequests.Remove(keyValuePair);

					eventRaise = true;
				}

				result.AddRange(_sendRequests.Values.Select(mp => mp.MessageId));

				if (eventRaise)
				{
					EventHandler handler = RequestProcessed;
					if (handler != null)
					{
						// RequestProcessed handlers run while the lock is held.
						handler(this, EventArgs.Empty);
					}
				}
			}

			return result;
		}
		#endregion
	}
}
