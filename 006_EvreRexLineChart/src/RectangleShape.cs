/*
 * Fills a solid rectangle in the shape's colour, placed at an offset inside the shape's Bounds.
 */
using System.Drawing;
using System.ComponentModel;

namespace EvreRex.LineChart
{
    public class RectangleShape : Shape
    {
        Rectangle m_Rectangle;

        public Rectangle Rectangle
        {
            get { return m_Rectangle; }
            set
            {
                if (m_Rectangle != value)
                {
                    m_Rectangle = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Rectangle"));
                }
            }
        }

        public RectangleShape()
        {
            m_Rectangle = Rectangle.Empty;
        }

        public RectangleShape(Rectangle aBounds, Rectangle aRectangle, Color aShapeColor)
            : this()
        {
            ShapeColor = aShapeColor;
            Bounds = aBounds;
            // Stored directly, so construction raises no Rectangle change event.
            m_Rectangle = aRectangle;

        }

        public override void Draw(Graphics gx)
        {
            // Nothing is drawn while either Bounds or the inner rectangle is still empty.
            if (Bounds == Rectangle.Empty || Rectangle == Rectangle.Empty)
                return;

            SolidBrush br = new SolidBrush(ShapeColor);
            // The inner rectangle is relative to Bounds: Bounds at (10, 20) and Rectangle (5, 5,
            // 30, 8) fill (15, 25, 30, 8).
            Rectangle r = new Rectangle(
                Bounds.X + Rectangle.X,
                Bounds.Y + Rectangle.Y,
                Rectangle.Width,
                Rectangle.Height);

            gx.FillRectangle(br, r);

            br.Dispose();
        }
    }
}
