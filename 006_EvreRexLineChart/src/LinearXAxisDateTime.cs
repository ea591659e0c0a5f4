using System;
using System.Collections.Generic;
using System.Drawing;

namespace EvreRex.LineChart
{
	/// <summary>
	/// X axis for DateTime data for the x axis.
	/// </summary>
	public class LinearXAxisDateTime : LinearXAxis
	{
		#region Constructors

		/// <summary>
		/// Default constructor
		/// </summary>
		public LinearXAxisDateTime() : base()
		{
			// Every constructor applies the day-month label format.
			SetDefaults();
		}

		internal LinearXAxisDateTime(ChartBase aParent) : base(aParent)
		{
			SetDefaults();
		}

		internal LinearXAxisDateTime(int aX, int aY, int aLength, ChartBase aParent) : base(aX, aY, aLength, aParent)
		{
			SetDefaults();
		}

		#endregion

		#region Properties to control the display of the axis box

		private DateTime m_DispZoomStart, m_DispZoomEnd;
		private DateTime m_DispMinValue = Settings.KDefaultAxisDateTimeMinValue;
		private DateTime m_DispMaxValue = Settings.KDefaultAxisDateTimeMaxValue;
		private DateTime m_InitialDateTime = Settings.KDefaultAxisDateTimeInitialDateTime;
		/// <summary>
		/// The interval is stored in ticks: 36000000000 ticks equal one hour.
		/// </summary>
		private long m_MajorTickInterval = Settings.KDefaultAxisDateTimeInterval;

		private void SetDefaults()
		{
			StringFormat = @"dd MMM";
		}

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
				this.DispMinValue = Convert.ToDateTime(value);
			}
		}

		/// <summary>
		/// Indicates whether this property should be persisted in the serializer
		/// </summary>
		/// <returns></returns>
		protected virtual bool ShouldSerializeMinValue()
		{
			// Serialization is skipped while the value equals the Settings default.
			return this.DispMinValue != Settings.KDefaultAxisDateTimeMinValue;
		}

		/// <summary>
		/// Reset the property to its default value
		/// </summary>
		protected virtual void ResetMinValue()
		{
			this.DispMinValue = Settings.KDefaultAxisDateTimeMinValue;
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
				this.DispMaxValue = Convert.ToDateTime(value);
			}
		}

		/// <summary>
		/// Indicates whether this property should be persisted in the serializer
		/// </summary>
		/// <returns></returns>
		protected virtual bool ShouldSerializeMaxValue()
		{
			return this.DispMaxValue != Settings.KDefaultAxisDateTimeMaxValue;
		}

		/// <summary>
		/// Reset the property to its default value
		/// </summary>
		protected virtual void ResetMaxValue()
		{
			this.DispMaxValue = Settings.KDefaultAxisDateTimeMaxValue;
		}

		/// <summary>
		/// The absolute time corresponding to which a time reading is reset to zero. The default value implies no marking is necessary and time is displayed as is in the grid.
		/// Any other value implies all the timestamps are displayed as time elapsed since the initial datetime (hours:minutes:seconds). 
        /// For example, to express all coordinates in time lapsed since 9:00 a.m. of any day, this value will have to set to 9:00 a.m.  
		/// </summary>
		public DateTime InitialDateTime
		{
			get
			{
				return m_InitialDateTime;
			}
			set
			{
				// Only labels read this value. Changing it raises a notification but does not
				// recompute tick marks.
				if (m_InitialDateTime != value)
				{
					m_InitialDateTime = value;
					OnPropertyChanged("InitialDateTime");
				}
			}
		}

		/// <summary>
		/// Indicates whether this property should be persisted in the serializer
		/// </summary>
		/// <returns></returns>
		protected virtual bool ShouldSerializeInitialDateTime()
		{
			return this.InitialDateTime != Settings.KDefaultAxisDateTimeInitialDateTime;
		}

		/// <summary>
		/// Reset the property to its default value
		/// </summary>
		protected virtual void ResetInitialDateTime()
		{
			this.InitialDateTime = Settings.KDefaultAxisDateTimeInitialDateTime;
		}

		/// <summary>
		/// Interval between two successive major tick marks.
		/// </summary>
		public virtual TimeSpan MajorTickInterval
		{
			get
			{
				return new TimeSpan(m_MajorTickInterval);
			}
			set
			{
				if (m_MajorTickInterval != value.Ticks)
				{
					m_MajorTickInterval = value.Ticks;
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
			return this.MajorTickInterval.Ticks != Settings.KDefaultAxisDateTimeInterval; //1 hour
		}

		/// <summary>
		/// Reset the property to its default value
		/// </summary>
		protected virtual void ResetMajorTickInterval()
		{
			this.MajorTickInterval = new TimeSpan(Settings.KDefaultAxisDateTimeInterval); //1 hour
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
				// This is a direct unboxing cast, so the value must be a boxed DateTime.
				DispZoomStart = (DateTime)value;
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
				DispZoomEnd = (DateTime)value;
			}
		}

		/// <summary>
		/// Start value of the zoom range.
		/// </summary>
		internal DateTime DispZoomStart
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
		internal DateTime DispZoomEnd
		{
			get
			{
				return m_DispZoomEnd;
			}
			set
			{
				if (m_DispZoomEnd != value)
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
		internal DateTime DispMinValue
		{
			get
			{
				return m_DispMinValue;
			}
			set
			{
				// The minimum must stay strictly before the current maximum. Otherwise the
				// assignment is ignored.
				if (m_DispMinValue != value && value.CompareTo(m_DispMaxValue) < 0)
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
			return this.DispMinValue != Settings.KDefaultAxisDateTimeMinValue;
		}

		/// <summary>
		/// Reset the property to its default value
		/// </summary>
		protected virtual void ResetDispMinValue()
		{
			this.DispMinValue = Settings.KDefaultAxisDateTimeMinValue;
		}

		/// <summary>
		/// Maximum value to display on the x-axis
		/// </summary>
		internal DateTime DispMaxValue
		{
			get
			{
				return m_DispMaxValue;
			}
			set
			{
				// The maximum must stay strictly after the current minimum, so the order of
				// assignments in SetInterval matters.
				if (m_DispMaxValue != value && value.CompareTo(m_DispMinValue) > 0)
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
			return this.DispMaxValue != Settings.KDefaultAxisDateTimeMaxValue;
		}

		/// <summary>
		/// Reset the property to its default value
		/// </summary>
		protected virtual void ResetDispMaxValue()
		{
			this.DispMaxValue = Settings.KDefaultAxisDateTimeMaxValue;
		}

		public override bool SelectRegion(string sName)
		{
			Region oneRegion = this.Regions[sName];
			if (oneRegion == null)
				return false;
			else
			{
				// This is half the current span. The view is recentred on the region's midpoint
				// and keeps the same width.
				TimeSpan nCurLen = new TimeSpan(((DateTime)MaxValue - (DateTime)MinValue).Ticks / 2);
				DateTime nMid = (DateTime)oneRegion.StartValue + new TimeSpan(((DateTime)oneRegion.EndValue - (DateTime)oneRegion.StartValue).Ticks / 2);
				SetInterval(nMid - nCurLen, nMid + nCurLen);
				return true;
			}
		}

		internal override object Min(object aValueA, object aValueB)
		{
			int iCmp = DateTime.Compare((DateTime)aValueA, (DateTime)aValueB);
			if (iCmp < 0)
				return (DateTime)aValueA;
			else if (iCmp > 0)
				return (DateTime)aValueB;
			else
				return (DateTime)aValueA;
		}

		internal override object Max(object aValueA, object aValueB)
		{
			int iCmp = DateTime.Compare((DateTime)aValueA, (DateTime)aValueB);
			if (iCmp < 0)
				return (DateTime)aValueB;
			else if (iCmp > 0)
				return (DateTime)aValueA;
			else
				return (DateTime)aValueA;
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
			// This is the same linear pixel-to-value mapping as the long axis, computed on
			// DateTime ticks.
			long ticks = this.DispMinValue.Ticks + (long)Math.Round((double)((this.DispMaxValue.Ticks - this.DispMinValue.Ticks) * ((float)(aX - StartingPoint.X) / (float)Length)));
			return new DateTime(ticks);
		}

		/// <summary>
		/// Get the string corresponding to x-value at a given horizontal coordinate (in the Graphics) appropriately formatted
		/// </summary>
		/// <param name="aX"></param>
		/// <returns></returns>
		internal override string GetValueString(int aX)
		{
			DateTime dt = Convert.ToDateTime(GetValue(aX));
			// Only the Settings default value shows absolute times. Any other value shows the time
			// elapsed since InitialDateTime.
			if (InitialDateTime == Settings.KDefaultAxisDateTimeInitialDateTime)
			{
				return dt.ToString(StringFormat);
			}
			else
			{
				TimeSpan minTs = dt.Subtract(InitialDateTime);
				// Hours are not wrapped at 24, so 26 h 5 min 3 s shows as "26:05:03".
				int hours = (int)Math.Floor(minTs.TotalHours);
				return hours.ToString() + ":" + minTs.Minutes.ToString("00") + ":" + minTs.Seconds.ToString("00");
			}
		}

		internal override string GetValueString(object aValue)
		{
			if (aValue == null)
				return string.Empty;
			else
			{
				DateTime dt = Convert.ToDateTime(aValue);
				if (InitialDateTime == Settings.KDefaultAxisDateTimeInitialDateTime)
				{
					return dt.ToString(StringFormat);
				}
				else
				{
					TimeSpan minTs = dt.Subtract(InitialDateTime);
					int hours = (int)Math.Floor(minTs.TotalHours);
					return hours.ToString() + ":" + minTs.Minutes.ToString("00") + ":" + minTs.Seconds.ToString("00");
				}
			}
		}

		internal override int GetCoordinate(object aValue)
		{
			if (aValue == null)
				return int.MinValue;
			else
			{
				DateTime dt = Convert.ToDateTime(aValue);
				// Values map by ticks relative to the displayed minimum.
				return StartingPoint.X + (int)Math.Round(((float)(dt.Ticks - DispMinValue.Ticks) / (DispMaxValue.Ticks - DispMinValue.Ticks)) * this.Length);
			}
		}

		/// <summary>
		/// The scan assumes items are in ascending X order. See the long axis for the meaning of
		/// the bounds.
		/// </summary>
		internal override void GetIndexInterval(DataItemCollection aDic, out int iBegin, out int iEnd)
		{
			long dLeft = DispMinValue.Ticks;
			long dRight = DispMaxValue.Ticks;
			int iDicCount = aDic.Count;

            iBegin = iEnd = -1;
			if (!(iDicCount > 0))
				return;
			int j = 0;
			while (j < iDicCount)
			{
				if (Convert.ToDateTime(aDic[j].X).Ticks < dLeft)
					j++;
				else
					break;
			}
			iBegin = Math.Max(0, j - 1);
			while (j < iDicCount)
			{
				if (Convert.ToDateTime(aDic[j].X).Ticks > dRight)
					break;
				else
					j++;
			}
			iEnd = Math.Min(j, iDicCount - 1);
		}

		#endregion

		#region Tick Marks

		internal override void CalculateMajorTickMarks()
		{
			long nTotalRange;
			if (m_MajorTickInterval <= 0)
				nTotalRange = DispMaxValue.Ticks - DispMinValue.Ticks;
			else
				nTotalRange = m_MajorTickInterval;

			//calculate Start value and End Value by extending a little
			long nStartValue = (long)(Math.Floor((double)DispMinValue.Ticks / (double)nTotalRange) * nTotalRange) - nTotalRange;
			long nEndValue = (long)(Math.Ceiling((double)DispMaxValue.Ticks / (double)nTotalRange) * nTotalRange) + nTotalRange;

            long nGap = (nEndValue - nStartValue)/nTotalRange;

            // When there would be more major ticks than pixels along the axis, the list is cleared
            // instead of being filled.
            if (nGap > this.Length)
            {
                MajorTickMarks.Clear();
                return;
            }


			List<TickMark> dTickMarks = new List<TickMark>();
            DateTime dt;
			for (long i = nStartValue; i <= nEndValue; i += nTotalRange)
			{
                // DateTime cannot hold negative ticks, so a start extended before year one is
                // clamped to 0.
                if (i < 0)
                    i = 0;
                dt = new DateTime(i);
				dTickMarks.Add(new TickMark(GetCoordinate(dt), dt));
			}
			MajorTickMarks = dTickMarks;
		}

        #endregion

		internal override void Move(int anOffset)
		{
			if (anOffset != 0)
			{
				int nOrigion = StartingPoint.X;
				long nlen = DispMaxValue.Ticks - DispMinValue.Ticks;
				// The pixel offset becomes the new start time, and the span in ticks is kept.
				DateTime dtNewStart = Convert.ToDateTime(GetValue(nOrigion + anOffset));
                SetInterval(dtNewStart, new DateTime(dtNewStart.Ticks + nlen));
			}
		}

		#region Methods to Calculate/Adjust Display

		internal override void SetInterval(object aMinValue, object aMaxValue)
		{
			DateTime minVal = (DateTime)aMinValue;
			DateTime maxVal = (DateTime)aMaxValue;
			if (minVal.CompareTo(maxVal) == 0)
				return;
			// The order follows the same rule as the long axis: the minimum is set first only when
			// the new range lies wholly before the current minimum.
			if (maxVal.CompareTo(DispMinValue) <= 0)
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
