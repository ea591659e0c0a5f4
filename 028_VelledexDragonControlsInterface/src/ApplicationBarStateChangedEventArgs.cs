/*
 * Event data for IApplicationBar.StateChanged reporting whether the bar's menu is visible; the
 * flag is set once by the constructor.
 */
using System;

namespace Velledex.Dragon.Controls.Interface
{
    public class ApplicationBarStateChangedEventArgs : EventArgs
    {
        #region - Constructor -

        public ApplicationBarStateChangedEventArgs(bool isMenuVisible)
        {
            this.IsMenuVisible = isMenuVisible;
        }
        #endregion

        #region - Properties -

        public bool IsMenuVisible { get; private set; }
        #endregion
    }
}
