/*
 * Event data for IFrame.ApplicationSwitched, with the same four from/to application and page
 * properties as ApplicationClosedEventArgs. All are publicly settable and start null, since the
 * empty constructor assigns none of them.
 */
using System;

namespace Velledex.Dragon.Controls.Interface
{
    public sealed class ApplicationSwitchedEventArgs : EventArgs
    {
        #region - Constructor -

        public ApplicationSwitchedEventArgs()
        {
        }
        #endregion

        #region - Properties -

        public string FromApplication { get; set; }
        public string FromPage { get; set; }
        public string ToApplication { get; set; }
        public string ToPage { get; set; }
        #endregion
    }
}
