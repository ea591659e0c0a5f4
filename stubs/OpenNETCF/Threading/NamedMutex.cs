// Stand-in for OpenNETCF.Threading.NamedMutex of the OpenNETCF library (a named mutex of the
// Compact Framework). It hands on to the framework's System.Threading.Mutex.
using System.Threading;

namespace OpenNETCF.Threading
{
    public class NamedMutex : WaitHandle
    {
        private readonly Mutex _mutex;

        public NamedMutex(bool initiallyOwned, string name)
        {
            _mutex = new Mutex(initiallyOwned, name);
        }

        public NamedMutex(bool initiallyOwned, string name, out bool createdNew)
        {
            _mutex = new Mutex(initiallyOwned, name, out createdNew);
        }

        private NamedMutex(Mutex mutex)
        {
            _mutex = mutex;
        }

        /// <summary>
        /// Opens a mutex that another caller created; throws WaitHandleCannotBeOpenedException when
        /// there is none of that name.
        /// </summary>
        public static NamedMutex OpenExisting(string name)
        {
            try
            {
                return new NamedMutex(Mutex.OpenExisting(name));
            }
            catch (System.Threading.WaitHandleCannotBeOpenedException ex)
            {
                throw new WaitHandleCannotBeOpenedException(ex.Message);
            }
        }

        public void ReleaseMutex()
        {
            _mutex.ReleaseMutex();
        }

        public override bool WaitOne()
        {
            return _mutex.WaitOne();
        }

        public override bool WaitOne(int millisecondsTimeout, bool exitContext)
        {
            return _mutex.WaitOne(millisecondsTimeout, exitContext);
        }

        protected override void Dispose(bool explicitDisposing)
        {
            if (explicitDisposing)
            {
                _mutex.Dispose();
            }

            base.Dispose(explicitDisposing);
        }
    }
}
