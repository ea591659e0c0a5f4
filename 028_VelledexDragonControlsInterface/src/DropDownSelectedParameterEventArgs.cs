/*
 * Event data for IDialogDropDownTitle.NewParameterSelectedEvent, pairing a selected index with its
 * label. Both are set once by the constructor, and the interface lets consumers read them without
 * depending on this class.
 */
using System;

namespace Velledex.Dragon.Controls.Interface
{
    public class DropDownSelectedParameterEventArgs : EventArgs, IDropDownSelectedParameterEventArgs
    {
        #region - Constructor -

        public DropDownSelectedParameterEventArgs(int index, string label)
        {
            this.SelectedIndex = index;
            this.SelectedLabel = label;
        }
        #endregion

        #region - Properties -

        public int SelectedIndex { get; private set; }
        public string SelectedLabel { get; private set; }

        #endregion
    }
}
