using System;
using System.Drawing;

namespace EvreRex.Common
{
    public delegate void GraphicsChangedEventHandler(object sender, EventArgs args);

    /// <summary>
    /// A control whose children draw over its picture: they copy their area of it and repaint
    /// when it changes.
    /// </summary>
    public interface IControlBitmap
    {
        event GraphicsChangedEventHandler GraphicsChanged;

        void GetMyBackground(Graphics gfx, Rectangle area);
    }
}
