/*
 * Event data for IFrame.ApplicationClosed naming the application and page left and those shown
 * next. The constructor sets nothing, so whoever raises the event assigns each property afterward,
 * and any left unset stays null.
 */
using System;

namespace Velledex.Dragon.Controls.Interface
{
    public sealed class ApplicationClosedEventArgs : EventArgs
    {
        #region - Constructor -

        public ApplicationClosedEventArgs()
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
