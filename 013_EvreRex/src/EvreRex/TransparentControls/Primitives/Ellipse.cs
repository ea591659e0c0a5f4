/*
 * Outlines an ellipse inscribed in the given bounds with a default-width pen of the passed color,
 * disposed afterwards.
 */
using System.Drawing;

namespace EvreRex.TransparentControls.Primitives
{
    public class Ellipse : PrimitiveBase
    {
        protected override void DrawContent(Graphics graphics, Color color, Rectangle myGfxBounds)
        {
            using (Pen pen = new Pen(color))
            {
                graphics.DrawEllipse(pen, myGfxBounds);
            }
        }
    }
}
