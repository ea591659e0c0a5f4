using System;
using System.Drawing;


namespace EvreRex.LineChart
{
    /// <summary>Class ChartAreaClickEventArgs. It contains the event data for a click on the chart area. </summary>

    public class ChartAreaClickEventArgs : EventArgs
    {
        private int m_X;
        private int m_Y;


        /// <summary>Class constructor</summary>
        public ChartAreaClickEventArgs() : this(Point.Empty) { }

        /// <summary>Class constructor with parameter</summary>
        /// <param name="aPoint">aPoint</param>

        public ChartAreaClickEventArgs(Point aPoint)
        {
            // Copied into separate fields, so later changes to the caller's Point do not affect
            // these args.
            X = aPoint.X;
            Y = aPoint.Y;
        }


        public int X
        {
            get
            {
                return m_X;
            }
            set
            {
                // Assigning an equal value leaves the field untouched; there is no other side
                // effect.
                if (m_X == value)
                    return;

                m_X = value;
            }
        }

        public int Y
        {
            get
            {
                return m_Y;
            }
            set
            {
                if (m_Y == value)
                    return;

                m_Y = value;
            }
        }
    }
}
