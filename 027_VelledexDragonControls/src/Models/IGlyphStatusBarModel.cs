/*
 * Extends the status bar contract by an image index and an update event.
 */
using System;
using Velledex.Dragon.Controls.Utilities;
using Velledex.Dragon.Scheduler.Periodic.Interface;

namespace Velledex.Dragon.Controls.Models
{
    public interface IGlyphStatusBarModel : IStatusBarModel
    {
        #region Events

        event EventHandler<GlyphTimerElapsedEventArgs> UpdateGlyph;

        #endregion

        #region Str. Members
        
        int ImageIndex { get; }

        #endregion

        #region Public Methods

        /// <summary>
        /// The two Start overloads take an interval and a count, and the second also takes a
        /// duration; Stop takes no arguments.
        /// </summary>
        void Start(int interval, int count);

        void Start(int interval, int count, TimeSpan duration);

        void Stop();

        #endregion
    }
}
