/*
 * Implements IProgress<T> so that each report is delivered synchronously on the reporting thread,
 * first to an optional constructor callback and then to ProgressChanged subscribers. Report is
 * implemented explicitly, so callers reach it through the interface, and subclasses can intercept
 * it in OnReport.
 */
using System;
using System.Threading;

namespace Velledex.Dragon.FileTransferUtility.Plugin.Api
{
	public class ProgressEx<T> : IProgress<T>
	{
		private readonly Action<T> _handler;
		private EventHandler<T> _progressChanged;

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
			// This compare-and-swap loop retries until no other thread has changed the delegate
			// between reading it and storing the combined one, so concurrent subscriptions are not
			// lost.
			add {
				EventHandler<T> @event = this._progressChanged;
				EventHandler<T> snapshot;
				do {
					snapshot = @event;
					EventHandler<T> updated = (EventHandler<T>)Delegate.Combine(snapshot, value);
					@event = Interlocked.CompareExchange<EventHandler<T>>(ref this._progressChanged, updated, snapshot);
				} while (@event != snapshot);
			}
			remove {
				EventHandler<T> @event = this._progressChanged;
				EventHandler<T> snapshot;
				do {
					snapshot = @event;
					EventHandler<T> updated = (EventHandler<T>)Delegate.Remove(snapshot, value);
					@event = Interlocked.CompareExchange<EventHandler<T>>(ref this._progressChanged, updated, snapshot);
				} while (@event != snapshot);
			}
		}

		protected virtual void OnReport(T value)
		{
			var method = this._handler;
			EventHandler<T> action = this._progressChanged;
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
