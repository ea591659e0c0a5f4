// Stand-in for OpenNETCF.Drawing.GraphicsEx and FontEx of the OpenNETCF library (GDI drawing for
// the Compact Framework). They hand on to System.Drawing's Graphics and Font.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace OpenNETCF.Drawing
{
    public class FontEx : IDisposable
    {
        public FontEx(string name, float size, FontStyle style)
        {
            Font = new Font(name, size, style);
        }

        internal Font Font { get; private set; }

        public void Dispose()
        {
            Font.Dispose();
        }
    }

    public class GraphicsEx : IDisposable
    {
        private readonly Graphics _graphics;

        private GraphicsEx(Graphics graphics)
        {
            _graphics = graphics;
        }

        public static GraphicsEx FromControl(Control control)
        {
            return new GraphicsEx(control.CreateGraphics());
        }

        public SizeF MeasureString(string text, FontEx font)
        {
            return _graphics.MeasureString(text ?? string.Empty, font.Font);
        }

        public void Dispose()
        {
            _graphics.Dispose();
        }
    }
}
