using System;
using System.Threading;
using Velledex.Dragon.Utility;
using Xunit;

namespace Velledex.Tests.Utility
{
    public class NamedLockTests
    {
        [Fact]
        public void LockKeepsOthersWaitingUntilItIsDisposed()
        {
            var name = Guid.NewGuid().ToString("N");
            var acquired = new ManualResetEvent(false);
            var first = NamedLock.Create(name);

            var other = new Thread(() =>
            {
                using (NamedLock.Create(name))
                {
                    acquired.Set();
                }
            });
            other.Start();

            Assert.False(acquired.WaitOne(300));
            Assert.True(NamedLock.IsLocked(name));
            first.Dispose();
            Assert.True(acquired.WaitOne(5000));
            other.Join();
        }

        [Fact]
        public void TryCreateFailsWhileTheNameIsHeld()
        {
            var name = Guid.NewGuid().ToString("N");
            IDisposable held;
            IDisposable second;

            Assert.False(NamedLock.IsLocked(name));
            Assert.True(NamedLock.TryCreate(name, out held));
            Assert.False(NamedLock.TryCreate(name, out second));
            Assert.Null(second);
            held.Dispose();
            Assert.False(NamedLock.IsLocked(name));
        }
    }
}
