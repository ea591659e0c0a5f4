/*
 * Fills an ellipse inscribed in the shape's Bounds, using the shape's Brush.
 */
using System.Drawing;

namespace EvreRex.LineChart
{
    public class BulletCircleShape : Shape
    {
        #region Overrides
        public override void Draw(Graphics gx)
        {
            gx.FillEllipse(this.Brush, Bounds);            
        }
        #endregion
    }
}
