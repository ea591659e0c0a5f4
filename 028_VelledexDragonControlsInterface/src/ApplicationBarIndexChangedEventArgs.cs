/*
 * Carries a selected application bar button index to event handlers; the constructor sets it and
 * the private setter keeps it fixed afterward.
 */
using System;

namespace Velledex.Dragon.Controls.Interface
{
    public class ApplicationBarIndexChangedEventArgs : EventArgs
    {
        #region - Constructor -

        public ApplicationBarIndexChangedEventArgs(int selectedIndex)
        {
            this.SelectedIndex = selectedIndex;
        }
        #endregion

        #region - Properties -

        public int SelectedIndex { get; private set; }
        #endregion
    }
}
