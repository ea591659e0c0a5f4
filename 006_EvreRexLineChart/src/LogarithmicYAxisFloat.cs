using System;
using System.Collections.Generic;
using System.Drawing;

namespace EvreRex.LineChart
{
	/// <summary>
	/// A YAxis with logarithmic scaling based on floats.
	/// </summary>
	public class LogarithmicYAxisFloat : LogarithmicYAxis
	{
		#region Private Fields

		/// <summary>
		/// Zoom and display bounds are kept as base-10 exponents, not as plain values.
		/// </summary>
		private float m_DispZoomStart;
		//NOTE: These variables are the exponents of the actual minimum and 
		//      maximum values displayed on the axis
		private float m_DispMinValue = -1;              // 10 ^ (-1) = 0.1
		private float m_DispMaxValue = 3;               // 10 ^ 3 = 1000
		private float m_DispZoomEnd;
		#endregion   

		#region Constructors...

		/// <summary>
		/// Initializes a new instance of the LogarithmicYAxisFloat class.
		/// </summary>
		public LogarithmicYAxisFloat()
			: base()
		{
			SetDefaults();
		}

		/// <summary>
		/// Initializes a new instance of the LogarithmicYAxisFloat class.
		/// </summary>
		/// <param name="aParent"></param>
		internal LogarithmicYAxisFloat(ChartBase aParent)
			: base(aParent)
		{
			SetDefaults();
		}

		/// <summary>
		/// Initializes a new instance of the LogarithmicYAxisFloat class.
		/// </summary>
		/// <param name="aX"></param>
		/// <param name="aY"></param>
		/// <param name="aLength"></param>
		/// <param name="aParent"></param>
		internal LogarithmicYAxisFloat(int aX, int aY, int aLength, ChartBase aParent)
			: base(aX, aY, aLength, aParent)
		{
			SetDefaults();
		}
		#endregion

		#region  Public Methods and Properties ...

		/// <summary>
		/// Set default Values for axis
		/// </summary>
		private void SetDefaults()
		{
			DispMinValue = Settings.KDefaultLogAxisFloatMinValue;
			DispMaxValue = Settings.KDefaultLogAxisFloatMaxValue;
			MajorTickCount = GetMajorCount();
			CalculateTickMarks();
		}
		#endregion

		#region Public Methods and Properties...

		/// <summary>
		/// Gets or sets the minimum value of the logarithmic axes.
		/// </summary>
		/// <value></value>
		public override object MinValue
		{
			get
			{
				float lValueAsFloat = (float)Math.Pow(10, DispMinValue);
				return lValueAsFloat;
			}
			set
			{
				float lValueAsFloat = (float)Convert.ToDouble(value);
				if (lValueAsFloat > 0)
				{
					float lValueAsExponent = (float)Math.Log10(lValueAsFloat);
					DispMinValue = lValueAsExponent;
				}
			}
		}

		/// <summary>
		/// Determines whether [should serialize minimum value].
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if [should serialize minimum value]; otherwise, <c>false</c>.
		/// </returns>
		protected virtual bool ShouldSerializeMinValue()
		{
			// This checks the exponent against 0 (value 1), while the constructors default it to
			// -1.
			return DispMinValue != 0;
		}

		/// <summary>
		/// Resets the minimum value.
		/// </summary>
		protected virtual void ResetMinValue()
		{
			DispMinValue = 0;
		}

		/// <summary>
		/// Gets or sets the maximum value of the logarithmic axes.
		/// </summary>
		/// <value></value>
		public override object MaxValue
		{
			get
			{
				float lValueAsFloat = (float)Math.Pow(10, DispMaxValue);
				return lValueAsFloat;
			}
			set
			{
				float lValueAsFloat = (float)Convert.ToDouble(value);
				if (lValueAsFloat > 0)
				{
					float lValueAsExponent = (float)Math.Log10(lValueAsFloat);
					DispMaxValue = lValueAsExponent;
				}
			}
		}

		/// <summary>
		/// Determines whether [should serialize maximum value].
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if [should serialize maximum value]; otherwise, <c>false</c>.
		/// </returns>
		protected virtual bool ShouldSerializeMaxValue()
		{
			// The exponent 10 means a value of 1e10, which differs from the constructor default of
			// 3.
			return DispMaxValue != 10;
		}

		/// <summary>
		/// Resets the maximum value.
		/// </summary>
		protected virtual void ResetMaxValue()
		{
			DispMaxValue = 10;
		}

	    internal override object ZoomStart
	    {
	        get { return DispZoomStart; }
	        set { DispZoomStart = (float) value; }
	    }

	    internal override object ZoomEnd
	    {
	        get { return DispZoomEnd; }
	        set { DispZoomEnd = (float) value; }
	    }

	    /// <summary>
		/// Gets or sets the zoom start.
		/// </summary>
		/// <value>The zoom start.</value>
		internal float DispZoomStart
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
		/// Gets or sets the zoom end.
		/// </summary>
		/// <value>The zoom end.</value>
		internal float DispZoomEnd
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

		/// <summary>
		/// Gets or sets the minimum value (exponent) of the axis.
		/// </summary>
		/// <value></value>
		internal float DispMinValue
		{
			get
			{
				return m_DispMinValue;
			}
			set
			{
				// Only changes that keep min strictly below max are accepted; others are ignored
				// without notice. The tick count and tick marks are rebuilt on each change.
				if ((m_DispMinValue != value) && (value < m_DispMaxValue))
				{
					m_DispMinValue = value;
					MajorTickCount = GetMajorCount();
					CalculateTickMarks();
					OnPropertyChanged("MinValue");
				}
			}
		}

		/// <summary>
		/// Determines whether [should serialize disp minimum value].
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if [should serialize disp minimum value]; otherwise, <c>false</c>.
		/// </returns>
		protected virtual bool ShouldSerializeDispMinValue()
		{
			return (DispMinValue != 0);
		}

		/// <summary>
		/// Resets the disp minimum value.
		/// </summary>
		protected virtual void ResetDispMinValue()
		{
			DispMinValue = 0;
		}

		/// <summary>
		/// Gets or sets the maximum value (exponent) of the axis.
		/// </summary>
		/// <value></value>
		internal float DispMaxValue
		{
			get
			{
				return m_DispMaxValue;
			}
			set
			{
				if ((m_DispMaxValue != value) && (value > m_DispMinValue))
				{
					m_DispMaxValue = value;
					MajorTickCount = GetMajorCount();
					CalculateTickMarks();
					OnPropertyChanged("MaxValue");
				}
			}
		}

		/// <summary>
		/// Determines whether [should serialize disp maximum value].
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if [should serialize disp maximum value]; otherwise, <c>false</c>.
		/// </returns>
		protected virtual bool ShouldSerializeDispMaxValue()
		{
			return (DispMaxValue != 10);
		}

		/// <summary>
		/// Resets the disp maximum value.
		/// </summary>
		protected virtual void ResetDispMaxValue()
		{
			DispMaxValue = 10;
		}
		#endregion

		#region internal Methods the basic class overrides ...
		/// <summary>
		/// Selects the region.
		/// </summary>
		/// <param name="Name">The name.</param>
		/// <returns></returns>
		public override bool SelectRegion(string Name)
		{
			Region lRegion = Regions[Name];
			if (lRegion == null) return false;
			// Centres the current span in decades on the region's midpoint. StartValue and EndValue
			// must be boxed floats or the casts throw.
			float lExtent = DispMaxValue - DispMinValue;
			float lMedian = ((float)lRegion.StartValue + (float)lRegion.EndValue) / 2;
			float lHalf = (float)Math.Pow(10, lExtent / 2);
			SetInterval(lMedian / lHalf, lMedian * lHalf);
			return true;
		}
		#endregion
		#region Internal Methods the basic class overrides ...

		internal override object Min(object aValueA, object aValueB)
		{
			return Math.Min((float)aValueA, (float)aValueB);
		}

		internal override object Max(object aValueA, object aValueB)
		{
			return Math.Max((float)aValueA, (float)aValueB);
		}

		/// <summary>
		/// Gets the value of the chart axis to draw or select.
		/// </summary>
		/// <param name="aY">The position of the mouse.</param>
		/// <returns></returns>
		internal override object GetValue(int aY)
		{
			// Linear interpolation in exponent space: with exponents -1..3, the axis midpoint
			// gives 10^1 = 10.
			float aExponent = DispMinValue + (DispMaxValue - DispMinValue) * ((float)(StartingPoint.Y - aY) / (float)Length);
			return (float)Math.Pow(10, aExponent);
		}

		/// <summary>
		/// Gets the string of the value of the chart axis to draw or select.
		/// </summary>
		/// <param name="aY">The pos.</param>
		/// <returns></returns>
		internal override string GetValueString(int aY)
		{
			return ((float)GetValue(aY)).ToString(StringFormat);
		}

		/// <summary>
		/// Gets the string of a value of the chart axis to draw or select.
		/// </summary>
		/// <param name="aValue">Value to convert.</param>
		/// <returns></returns>
		internal override string GetValueString(object aValue)
		{
			if (aValue == null) return string.Empty;
			return ((float)(Convert.ToDouble(aValue))).ToString(StringFormat);
		}

		/// <summary>
		/// Gets the coordinate (x or y) of the chart axis where a value should be drawn.
		/// </summary>
		/// <param name="aValue">The value.</param>
		/// <returns></returns>
		internal override int GetCoordinate(object aValue)
		{
			// Null maps to int.MinValue. Zero gives an infinite log and maps to int.MaxValue,
			// which callers treat as off-axis.
			if (aValue == null) return int.MinValue;
			float lExp = (float)Math.Log10(Convert.ToDouble(aValue));
			if (float.IsInfinity(lExp)) return int.MaxValue;
			return StartingPoint.Y - (int)Math.Round((lExp - DispMinValue) / (DispMaxValue - DispMinValue) * Length);
		}

		/// <summary>
		/// Sets the minimum and maximum displayed on the axis.
		/// </summary>
		/// <param name="aMinValue">The minimum value.</param>
		/// <param name="aMaxValue">The maximum value.</param>
		internal override void SetInterval(object aMinValue, object aMaxValue)
		{

			// Both arguments must be boxed floats.
			float aDispMin = (float)Math.Log10((float)aMinValue);
			float aDispMax = (float)Math.Log10((float)aMaxValue);
			if (aDispMin == aDispMax) return;
			// The order of assignment matters, because each setter rejects a value that would
			// cross the other bound. When moving down, the minimum is set first, otherwise the
			// maximum is.
			if (aDispMax <= DispMinValue)
			{
				DispMinValue = aDispMin;
				DispMaxValue = aDispMax;
			}
			else
			{
				DispMaxValue = aDispMax;
				DispMinValue = aDispMin;
			}
		}

		/// <summary>
		/// Calculates the tick marks for the axis.
		/// </summary>
		internal override void CalculateMajorTickMarks()
		{
			// Ticks start at the decade at or below the minimum, clamped at 1e-15.
			int lPower = Math.Max((int)Math.Floor(DispMinValue), -15);
			float lBigTickValue = (float)Math.Pow(10, lPower);
			int lCount = MajorTickCount;
			List<TickMark> ltm = new List<TickMark>(lCount);
			for (int i = 0; i < lCount; i++)
			{
				ltm.Add(new TickMark(GetCoordinate(lBigTickValue), lBigTickValue));
				// Rounding to |lPower| decimals cancels float drift, for example keeping 0.1*10 at
				// exactly 1. Once lPower reaches 0 values are rounded to whole numbers.
				lBigTickValue = (float)Math.Round(lBigTickValue *= 10, Math.Abs(lPower));
				if (lPower < 0) lPower++;
			}
			MajorTickMarks = ltm;
		}

		/// <summary>
		/// Moves thi axis for a specified distance.
		/// </summary>
		/// <param name="anOffset">The offset.</param>
		internal override void Move(int anOffset)
		{
			if (anOffset != 0)
			{
				int lY = StartingPoint.Y;
				float lLength = DispMaxValue - DispMinValue;
				float lMinValue = (float)GetValue(lY + anOffset);
				// Keeps the same span in decades while shifting the lower bound by the pixel
				// offset.
				float lMaxValue = (float)(Math.Pow(10, Math.Log10(lMinValue) + lLength));
				SetInterval(lMinValue, lMaxValue);
			}
		}

		/// <summary>
		/// Calculates the major count for the axis.
		/// </summary>
		/// <returns></returns>
		private int GetMajorCount()
		{
			// Counts the decades covered plus one: exponents -1..3 give 3 - (-1) + 1 = 5 majors
			// (0.1 to 1000).
			return (int)(Math.Ceiling(m_DispMaxValue) - Math.Floor(m_DispMinValue) + 1);
		}
		#endregion Methods
	}
}
