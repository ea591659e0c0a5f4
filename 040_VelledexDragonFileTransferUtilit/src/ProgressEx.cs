using System;
using System.Threading;

namespace Velledex.Dragon.FileTransferUtility.Plugin.Api
{
	public class ProgressEx<T> : IProgress<T>
	{
		private readonly Action<T> _handler;
		private EventHandler<T> h;

		public ProgressEx()
		{
		}

		public ProgressEx(Action<T> handler) : this()
		{
			if (handler == null)
				throw new ArgumentNullException("handler");
			this._handler = handler;
		}

		public event EventHandler<T> ProgressChanged {
			add {
				EventHandler<T> @event = this.h;
				EventHandler<T> event2;
				do {
					event2 = @event;
					// Lock-free subscribe: retry until no other thread swapped the delegate
					// between the read and the exchange.
					EventHandler<T> value2 = (EventHandler<T>)Delegate.Combine(event2, value);
					@event = Interlocked.CompareExchange<EventHandler<T>>(ref this.h, value2, event2);
				} while (@event != event2);
			}
			remove {
				EventHandler<T> @event = this.h;
				EventHandler<T> event2;
				do {
					event2 = @event;
					EventHandler<T> value2 = (EventHandler<T>)Delegate.Remove(event2, value);
					@event = Interlocked.CompareExchange<EventHandler<T>>(ref this.h, value2, event2);
				} while (@event != event2);
			}
		}

		protected virtual void OnReport(T value)
		{
			// Both targets are read into locals first, so a concurrent unsubscribe cannot null
			// them between the check and the call.
			var method = this._handler;
			EventHandler<T> action = this.h;
			// Runs synchronously on the reporting thread, unlike Progress<T>, which posts to the
			// captured context.
			if (method != null)
				method(value);
			if (action != null)
				action(this, value);
		}

		void IProgress<T>.Report(T value)
		{
			this.OnReport(value);
		}
	}
}
