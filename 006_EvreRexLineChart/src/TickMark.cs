/*
 * Holds one axis tick: its pixel coordinate and the axis value drawn there. The float axis builds
 * one for each multiple of its interval, pairing GetCoordinate(f) with f.
 */
namespace EvreRex.LineChart
{
    /// <summary>
    /// A tick mark contains information concerning aValue placed at aCoordinate.
    /// </summary>
    internal class TickMark
    {
        public TickMark(int aCoordinate, object aValue)
        {
            Coordinate = aCoordinate;
            // Value is an object, so the float axis stores a boxed float here.
            Value = aValue;
        }

        internal int Coordinate
        {
            get { return m_Coordinate; }
            set
            {
                if (m_Coordinate != value)
                {
                    m_Coordinate = value;
                }
            }
        }

        internal object Value
        {
            get { return m_Value; }
            set
            {
                // On object, != compares references, so an equal number in another box is still
                // stored.
                if (m_Value != value)
                {
                    m_Value = value;
                }
            }
        }

        private int m_Coordinate;
        private object m_Value;
    }
}
