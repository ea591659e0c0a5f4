#region

using System;
using Velledex.Dragon.Common.Interface;

#endregion

namespace Velledex.Dragon.Common.Interface
{
    /// <summary>
    ///   Manage application lifecycle
    /// </summary>
    public interface IApplicationLifecycle
    {
        #region Events & Delegates

        /// <summary>
        /// Occurs when [activated].
        /// </summary>
        event EventHandler<ActivatedEventArgs> Activated;

        /// <summary>
        ///   Occurs when [closing].
        /// </summary>
        event EventHandler<ClosingEventArgs> Closing;

        /// <summary>
        /// Occurs when [deactivated].
        /// </summary>
        event EventHandler<DeactivatedEventArgs> Deactivated;

        /// <summary>
        ///   Occurs when [launching].
        /// </summary>
        event EventHandler<LaunchingEventArgs> Launching;

        #endregion
    }
}
