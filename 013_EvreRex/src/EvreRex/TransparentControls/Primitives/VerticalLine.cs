/*
 * Draws a vertical line in the passed color across the bounds' full height at their horizontal
 * midpoint.
 */
using System.Drawing;

namespace EvreRex.TransparentControls.Primitives
{
    public class VerticalLine : PrimitiveBase
    {
        protected override void DrawContent(Graphics graphics, Color color, Rectangle actualGfxBounds)
        {
            using (Pen borderPen = new Pen(color))
            {
                // Integer division rounds down, so X 0 with Width 7 puts the line at x 3.
                graphics.DrawLine(borderPen,
                    actualGfxBounds.X + (actualGfxBounds.Width / 2), actualGfxBounds.Top,
                    actualGfxBounds.X + (actualGfxBounds.Width / 2), actualGfxBounds.Bottom);
            }
        }
    }
}
