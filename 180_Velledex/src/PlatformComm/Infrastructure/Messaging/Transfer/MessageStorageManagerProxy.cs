using System;
using System.Threading;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;

namespace Velledex.PlatformComm.Infrastructure.Messaging.Transfer
{
	/// <summary>
	/// Stands for a storage manager that is built later: the factory runs on a thread of its own,
	/// after the caller that made the proxy has finished, and the built manager's events then
	/// reach the proxy's subscribers.
	/// </summary>
	public sealed class MessageStorageManagerProxy : DisposableResourceBase, IMessageStorageManager
	{
		private readonly ILog _log = LogManager.Logger;
		private readonly Func<IMessageStorageManager> _factory;
		private IMessageStorageManager _messageStorageManager;

		public event EventHandler<MessageDeliveredEventArgs> MessageDelivered;
		public event EventHandler<MessageSentEventArgs> MessageNotSent;

		public MessageStorageManagerProxy(Func<IMessageStorageManager> factory)
		{
			if (factory == null)
				throw new ArgumentNullException("factory");

			_factory = factory;
			Sync.FinishInitialization();

			new Thread(Build) { IsBackground = true, Name = "MSG STORAGE MANAGER BUILDER" }.Start();
		}

		protected override void HandleDisposing()
		{
			var messageStorageManager = Sync.ExecuteSynchronized(() => _messageStorageManager);
			if (messageStorageManager != null)
			{
				messageStorageManager.MessageDelivered -= InnerMessageDelivered;
				messageStorageManager.MessageNotSent -= InnerMessageNotSent;
				messageStorageManager.Dispose();
			}
		}

		private void Build()
		{
			IMessageStorageManager messageStorageManager;
			try
			{
				messageStorageManager = _factory();
			}
			catch (Exception ex)
			{
				_log.Error("Failed to build the message storage manager: {0}", ex);
				return;
			}

			messageStorageManager.MessageDelivered += InnerMessageDelivered;
			messageStorageManager.MessageNotSent += InnerMessageNotSent;

			var disposed = Sync.ExecuteSynchronized(() =>
				{
					_messageStorageManager = messageStorageManager;
					return IsDisposed;
				});
			if (disposed)
			{
				messageStorageManager.Dispose();
			}
		}

		private void InnerMessageDelivered(object sender, MessageDeliveredEventArgs e)
		{
			var handler = MessageDelivered;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void InnerMessageNotSent(object sender, MessageSentEventArgs e)
		{
			var handler = MessageNotSent;
			if (handler != null)
			{
				handler(this, e);
			}
		}
	}
}
