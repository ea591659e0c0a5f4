using System.Collections.Generic;

namespace Velledex.Dragon.Utility
{
    /// <summary>
    /// Processes queued items one at a time, in order, on the worker thread.
    /// </summary>
    public abstract class QueueProcessor<T> : QueueProcessorBase<T>
    {
        protected QueueProcessor()
            : this(true)
        {
        }

        protected QueueProcessor(bool isBackground)
            : base(isBackground, false)
        {
        }

        protected abstract void Process(T item);

        private protected override void Handle(List<T> items)
        {
            foreach (var item in items)
            {
                Process(item);
            }
        }
    }
}
