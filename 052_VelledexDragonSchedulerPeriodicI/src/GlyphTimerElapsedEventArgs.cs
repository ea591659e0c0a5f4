/*
 * Glyph timer event data: the constructor sets only the elapsed time, leaving ImageIndex at 0 and
 * ShowGlyph false until set.
 */
using System;

namespace Velledex.Dragon.Scheduler.Periodic.Interface
{
    public class GlyphTimerElapsedEventArgs : TimerElapsedEventArgs, IGlyphTimerElapsedEventArgs
    {
        public int ImageIndex { get; set; }
        public bool ShowGlyph { get; set; }

        public GlyphTimerElapsedEventArgs (DateTime elapsedTime) : base(elapsedTime) {}
    } // end of class
} // end of namespace
