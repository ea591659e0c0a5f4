using System;
using System.Collections.Generic;
using System.Drawing;
using EvreRex.Common.Layout;

namespace EvreRex.LineChart
{
    /// <summary>
    /// Horizontal linear axis with float values. Its visible range is DispMinValue to DispMaxValue,
    /// and tick marks are recalculated whenever that range changes.
    /// </summary>
    public class LinearXAxisFloat : LinearXAxis
    {
        /// <summary>
        /// Constructs a LinearXAxisFloat instance.
        /// </summary>
        public LinearXAxisFloat()
            : base()
        { }

        /// <summary>
        /// Constructs a LinearXAxisFloat instance.
        /// </summary>
        internal LinearXAxisFloat(ChartBase aParent)
            : base(aParent)
        { }

        /// <summary>
        /// Constructs a LinearXAxisFloat instance.
        /// </summary>
        internal LinearXAxisFloat(int aX, int aY, int aLength, ChartBase aParent)
            : base(aX, aY, aLength, aParent)
        { }

        #region Properties

        /// <summary>
        /// Gets/sets minimum value of the axis
        /// </summary>
        public override object MinValue
        {
            get
            {
                return DispMinValue;
            }
            set
            {
                // Strings, as from a designer or serialized value, are parsed with the current
                // culture. Any other number is converted.
                DispMinValue = (float)Convert.ToDouble(value);

            }
        }

        protected virtual bool ShouldSerializeMinValue()
        {
            return (DispMinValue != Settings.KDefaultAxisFloatMinValue);
        }

        protected virtual void ResetMinValue()
        {
            DispMinValue = Settings.KDefaultAxisFloatMinValue;
        }

        /// <summary>
        ///  Gets/sets Maximum value of the axis.
        /// </summary>
        public override object MaxValue
        {
            get
            {
                return DispMaxValue;
            }
            set
            {
                DispMaxValue = (float)Convert.ToDouble(value);
            }
        }

        protected virtual bool ShouldSerializeMaxValue()
        {
            // 10 matches the initial m_DispMaxValue, so an unchanged maximum is not serialized.
            return (DispMaxValue != Settings.KDefaultAxisFloatMaxValue);
        }

        protected virtual void ResetMaxValue()
        {
            DispMaxValue = Settings.KDefaultAxisFloatMaxValue;
        }

        /// <summary>
        /// Gets the interval between the major ticks of the axis
        /// </summary>
        public virtual float MajorTickInterval
        {
            get
            {
                return m_MajorTickInterval;
            }
            set
            {
                if (m_MajorTickInterval != value)
                {
                    m_MajorTickInterval = value;
                    CalculateTickMarks();
                    OnPropertyChanged("MajorTickInterval");
                }
            }
        }

        protected virtual bool ShouldSerializeMajorTickInterval()
        {
            return (this.MajorTickInterval != Settings.KDefaultAxisFloatInterval);
        }

        protected virtual void ResetMajorTickInterval()
        {
            this.MajorTickInterval = Settings.KDefaultAxisFloatInterval;
        }

        /// <summary>
        /// start value of the axis for zooming
        /// </summary>
        internal override object ZoomStart
        {
            get
            {
                return this.DispZoomStart;
            }
            set
            {
                // Requires a boxed float. A boxed double or int throws InvalidCastException here.
                this.DispZoomStart = (float)value;
            }
        }

        /// <summary>
        /// end value of the axis for zooming
        /// </summary>
        internal override object ZoomEnd
        {
            get
            {
                return DispZoomEnd;
            }
            set
            {
                DispZoomEnd = (float)value;
            }
        }

        #endregion

        #region Dynamic properties

        /// <summary>
        /// start value of the axis for zooming
        /// </summary>
        internal float DispZoomStart
        {
            get { return m_DispZoomStart; }
            set
            {
                if (m_DispZoomStart != value)
                {
                    m_DispZoomStart = value;
                    OnPropertyChanged("ZoomStart");
                }
            }
        }

        /// <summary>
        /// end value of the axis for zooming
        /// </summary>
        internal float DispZoomEnd
        {
            get { return m_DispZoomEnd; }
            set
            {
                if (m_DispZoomEnd != value)
                {
                    m_DispZoomEnd = value;
                    OnPropertyChanged("ZoomEnd");
                }
            }
        }

        /// <summary>
        /// Gets/sets minimum value of the axis.
        /// </summary>
        internal float DispMinValue
        {
            get { return m_DispMinValue; }
            set
            {
                //minValue must always be smaller then maxValue
                if (m_DispMinValue != value && value < m_DispMaxValue)
                {
                    m_DispMinValue = value;
                    // Ticks are rebuilt before listeners are told, so handlers see up-to-date
                    // MajorTickMarks.
                    CalculateTickMarks();
                    OnPropertyChanged("MinValue");
                }
            }
        }


        protected virtual bool ShouldSerializeDispMinValue()
        {
            return (DispMinValue != Settings.KDefaultAxisFloatMinValue);
        }

        protected virtual void ResetDispMinValue()
        {
            DispMinValue = Settings.KDefaultAxisFloatMinValue;
        }

        /// <summary>
        /// Gets/sets maximum value of the axis.
        /// </summary>
        internal float DispMaxValue
        {
            get { return m_DispMaxValue; }
            set
            {
                //maxValue must always be bigger then minValue
                if (m_DispMaxValue != value && value > m_DispMinValue)
                {
                    m_DispMaxValue = value;
                    CalculateTickMarks();
                    OnPropertyChanged("MaxValue");
                }
            }
        }

        protected virtual bool ShouldSerializeDispMaxValue()
        {
            return (DispMaxValue != Settings.KDefaultAxisFloatMaxValue);
        }

        protected virtual void ResetDispMaxValue()
        {
            DispMaxValue = Settings.KDefaultAxisFloatMaxValue;
        }

        #endregion

        #region Logic

        /// <summary>
        /// Centers the axis on the region with the given name, if it exists.
        /// </summary>
        /// <param name="sName">The name.</param>
        /// <returns>True if region is found, false otherwise.</returns>
        public override bool SelectRegion(string sName)
        {
            Region region = Regions[sName];

            if (region == null)
                return false;

            // The current width is kept. For example, with range 0..10 and a region of 20..30, the
            // axis moves to 20..30.
            float range = (float) MaxValue - (float) MinValue;
            float center = ((float) region.StartValue + (float) region.EndValue) / 2;
            SetInterval(center - range / 2, center + range / 2);

            return true;
        }

        /// <summary>
        /// Calculates minimum of two given values.
        /// </summary>
        /// <param name="aValueA">First value.</param>
        /// <param name="aValueB">Second value.</param>
        /// <returns>Minimum value of given two.</returns>
        internal override object Min(object aValueA, object aValueB)
        {
            return Math.Min((float)aValueA, (float)aValueB);
        }

        /// <summary>
        /// Calculates maximum of two given values.
        /// </summary>
        /// <param name="aValueA">First value.</param>
        /// <param name="aValueB">Second value.</param>
        /// <returns>Maximum value of given two.</returns>
        internal override object Max(object aValueA, object aValueB)
        {
            return Math.Max((float)aValueA, (float)aValueB);
        }

        /// <summary>
        /// Calculates the value to a given coordinate
        /// </summary>
        /// <param name="aX">The coordinate the value should be calculated to</param>
        /// <returns>Value of chart at coordinate</returns>
        internal override object GetValue(int aX)
        {
            // This maps a pixel linearly to a value. For example, with range 0..10, start X 40 and
            // length 100, X = 65 gives 2.5. Pixels outside the axis give values outside the range.
            return this.DispMinValue + (this.DispMaxValue - this.DispMinValue) * (((float)(aX - StartingPoint.X)) / ((float)Length));
        }


        /// <summary>
        /// Converts a axis point to his displayable string value
        /// </summary>
        internal override string GetValueString(int aX)
        {
            return ((float)GetValue(aX)).ToString(StringFormat);
        }


        /// <summary>
        /// Converts a axis point to his displayable string value
        /// </summary>
        internal override string GetValueString(object aValue)
        {
            if (aValue == null)
                return string.Empty;
            else
                return ((float)aValue).ToString(StringFormat);
        }

        /// <summary>
        /// Calculates the Point on this axis for a given value
        /// </summary>
        internal override int GetCoordinate(object aValue)
        {
            if (aValue == null)
                return int.MinValue;
            else
            {
                float value = (float) Convert.ToDouble(aValue);

                // This is the inverse of GetValue: 2.5 in range 0..10 maps to 40 + round(25) = 65.
                // Null maps to int.MinValue as a "no coordinate" marker.
                return StartingPoint.X + (int)Math.Round(((float)(value - this.DispMinValue) / (this.DispMaxValue - this.DispMinValue)) * Length);
            }

        }

        /// <summary>
        /// Calculates the index interval of a given DataItemCollection which is shown on this axis
        /// </summary>
        internal override void GetIndexInterval(DataItemCollection aDic, out int iBegin, out int iEnd)
        {
            float aFrom = DispMinValue;
            float aTo = DispMaxValue;
            int i, n = aDic.Count;
            iBegin = iEnd = -1;
            // Suche Startindex: Untere Schranke

            if (n > 0)
            {
                // The items must be sorted by X. This stops at the first item whose X is at least
                // the visible minimum.
                for (i = 0; i < n && (float)aDic[i].X < aFrom; i++) ;
                // One item before the first visible one is included, so the line enters from the
                // left edge. For example, with X = 0,2,4,6 and a range of 3..5, iBegin is 1.
                iBegin = Math.Max(0, i - 1);
                // Suche Schlussindex: Obere Schranke
                for (; i < n && (float)aDic[i].X <= aTo; ++i) ;
                // iEnd is the first item past the maximum, clamped to the last index, so the line
                // runs to the right edge. In the same example, iEnd is 3.
                iEnd = Math.Min(i, n - 1);
            }
        }

        /// <summary>
        /// Calculate major tick marks
        /// </summary>
        internal override void CalculateMajorTickMarks()
        {

            // A non-positive interval falls back to a single interval covering the whole visible
            // range.
            float intervall = MajorTickInterval <=0? DispMaxValue - DispMinValue : MajorTickInterval;
            // Marks are aligned to whole multiples of the interval and can lie outside the range.
            // For example, range 1..9 with interval 2 gives marks 0, 2, 4, 6, 8, 10.
            float firstTick = (float)Math.Floor(this.DispMinValue / intervall);
            float lastTick = (float)Math.Ceiling(this.DispMaxValue / intervall);

            //absolute axis value for first and last tick mark
            float firstMark = firstTick * intervall;
            float lastMark = lastTick * intervall;

            List<TickMark> majorTickMarks = new List<TickMark>();
            for (long i = 0; (float)(firstMark + (double)i * intervall) <= lastMark; i++)
            {
                float f = (float)(firstMark + (double)i * intervall);
                majorTickMarks.Add(new TickMark(this.GetCoordinate(f), f));
            }

            this.MajorTickMarks = majorTickMarks;

        }

        /// <summary>
        /// Moves the axis by a pixel distance
        /// </summary>
        internal override void Move(int anOffset)
        {
            if (anOffset != 0)
            {
                int nullPoint = StartingPoint.X;
                float valueDiff = this.DispMaxValue - this.DispMinValue;
                // The new minimum is the value at the pixel offset from the axis start, for
                // example an offset of 10 px on 0..10 over 100 px moves to 1..11. A negative
                // offset scrolls the other way.
                float newMinValue = (float) GetValue(nullPoint + anOffset);
                this.SetInterval(newMinValue, newMinValue + valueDiff);
            }
        }

        /// <summary>
        /// Sets the X axis to a new interval
        /// </summary>
        internal override void SetInterval(object aMinValue, object aMaxValue)
        {
            float minValue = (float) aMinValue;
            float maxValue = (float) aMaxValue;
            // An empty interval is ignored; it would divide by zero in GetCoordinate.
            if (minValue == maxValue)
                return;

            //deny changing the minValue behind the current maxValue
            if (maxValue <= this.DispMinValue)
            {
                // The setters reject a minimum at or above the current maximum, and a maximum at
                // or below the current minimum, so the order matters. When the new range lies
                // wholly below the current one, the minimum must go first.
                this.DispMinValue = minValue;
                this.DispMaxValue = maxValue;
            }
            else
            {
                // Otherwise the maximum goes first. For example, moving from 0..10 to 20..30 would
                // reject a minimum of 20 while the maximum is still 10.
                this.DispMaxValue = maxValue;
                this.DispMinValue = minValue;
            }
        }

        #endregion

        private float m_DispZoomStart;
        private float m_DispZoomEnd;
        private float m_DispMinValue = Settings.KDefaultAxisFloatMinValue;
        private float m_DispMaxValue = Settings.KDefaultAxisFloatMaxValue;
        private float m_MajorTickInterval = Settings.KDefaultAxisFloatInterval;
    }
}
