using System;
using System.Windows.Forms;
using Velledex.Dragon.Navigation;
using Velledex.Dragon.Navigation.Interface;

namespace Velledex.Dragon.Controls.Presenters
{
    #region Public Members

    /// <summary>
    /// Defines the interface to the StatusBarPresenter.
    /// </summary>
    public interface IStatusBarPresenter
    {
        /// <summary>
        /// Display the control and give it control to the UI thread.
        /// </summary>
        /// <param name="dynamicMode">Display the control dynamically on the screen, not on a control.</param>
        void Display(bool dynamicMode);

        /// <summary>
        /// Passes the request on to start the animated status bar icon, with count images changing
        /// every interval.
        /// </summary>
        void StartGlyph(int interval, int count);

        /// <summary>
        /// Works like StartGlyph(interval, count) and also stops the animation after duration.
        /// </summary>
        void StartGlyph(int interval, int count, TimeSpan duration);

        /// <summary>
        /// Stops the animated status bar icon.
        /// </summary>
        void StopGlyph();
    }

    #endregion
}
