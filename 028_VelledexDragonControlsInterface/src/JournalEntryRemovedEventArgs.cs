/*
 * Event data passed to IPageNavigation.OnRemovedFromJournal; its constructor takes no arguments
 * and Source can only be set inside this class.
 */
using System;

namespace Velledex.Dragon.Controls.Interface
{
    public sealed class JournalEntryRemovedEventArgs : EventArgs
    {
        #region - Constructor -

        public JournalEntryRemovedEventArgs()
        {
        }
        #endregion

        #region - Properties -

        public IPage Source { get; private set; }
        #endregion
    }
}
