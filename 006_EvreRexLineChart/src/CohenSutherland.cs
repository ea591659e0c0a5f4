/*
 * Clips a line segment to a rectangle with the Cohen–Sutherland method, in integer screen
 * coordinates where Top is the smaller y. ComputeOutCode tags each endpoint with bits for the
 * sides of the rectangle it lies beyond. ClipLine then loops: it accepts when both codes are zero,
 * rejects when the codes share a bit, and otherwise moves one outside endpoint onto the violated
 * edge and recomputes that endpoint's code. The ref endpoints are overwritten only when the
 * segment is accepted.
 */
using System.Drawing;

namespace EvreRex.LineChart
{
	public class CohenSutherland
	{
        #region Constructors
        public CohenSutherland() { }
        #endregion
        /// <summary>
        /// These are bit flags combined with OR. A point carries at most one horizontal and one
        /// vertical bit; for example, LEFT|TOP = 9 for a point above and left of the rectangle.
        /// </summary>
        private const byte INSIDE = 0;
        private const byte LEFT = 1;
        private const byte RIGHT = 2;
        private const byte BOTTOM = 4;
        private const byte TOP = 8;

        /// <summary>
        /// Right and Bottom are X+Width and Y+Height, and they are treated as inclusive edges, so a
        /// point lying exactly on them counts as inside.
        /// </summary>
        static private byte ComputeOutCode(Rectangle clippingArea, int x, int y)
        {
             byte code = INSIDE;

            if (x < clippingArea.Left)
                code |= LEFT;
            else if (x > clippingArea.Right)
                code |= RIGHT;
            if (y > clippingArea.Bottom)
                code |= BOTTOM;
            else if (y < clippingArea.Top)
                code |= TOP;

            return code;
        }

        static public bool ClipLine(Rectangle rect, ref Point a, ref Point b)
        {

            int x1 = a.X;
            int x2 = b.X;
            int y1 = a.Y;
            int y2 = b.Y;


            int x_min = rect.Left;
            int x_max = rect.Right;
            int y_min = rect.Top;
            int y_max = rect.Bottom;



            bool accept = false;
            bool done = false;


            int outcode1 = ComputeOutCode(rect,x1, y1);
            int outcode2 = ComputeOutCode(rect,x2, y2);



            while (!done)
            {
                if ((outcode1 | outcode2) == 0)
                {
                     // trivially accept and exit
                    
                    done = true;
		            accept = true;
                }
                else if ((outcode1 & outcode2) > 0)
                {
                    // trivially reject and exit
                    done = true;
                }
                else
                {
                    int x = 0;
                    int y = 0;
            
                    // If P1 is outside, test against clipping line for this result
                    int outside = outcode1 != 0 ? outcode1 : outcode2;

                    // Only the endpoint being moved has this bit, because a shared bit was
                    // rejected above, so the denominator is non-zero. Integer division truncates
                    // the intersection toward zero.
                    if ((outside & TOP) > 0)
                    {
                        x = x1 + (x2 - x1) * (y_min - y1) / (y2 - y1);
                        y = y_min;
                    }
                    else if ((outside & BOTTOM) > 0)
                    {
                        x = x1 + (x2 - x1) * (y_max - y1) / (y2 - y1);
                        y = y_max;
                    }
                    else if ((outside & RIGHT) > 0)
                    {
                        y = y1 + (y2 - y1) * (x_max - x1) / (x2 - x1);
                        x = x_max;
                    }
                    else if ((outside & LEFT) > 0)
                    {
                        y = y1 + (y2 - y1) * (x_min - x1) / (x2 - x1);
                        x = x_min;
                    }

            
                    // For example, with rect (0,0,100,100), a (-50,50) and b (50,50), a is LEFT,
                    // so it moves to (0,50); its code becomes 0 and the next pass accepts.
                    if (outside == outcode1)
                    {
                        outcode1 = ComputeOutCode(rect,x1 = x, y1 = y);
                    }
                    else
                    {
                        outcode2 = ComputeOutCode(rect,x2 = x, y2 = y);
                    }
                }
            }


            if (accept)
            {
                a.X = x1;
                a.Y = y1;
                b.X = x2;
                b.Y = y2;
            }

            return accept;
        }

 
    }
}
