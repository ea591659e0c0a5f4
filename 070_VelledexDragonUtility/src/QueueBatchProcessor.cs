using System;
using System.Collections.Generic;

namespace Velledex.Dragon.Utility
{
    /// <summary>
    /// Processes everything queued since the last batch in one call, then raises ItemsProcessed
    /// with that batch, also when the processing failed part way.
    /// </summary>
    public abstract class QueueBatchProcessor<T> : QueueProcessorBase<T>
    {
        public class ItemsProcessedEventArgs : EventArgs
        {
            public ItemsProcessedEventArgs(IEnumerable<T> items)
            {
                Items = items;
            }

            public IEnumerable<T> Items { get; private set; }
        }

        public event EventHandler<ItemsProcessedEventArgs> ItemsProcessed;

        protected QueueBatchProcessor()
            : this(true)
        {
        }

        protected QueueBatchProcessor(bool isBackground)
            : base(isBackground, true)
        {
        }

        protected abstract void Process(IEnumerable<T> items);

        private protected override void Handle(List<T> items)
        {
            try
            {
                Process(items);
            }
            finally
            {
                var handler = ItemsProcessed;
                if (handler != null)
                {
                    handler(this, new ItemsProcessedEventArgs(items));
                }
            }
        }
    }
}
