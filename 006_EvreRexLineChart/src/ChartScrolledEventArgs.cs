/*
 * Holds the start and end points of a chart scroll as event data; the parameterless constructor
 * sets both to Point.Empty, and the properties can be changed after construction.
 */
using System;
using System.Drawing;

namespace EvreRex.LineChart
{
    /// <summary>Class ChartScrolledEventArgs. It contains the event data for a chart scroll. </summary>

    public class ChartScrolledEventArgs : EventArgs
    {
        private Point m_StartPoint;
        private Point m_EndPoint;

        /// <summary>Class constructor</summary>
        public ChartScrolledEventArgs() : this(Point.Empty, Point.Empty) { }

        /// <summary>Class constructor with parameters</summary>
        /// <param name="aStartPoint">aStartPoint</param>
        /// <param name="anEndPoint">anEndPoint</param>
        public ChartScrolledEventArgs(Point aStartPoint, Point anEndPoint)
        {
            // Both points go through the property setters, so construction and later edits take
            // the same path.
            StartPoint = aStartPoint;
            EndPoint = anEndPoint;
        }


        public System.Drawing.Point StartPoint
        {
            get
            {
                return m_StartPoint;
            }
            set
            {
                // Point equality compares X and Y, so this check only skips storing an identical
                // value and changes no outcome.
                if (m_StartPoint != value)
                    m_StartPoint = value;
            }
        }

        public System.Drawing.Point EndPoint
        {
            get
            {
                return m_EndPoint;
            }
            set
            {
                if (m_EndPoint != value)
                    m_EndPoint = value;
            }
        }
    }
}
