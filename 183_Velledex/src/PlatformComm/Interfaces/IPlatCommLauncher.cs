using System;

namespace Velledex.PlatformComm.Interfaces
{
    /// <summary>
    /// This interface should be implemented by component that provides ability to ensure that PlatComm process exists and
    /// launch it if it's needed
    /// </summary>
    public interface IPlatCommLauncher : IDisposable
    {
        #region Methods

        /// <summary>
        /// This method should provide guarantee that PlatComm process exists and launch it otherwise
        /// </summary>
        void EnsureExists();

        #endregion
    }
}
