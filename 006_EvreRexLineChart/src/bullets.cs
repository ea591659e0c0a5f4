/*
 * Small marker shapes, one of which LegendItemShape uses as its default bullet. Each draws inside
 * its Bounds in the shape's colour, either filled with the inherited Brush or stroked with a pen
 * whose width grows with the marker's size.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;



namespace EvreRex.LineChart
{

    public class BulletPlusShape : Shape
    {
        public override void Draw(Graphics gx)
        {
            // The pen is a fifth of the larger side wide, using integer division, so a 10 by 10
            // bullet gets a 2-pixel pen.
            Pen p = new Pen(ShapeColor, Math.Max(Bounds.Width, Bounds.Height) / 5);

            // A vertical line and a horizontal line through the centre form the plus.
            gx.DrawLine(p, Bounds.X + Bounds.Width / 2, Bounds.Y, Bounds.X + Bounds.Width / 2, Bounds.Y + Bounds.Height);
            gx.DrawLine(p, Bounds.X, Bounds.Y + Bounds.Height / 2, Bounds.X + Bounds.Width, Bounds.Y + Bounds.Height / 2);
        }
    }

    public class BulletRectangleShape : Shape
    {
        public override void Draw(Graphics gx)
        {
            // Fills the whole Bounds.
            gx.FillRectangle(Brush, Bounds);
        }
    }

    public class BulletSquareShape : Shape
    {
        public override void Draw(Graphics gx)
        {
            // Same fill as BulletRectangleShape; the mark is square only when its Bounds is
            // square.
            gx.FillRectangle(Brush, Bounds);
        }
    }

    public class BulletStarShape : Shape
    {
        public override void Draw(Graphics gx)
        {
            Pen p = new Pen(ShapeColor, Math.Max(Bounds.Width, Bounds.Height) / 5);

            // Both diagonals plus the vertical and horizontal centre lines give eight arms that
            // meet at the centre.
            gx.DrawLine(p, Bounds.X, Bounds.Y, Bounds.X + Bounds.Width, Bounds.Y + Bounds.Height);
            gx.DrawLine(p, Bounds.X, Bounds.Y + Bounds.Height, Bounds.X + Bounds.Width, Bounds.Y);
            gx.DrawLine(p, Bounds.X, Bounds.Y + Bounds.Height / 2, Bounds.X + Bounds.Width, Bounds.Y + Bounds.Height / 2);
            gx.DrawLine(p, Bounds.X + Bounds.Width / 2, Bounds.Y, Bounds.X + Bounds.Width / 2, Bounds.Y + Bounds.Height);
        }
    }

    public class BulletTriangleShape : Shape
    {
        public override void Draw(Graphics gx)
        {
            // The apex is at the top middle and the base runs along the bottom edge of Bounds.
            gx.FillPolygon(
                Brush,
                new Point[]{
                    new Point(Bounds.X + Bounds.Width / 2, Bounds.Y),
                    new Point(Bounds.X + Bounds.Width, Bounds.Y + Bounds.Height),
                    new Point(Bounds.X, Bounds.Y + Bounds.Height)} );
        }
    }

    public class BulletXShape : Shape
    {
        public override void Draw(Graphics gx)
        {
            Pen p = new Pen(ShapeColor, Math.Max(Bounds.Width, Bounds.Height) / 5);

            // Only the two corner-to-corner diagonals are drawn.
            gx.DrawLine(p, Bounds.X, Bounds.Y, Bounds.X + Bounds.Width, Bounds.Y + Bounds.Height);
            gx.DrawLine(p, Bounds.X, Bounds.Y + Bounds.Height, Bounds.X + Bounds.Width, Bounds.Y);
        }
    }
}
