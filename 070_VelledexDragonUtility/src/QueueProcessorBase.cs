using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Velledex.Dragon.Utility
{
    /// <summary>
    /// Hands queued items to a worker thread in the order they were queued, so the caller does not
    /// wait for the work. One worker runs at a time: it starts when an item arrives at an idle
    /// queue and ends when the queue is empty. An exception from the work is traced and the
    /// worker goes on with the next items.
    /// </summary>
    public abstract class QueueProcessorBase<T>
    {
        private readonly object _sync = new object();
        private readonly Queue<T> _queue = new Queue<T>();
        private readonly bool _isBackground;
        private readonly bool _takesBatches;
        private bool _isRunning;

        /// <param name="isBackground">False keeps the process alive until the queued items are handled.</param>
        /// <param name="takesBatches">True hands every queued item over at once, false one at a time.</param>
        private protected QueueProcessorBase(bool isBackground, bool takesBatches)
        {
            _isBackground = isBackground;
            _takesBatches = takesBatches;
        }

        public void Enqueue(T item)
        {
            lock (_sync)
            {
                _queue.Enqueue(item);
                if (_isRunning)
                {
                    return;
                }

                _isRunning = true;
            }

            new Thread(Run) { IsBackground = _isBackground, Name = GetType().Name }.Start();
        }

        private protected abstract void Handle(List<T> items);

        private void Run()
        {
            while (true)
            {
                List<T> items;
                lock (_sync)
                {
                    if (_queue.Count == 0)
                    {
                        _isRunning = false;
                        return;
                    }

                    if (_takesBatches)
                    {
                        items = new List<T>(_queue);
                        _queue.Clear();
                    }
                    else
                    {
                        items = new List<T> { _queue.Dequeue() };
                    }
                }

                try
                {
                    Handle(items);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(string.Format("{0}: processing failed: {1}", GetType().Name, ex));
                }
            }
        }
    }
}
