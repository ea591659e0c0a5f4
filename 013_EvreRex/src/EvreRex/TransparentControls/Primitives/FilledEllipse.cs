/*
 * Fills an ellipse inscribed in the given bounds with a solid brush of the passed color, disposing
 * the brush after drawing.
 */
using System.Drawing;

namespace EvreRex.TransparentControls.Primitives
{
    public class FilledEllipse : PrimitiveBase
    {
        protected override void DrawContent(Graphics graphics, Color color, Rectangle myGfxBounds)
        {
            using (SolidBrush brush = new SolidBrush(color))
            {
                graphics.FillEllipse(brush, myGfxBounds);
            }
        }
    }
}
