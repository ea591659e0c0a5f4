/*
 * Gives derived classes a one-time disposal hook: the public Dispose and the finalizer both go
 * through DisposeInternal, which calls the abstract Dispose(Boolean) only while the flag is unset
 * and logs a warning on repeat calls. Dispose passes true and the finalizer passes false, so an
 * override can tell which path ran.
 */
using System;
using Velledex.Dragon.Utility.Log;

namespace Velledex.Dragon.Utility
{
    public abstract class DisposableBase : IDisposable
    {
        private readonly ILog _log;
        private Boolean _isDisposed;

        protected abstract void Dispose(Boolean disposing);

        protected DisposableBase()
        {
            _log = LogManager.Logger;
        }

        ~DisposableBase()
        {
            DisposeInternal(false);
        }

        public void Dispose()
        {
            DisposeInternal(true);
            // Skips the finalizer after explicit disposal, so it cannot reach DisposeInternal a
            // second time.
            GC.SuppressFinalize(this);
        }

        protected void EnsureNotDisposed()
        {
            if (_isDisposed)
            {
                _log.Error("The instance is disposed");
                throw new ObjectDisposedException("DisposableBase");
            }
        }

        private void DisposeInternal(Boolean disposing)
        {
            _log.Trace("Disposing the instance");
            if (!_isDisposed)
            {
                Dispose(disposing);
                // Set only after the override returns; if the override throws, the flag stays
                // false and a later call tries again.
                _isDisposed = true;
                _log.Trace("The instance has been disposed");
            }
            else
            {
                _log.Warn("The instance is already disposed. Exiting...");
            }
        }
    }
}
