/*
 * Draws a horizontal line in the passed color across the bounds' full width at their vertical
 * midpoint.
 */
using System.Drawing;

namespace EvreRex.TransparentControls.Primitives
{
    public class HorizontalLine : PrimitiveBase
    {
        protected override void DrawContent(Graphics graphics, Color color, Rectangle actualGfxBounds)
        {
            using (Pen borderPen = new Pen(color))
            {
                // Integer division rounds down, so Y 10 with Height 5 puts the line at y 12.
                graphics.DrawLine(borderPen,
                    actualGfxBounds.Left, actualGfxBounds.Y + (actualGfxBounds.Height / 2),
                    actualGfxBounds.Right, actualGfxBounds.Y + (actualGfxBounds.Height / 2));
            }
        }
    }
}
