using System;
using System.Collections.Generic;
using System.Drawing;

namespace EvreRex.LineChart
{
	/// <summary>
	/// X axis for long data for the x axis.
	/// </summary>
	public class LinearXAxisLong : LinearXAxis
	{
		#region Constructors

		/// <summary>
		/// Default constructor
		/// </summary>
		public LinearXAxisLong() : base() { }

		internal LinearXAxisLong(ChartBase aParent) : base(aParent) { }

		internal LinearXAxisLong(int aX, int aY, int aLength, ChartBase aParent) : base(aX, aY, aLength, aParent) { }

		#endregion

		#region Properties to control the display of the axis box

		/// <summary>
		/// The zoom fields only store values and raise change notifications. Nothing in this class
		/// reads them to set the scale.
		/// </summary>
		private long m_DispZoomStart, m_DispZoomEnd;
		private long m_DispMinValue = Settings.KDefaultAxisLongMinValue;
		private long m_DispMaxValue = Settings.KDefaultAxisLongMaxValue;
		private long m_MajorTickInterval = Settings.KDefaultAxisLongInterval;

		#region Scale parameters

		/// <summary>
		/// Minimum Value to display on graph.
		/// </summary>
		public override object MinValue
		{
			get
			{
				return this.DispMinValue;
			}
			set
			{
				// The setter ignores values that are not below the current maximum, so an invalid
				// MinValue is dropped silently.
				this.DispMinValue = Convert.ToInt64(value);
			}
		}

		/// <summary>
		/// Indicates whether this property should be persisted in the serializer
		/// </summary>
		/// <returns></returns>
		protected virtual bool ShouldSerializeMinValue()
		{
			// Serialization is skipped while the value equals the field default of 0.
			return this.DispMinValue != Settings.KDefaultAxisLongMinValue;
		}

		/// <summary>
		/// Reset the property to its default value
		/// </summary>
		protected virtual void ResetMinValue()
		{
			this.DispMinValue = Settings.KDefaultAxisLongMinValue;
		}

		/// <summary>
		/// Maximum Value to display on graph.
		/// </summary>
		public override object MaxValue
		{
			get
			{
				return this.DispMaxValue;
			}
			set
			{
				this.DispMaxValue = Convert.ToInt64(value);
			}
		}

		/// <summary>
		/// Indicates whether this property should be persisted in the serializer
		/// </summary>
		/// <returns></returns>
		protected virtual bool ShouldSerializeMaxValue()
		{
			// Serialization is skipped while the value equals the field default of 1000.
			return this.DispMaxValue != Settings.KDefaultAxisLongMaxValue;
		}

		/// <summary>
		/// Reset the property to its default value
		/// </summary>
		protected virtual void ResetMaxValue()
		{
			this.DispMaxValue = Settings.KDefaultAxisLongMaxValue;
		}

		/// <summary>
		/// The difference between consecutive values on the x axis
		/// </summary>
		public virtual long MajorTickInterval
		{
			get
			{
				return m_MajorTickInterval;
			}
			set
			{
				// Tick marks are recomputed only on an actual change.
				if (m_MajorTickInterval != value)
				{
					m_MajorTickInterval = value;
					CalculateTickMarks();
					OnPropertyChanged("MajorTickInterval");
				}
			}
		}

		/// <summary>
		/// Indicates whether this property should be persisted in the serializer
		/// </summary>
		/// <returns></returns>
		protected virtual bool ShouldSerializeMajorTickInterval()
		{
			return this.MajorTickInterval != Settings.KDefaultAxisLongInterval;
		}

		/// <summary>
		/// Reset the property to its default value
		/// </summary>
		protected virtual void ResetMajorTickInterval()
		{
			this.MajorTickInterval = Settings.KDefaultAxisLongInterval;
		}

		#endregion

		#region Pan and Zoom 

		internal override object ZoomStart
		{
			get
			{
				return DispZoomStart;
			}
			set
			{
				// This is a direct unboxing cast, so the value must be a boxed long; an int box
				// throws here.
				DispZoomStart = (long)value;
			}
		}

		internal override object ZoomEnd
		{
			get
			{
				return DispZoomEnd;
			}
			set
			{
				DispZoomEnd = (long)value;
			}
		}

		/// <summary>
		/// Start value of the zoom range.
		/// </summary>
		internal long DispZoomStart
		{
			get
			{
				return m_DispZoomStart;
			}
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
		/// End value of the zoom range.
		/// </summary>
		internal long DispZoomEnd
		{
			get
			{
				return m_DispZoomEnd;
			}
			set
			{
				if(m_DispZoomEnd != value)
				{
					m_DispZoomEnd = value;
					OnPropertyChanged("ZoomEnd");
				}
			}
		}

		#endregion

		#region Method/Properties Affecting Granularity (of the data selected) and Range of data (values) on the X axis

		/// <summary>
		/// Minimum value to display on the x-axis
		/// </summary>
		internal long DispMinValue
		{
			get
			{
				return m_DispMinValue;
			}
			set
			{
				// The minimum must stay strictly below the current maximum. Otherwise the
				// assignment is ignored, with no recalculation and no notification.
				if (m_DispMinValue != value && value < m_DispMaxValue)
				{
					m_DispMinValue = value;
					CalculateTickMarks();
					OnPropertyChanged("MinValue");
				}
			}
		}

		/// <summary>
		/// Indicates whether this property should be persisted in the serializer
		/// </summary>
		/// <returns></returns>
		protected virtual bool ShouldSerializeDispMinValue()
		{
			return this.DispMinValue != Settings.KDefaultAxisLongMinValue;
		}

		/// <summary>
		/// Reset the property to its default value
		/// </summary>
		protected virtual void ResetDispMinValue()
		{
			this.DispMinValue = Settings.KDefaultAxisLongMinValue;
		}

		/// <summary>
		/// Maximum value to display on the x-axis
		/// </summary>
		internal long DispMaxValue
		{
			get
			{
				return m_DispMaxValue;
			}
			set
			{
				// The maximum must stay strictly above the current minimum, so the order of
				// assignments in SetInterval matters.
				if (m_DispMaxValue != value && value > m_DispMinValue)
				{
					m_DispMaxValue = value;
					CalculateTickMarks();
					OnPropertyChanged("MaxValue");
				}
			}
		}

		/// <summary>
		/// Indicates whether this property should be persisted in the serializer
		/// </summary>
		/// <returns></returns>
		protected virtual bool ShouldSerializeDispMaxValue()
		{
			return this.DispMaxValue != Settings.KDefaultAxisLongMaxValue;
		}

		/// <summary>
		/// Reset the property to its default value
		/// </summary>
		protected virtual void ResetDispMaxValue()
		{
			this.DispMaxValue = Settings.KDefaultAxisLongMaxValue;
		}

		/// <summary>
		/// Display the region specified by the sName.
		/// The length of the MaxValue-MinValue stays unchanged.
		/// </summary>
		/// <param name="sName">Name of the pre-defined region in Regions property's collection</param>
		/// <returns></returns>
		public override bool SelectRegion(string sName)
		{
			Region oneRegion = this.Regions[sName];
			if (oneRegion == null)
				return false;
			else
			{
                // The current span is kept, and the view is recentred on the region's midpoint.
                // With a span of 1000 and a region of 2000 to 2400, the midpoint is 2200 and the
                // new range is 1700 to 2700.
                long nCurLen = (long)MaxValue - (long)MinValue; 
                long nMid = ((long)oneRegion.StartValue + (long)oneRegion.EndValue) / 2;
                SetInterval(nMid - nCurLen / 2, nMid - nCurLen / 2 + nCurLen);
                return true;
			}
		}

		internal override object Min(object aValueA, object aValueB)
		{
			return Math.Min((long)aValueA, (long)aValueB);
		}
		internal override object Max(object aValueA, object aValueB)
		{
			return Math.Max((long)aValueA, (long)aValueB);
		}
		
		#endregion

		#endregion

		#region Conversion of values to/from co-ordinates


		/// <summary>
		/// Get the x-value (on the DataCollection) for a given horizontal coordinate (in the Graphics)
		/// </summary>
		/// <param name="aX"></param>
		/// <returns></returns>
		internal override object GetValue(int aX)
		{
			// This maps a pixel linearly onto the value range. With Min 0, Max 1000 and Length
			// 500, a point 250 px right of the start gives 500.
			return this.DispMinValue + (long)Math.Round((double)((this.DispMaxValue - this.DispMinValue) * ((float)(aX - StartingPoint.X) / (float)Length)));
		}

		/// <summary>
		/// Get the string corresponding to x-value at a given horizontal coordinate (in the Graphics) appropriately formatted
		/// </summary>
		/// <param name="aX"></param>
		/// <returns></returns>
		internal override string GetValueString(int aX)
		{
			return Convert.ToInt64(GetValue(aX)).ToString(StringFormat);
		}

		internal override string GetValueString(object aValue)
		{
			if (aValue == null)
				return string.Empty;
			else
				return Convert.ToInt64(aValue).ToString(StringFormat);
		}

		internal override int GetCoordinate(object aValue)
		{
			// A null value gives int.MinValue, which is far outside any drawing area.
			if (aValue == null)
				return int.MinValue;
			else
				return StartingPoint.X + (int)Math.Round(((float)(Convert.ToInt64(aValue) - DispMinValue) / (DispMaxValue - DispMinValue)) * this.Length);
		}

		/// <summary>
		/// The scan assumes items are in ascending X order. Both results stay -1 for an empty
		/// collection.
		/// </summary>
		internal override void GetIndexInterval(DataItemCollection aDic, out int iBegin, out int iEnd)
		{
			long dLeft = DispMinValue;
			long dRight = DispMaxValue;
			int iDicCount = aDic.Count;

            iBegin = iEnd = -1;
			if (!(iDicCount > 0))
				return;
			int j = 0;
			while (j < iDicCount)
			{
				if (Convert.ToInt64(aDic[j].X) < dLeft)
					j++;
				else
					break;
			}
			// iBegin is the last point left of the minimum, so the line can be drawn in from the
			// left edge; it is 0 if no point lies left of it.
			iBegin = Math.Max(0, j - 1);
			while (j < iDicCount)
			{
				if (Convert.ToInt64(aDic[j].X) > dRight)
					break;
				else
					j++;
			}
			// iEnd is the first point past the maximum, so the line continues off the right edge,
			// clamped to the last item.
			iEnd = Math.Min(j, iDicCount - 1);
		}

		#endregion

		#region Tick Marks

		internal override void CalculateMajorTickMarks()
		{
			long nTotalRange;
			// A non-positive interval falls back to a single step spanning the whole range.
			if (MajorTickInterval <= 0)
				nTotalRange = DispMaxValue - DispMinValue;
			else
				nTotalRange = MajorTickInterval;

			//calculate Start value and End Value by extending a little
			long nStartValue = (long)(Math.Floor((double)DispMinValue / (double)nTotalRange) * nTotalRange) - nTotalRange;
			long nEndValue = (long)(Math.Ceiling((double)DispMaxValue / (double)nTotalRange) * nTotalRange) + nTotalRange;

			List<TickMark> dTickMarks = new List<TickMark>();
			for (long i = nStartValue; i <= nEndValue; i += nTotalRange)
			{
				dTickMarks.Add(new TickMark(GetCoordinate(i), i));
			}

			MajorTickMarks = dTickMarks;
		}

		#endregion

		internal override void Move(int anOffset)
		{
			if (anOffset != 0)
			{
				int nOrigion = StartingPoint.X;
				long nlen = DispMaxValue - DispMinValue;
				// The offset is in pixels. The value at start + offset becomes the new minimum,
				// and the span is kept. With 0 to 1000 over 500 px, an offset of 50 gives 100 to
				// 1100.
				long nNewStart = Convert.ToInt64(GetValue(nOrigion + anOffset));
				SetInterval(nNewStart, nNewStart + nlen);
			}
		}

		#region Methods to Calculate/Adjust Display

		internal override void SetInterval(object aMinValue, object aMaxValue)
		{
			long minVal = (long)aMinValue;
			long maxVal = (long)aMaxValue;
			// An empty interval is ignored.
			if (minVal == maxVal)
				return;
			// Each setter rejects values that cross the current opposite bound. When the new range
			// lies wholly below the current minimum, the minimum is set first. Otherwise the
			// maximum is set first. For example, moving 0 to 1000 to 2000 to 3000 must raise the
			// maximum to 3000 before the minimum can become 2000.
			if (maxVal <= DispMinValue)
			{
				DispMinValue = minVal;
				DispMaxValue = maxVal;
			}
			else
			{
				DispMaxValue = maxVal;
				DispMinValue = minVal;
			}
		}

		#endregion
	}
}
