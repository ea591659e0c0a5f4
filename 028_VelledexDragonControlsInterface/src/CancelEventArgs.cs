/*
 * This namespace's own cancellable event data, used by IPageNavigation.BackKeyPress and inherited
 * by NavigatingCancelEventArgs.
 */
using System;

namespace Velledex.Dragon.Controls.Interface
{
    public class CancelEventArgs : EventArgs
    {
        /// <summary>
        /// Leaves Cancel at its default of false.
        /// </summary>
        public CancelEventArgs()
        {
        }

        public CancelEventArgs(bool cancel)
        {
            this.Cancel = cancel;
        }

        public bool Cancel { get; set; }
    }
}
