/*
 * Places shapes one after another from left to right inside a fixed rectangle and starts a new row
 * when the next shape does not fit in the width left over. The next free position and the current
 * row height carry over between Wrap calls.
 */
using System.Drawing;

namespace EvreRex.LineChart
{
    public class ShapeWrapper
    {
        public Rectangle Bounds
        {
            get { return m_Bounds; }
        }
        Rectangle m_Bounds = Rectangle.Empty;

        int m_NextX;
        int m_NextY;
        int m_RowHeight;

        public ShapeWrapper(Rectangle aBounds)
        {
            m_Bounds = new Rectangle(aBounds.X, aBounds.Y, aBounds.Width, aBounds.Height);

            m_NextX = 0;
            m_NextY = 0;
            m_RowHeight = 0;
        }

        public bool Wrap(Shape aShape)
        {
            // The shape fits on the current row; the row grows to the height of the tallest shape
            // placed in it.
            if (aShape.Bounds.Width <= Bounds.Width - m_NextX)
            {
                aShape.Bounds = new Rectangle(Bounds.X + m_NextX, Bounds.Y + m_NextY, aShape.Bounds.Width, aShape.Bounds.Height);
                
                if(aShape.Bounds.Height > m_RowHeight)
                    m_RowHeight = aShape.Bounds.Height;

                m_NextX += aShape.Bounds.Width;

                // The shape stays placed even when false is returned; false only means its bottom
                // lies below the wrapper's bounds.
                if (m_NextY + aShape.Bounds.Height > Bounds.Height)
                    return false;
                else
                    return true;
            }
            else
            {
                // A new row starts below the tallest shape of the previous row. With 100 by 30
                // bounds and 60 by 14 shapes, the second shape goes to (0, 14) and the third to
                // (0, 28), which returns false because 28 + 14 > 30. A shape wider than the whole
                // width is still placed at the start of a row, and only its height is checked.
                m_NextX = 0;
                m_NextY += m_RowHeight;
                m_RowHeight = aShape.Bounds.Height;
                aShape.Bounds = new Rectangle(Bounds.X + m_NextX, Bounds.Y + m_NextY, aShape.Bounds.Width, aShape.Bounds.Height);
                m_NextX += aShape.Bounds.Width;

                if (m_NextY + aShape.Bounds.Height > Bounds.Height)
                    return false;
                else
                    return true;
            }
        }
    }
}
