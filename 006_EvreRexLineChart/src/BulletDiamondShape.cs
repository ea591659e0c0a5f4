/*
 * Fills a diamond whose four corners sit at the midpoints of the edges of the shape's Bounds,
 * using the shape's Brush.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace EvreRex.LineChart
{
    public class BulletDiamondShape : Shape
    {
        #region Overrides
        public override void Draw(Graphics gx)
        {
            // The vertices go clockwise from the top. Integer halving rounds down, so Bounds
            // (0,0,11,11) gives (5,0), (11,5), (5,11), (0,5), and odd sizes sit slightly
            // off-centre.
            gx.FillPolygon(this.Brush, new Point[]{
                                                    //Up
                                                    new Point(Bounds.X + Bounds.Width/2, Bounds.Y),
                                                    //Right
                                                    new Point(Bounds.X + Bounds.Width, Bounds.Y + Bounds.Height/2),
                                                    // Down
                                                    new Point(Bounds.X + Bounds.Width/2, Bounds.Y + Bounds.Height),
                                                    // Left
                                                    new Point(Bounds.X, Bounds.Y + Bounds.Height/2)
                                                  }
                                    );
        }
        #endregion
    }
}
