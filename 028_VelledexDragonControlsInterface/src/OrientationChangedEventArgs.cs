/*
 * Event data for BeginLayoutChanged and OrientationChanged, carrying a PageOrientation that the
 * constructor fixes.
 */
using System;

namespace Velledex.Dragon.Controls.Interface
{
    public class OrientationChangedEventArgs : EventArgs
    {
        #region - Constructor -

        public OrientationChangedEventArgs(PageOrientation orientation)
        {
            this.Orientation = orientation;
        }
        #endregion

        #region - Properties -

        public PageOrientation Orientation { get; private set; }
        #endregion
    }
}
