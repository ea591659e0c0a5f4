using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Velledex.Dragon.Utility;
using Xunit;

namespace Velledex.Tests.Utility
{
    public class QueueTests
    {
        private class FailingBatchProcessor : QueueBatchProcessor<int>
        {
            protected override void Process(IEnumerable<int> items)
            {
                throw new InvalidOperationException();
            }
        }

        [Fact]
        public void CallbacksRunInOrderAndGoOnAfterAFailure()
        {
            var processor = new CallbackQueueProcessor();
            var seen = new List<int>();
            var done = new ManualResetEvent(false);

            processor.Enqueue(() => seen.Add(1));
            processor.Enqueue(() => { throw new InvalidOperationException(); });
            processor.Enqueue(() => seen.Add(2));
            processor.Enqueue(() => done.Set());

            Assert.True(done.WaitOne(5000));
            Assert.Equal(new[] { 1, 2 }, seen);
        }

        [Fact]
        public void BatchIsReportedProcessedEvenWhenProcessingFails()
        {
            var processor = new FailingBatchProcessor();
            var reported = new List<int>();
            var done = new ManualResetEvent(false);
            processor.ItemsProcessed += (s, e) => { reported.AddRange(e.Items); done.Set(); };

            processor.Enqueue(5);

            Assert.True(done.WaitOne(5000));
            Assert.Equal(new[] { 5 }, reported);
        }

        [Fact]
        public void ExpiredItemIsStillListedWhenReported()
        {
            var list = new TimeoutedListEx<string>(50);
            var removed = false;
            var done = new ManualResetEvent(false);
            list.Expired += (s, e) => { removed = list.Remove(e.ExpiredItem); done.Set(); };

            list.Add("m1");
            list.Add("m2");
            list.Remove("m2");

            Assert.True(done.WaitOne(5000));
            Assert.True(removed);
            Assert.Empty(list);
        }

        [Fact]
        public void QueuedLockIsReentrantAndExcludesOtherThreads()
        {
            var queuedLock = new QueuedLock();
            var entered = new ManualResetEvent(false);
            var outer = queuedLock.Lock();
            var inner = queuedLock.Lock();

            var other = new Thread(() => { using (queuedLock.Lock()) entered.Set(); });
            other.Start();

            inner.Dispose();
            Assert.False(entered.WaitOne(200));
            outer.Dispose();
            Assert.True(entered.WaitOne(5000));
            other.Join();
        }
    }
}
