using System;
using System.Drawing;
using System.ComponentModel;
using EvreRex.Common;
using System.Collections.Generic;

namespace EvreRex.LineChart
{
	/// <summary>
	/// This class represents a linear Y axis with minimum, maximum, and tick interval settings in single precision floating point values.
	/// </summary>
	public class LinearYAxisFloat : LinearYAxis
	{
		#region Private Fields
		/// <summary>
		/// Local property storage.
		/// </summary>
		private float m_DispZoomStart;
		private float m_DispZoomEnd;
		private float m_DispMinValue = Settings.KDefaultAxisFloatMinValue;
		private float m_DispMaxValue = Settings.KDefaultAxisFloatMaxValue;
		private float m_MajorTickInterval = Settings.KDefaultAxisFloatInterval;
		#endregion //Private Fields

		#region Constructors
		/// <summary>
		/// Parameterless constructor.
		/// </summary>
		public LinearYAxisFloat()
		{ }

		/// <summary>
		/// Initializes a new LinearYAxisFloat class given a parent ChartBase object.
		/// </summary>
		/// <param name="aParent">Reference to the parent ChartBase object.</param>
		internal LinearYAxisFloat(ChartBase aParent) : base(aParent)
		{ }

		/// <summary>
		/// Construct the axis with specified location, size, and parent ChartBase object.
		/// </summary>
		/// <param name="aX">X-Coordinate of the left end of the axis.</param>
		/// <param name="aY">Y-Coordinate of the top end of the axis.</param>
		/// <param name="aLength">Height of the axis.</param>
		/// <param name="aParent">Reference to the parent ChartBase object.</param>
		internal LinearYAxisFloat(int aX,int aY, int aLength, ChartBase aParent)
			: base(aX,aY,aLength,aParent)
		{ }
		#endregion //Constructors

		#region Public Properties
		/// <summary>
		/// Gets and sets the minimum displayed value of the axis.
		/// </summary>
		[
#if COMPACT_FRAMEWORK
#else
		DesignerSerializationVisibility (DesignerSerializationVisibility.Visible),
#endif
		Editor (typeof (EvreRex.Common.TypeConverters.DoubleTypeEditor), typeof (System.Drawing.Design.UITypeEditor)),
		Category("Axis")
		]
		public override object MinValue
		{
			get { return DispMinValue; }
			set
			{
				DispMinValue = (float)(Convert.ToDouble (value));
			}
		}
		///<summary>
		/// Returns true if the value of the <see cref="MinValue"/> property has changed from its default value.
		///</summary>
		protected virtual bool ShouldSerializeMinValue()
		{
			return !(DispMinValue == Settings.KDefaultAxisFloatMinValue);
		}

		/// <summary>
		/// Resets the value of the <see cref="MinValue"/> property to its default value.
		/// </summary>
		protected virtual void ResetMinValue()
		{
			DispMinValue = Settings.KDefaultAxisFloatMinValue;
		}

		/// <summary>
		/// Gets and sets the maximum displayed value of the axis.
		/// </summary>
		[
#if COMPACT_FRAMEWORK
#else
		DesignerSerializationVisibility (DesignerSerializationVisibility.Visible),
#endif
		Editor (typeof (EvreRex.Common.TypeConverters.DoubleTypeEditor), typeof (System.Drawing.Design.UITypeEditor)),
		Category("Axis")
		]
		public override object MaxValue
		{
			get { return DispMaxValue; }
			set
			{
				DispMaxValue = (float)(Convert.ToDouble (value));
			}
		}
		///<summary>
		/// Returns true if the value of the <see cref="MaxValue"/> property has changed from its default value.
		///</summary>
		protected virtual bool ShouldSerializeMaxValue()
		{
			return !(DispMaxValue == Settings.KDefaultAxisFloatMaxValue);
		}

		/// <summary>
		/// Resets the value of the <see cref="MaxValue"/> property to its default value.
		/// </summary>
		protected virtual void ResetMaxValue()
		{
			DispMaxValue = Settings.KDefaultAxisFloatMaxValue;
		}

		/// <summary>
		/// Gets and sets the interval between consecutive major tick marks.
		/// </summary>
		[
		DesignerSerializationVisibility (DesignerSerializationVisibility.Visible),
		Editor (typeof (EvreRex.Common.TypeConverters.DoubleTypeEditor), typeof (System.Drawing.Design.UITypeEditor)),
		Category("Axis")
		]
		public virtual float MajorTickInterval
		{
			get { return m_MajorTickInterval; }
			set
			{
				if (m_MajorTickInterval != value)
				{
					m_MajorTickInterval = value;

					CalculateTickMarks ();
					OnPropertyChanged("MajorTickInterval");
				}
			}
		}
		///<summary>
		/// Returns true if the value of the <see cref="MajorTickInterval"/> property has changed from its default value.
		///</summary>
		protected virtual bool ShouldSerializeMajorTickInterval()
		{
			return !(MajorTickInterval == Settings.KDefaultAxisFloatInterval);
		}

		/// <summary>
		/// Resets the value of the <see cref="MajorTickInterval"/> property to its default value.
		/// </summary>
		protected virtual void ResetMajorTickInterval()
		{
			MajorTickInterval = Settings.KDefaultAxisFloatInterval;
		}
		#endregion //Public Properties

		#region Internal Properties

		/// <summary>
		/// The value of the Y axis at the start of the region of interest.
		/// </summary>
		internal override object ZoomStart
		{
			get { return DispZoomStart; }
			set { DispZoomStart = (float)value; }
		}

		/// <summary>
		/// The value of the Y axis at the end of the region of interest.
		/// </summary>
		internal override object ZoomEnd
		{
			get { return DispZoomEnd; }
			set{ DispZoomEnd = (float)value; }
		}

		/// <summary>
		/// Gets and sets the view's start value (float)
		/// </summary>
		internal float DispZoomStart
		{
			get { return m_DispZoomStart; }
			set { if (m_DispZoomStart != value)
				  {
					  m_DispZoomStart = value;
					  OnPropertyChanged("ZoomStart");
				  }
			}
		}

		/// <summary>
		/// Gets and sets the view's end value (float)
		/// </summary>
		internal float DispZoomEnd
		{
			get { return m_DispZoomEnd; }
			set { if (m_DispZoomEnd != value)
				  {
					  m_DispZoomEnd = value;
					  OnPropertyChanged("ZoomEnd");
				  }
			}
		}

		/// <summary>
		/// Gets and sets the minimum axis value (float)
		/// </summary>
		internal float DispMinValue
		{
			get { return m_DispMinValue; }
			set
			{
				if (m_DispMinValue != value &&
					value < m_DispMaxValue)
				{
					m_DispMinValue = value;

					CalculateTickMarks();
					OnPropertyChanged("MinValue");
				}
			}
		}
		///<summary>
		/// Returns true if the value of the <see cref="DispMinValue"/> property has changed from its default value.
		///</summary>
		protected virtual bool ShouldSerializeDispMinValue()
		{
			return !(DispMinValue == Settings.KDefaultAxisFloatMinValue);
		}

		/// <summary>
		/// Resets the value of the <see cref="DispMinValue"/> property to its default value.
		/// </summary>
		protected virtual void ResetDispMinValue()
		{
			DispMinValue = Settings.KDefaultAxisFloatMinValue;
		}

		/// <summary>
		/// Gets and sets the maximum axis value (float)
		/// </summary>
		internal float DispMaxValue
		{
			get { return m_DispMaxValue; }
			set
			{
				if (m_DispMaxValue != value &&
					value > m_DispMinValue)
				{
					m_DispMaxValue = value;

					CalculateTickMarks ();
					OnPropertyChanged("MaxValue");
				}
			}
		}
		///<summary>
		/// Returns true if the value of the <see cref="DispMaxValue"/> property has changed from its default value.
		///</summary>
		protected virtual bool ShouldSerializeDispMaxValue()
		{
			return !(DispMaxValue == Settings.KDefaultAxisFloatMaxValue);
		}

		/// <summary>
		/// Resets the value of the <see cref="DispMaxValue"/> property to its default value.
		/// </summary>
		protected virtual void ResetDispMaxValue()
		{
			DispMaxValue = Settings.KDefaultAxisFloatMaxValue;
		}
		#endregion //Internal Properties

		#region Protected Methods
		/// <summary>
		/// Set the axis range to the coordinates of a named region of interest. 
		/// </summary>
		/// <param name="sName">Name of a <seealso cref="Region"/> in <see cref="Axis.Regions">RegionsCollection</see>.</param>
		public override bool SelectRegion(string sName)
		{
			Region region = Regions[sName];
			if (region == null)
				return false;

			float currentRange = (float)MaxValue - (float)MinValue;
			float middle = ((float)region.StartValue + (float)region.EndValue)/2;
			SetInterval (middle - currentRange / 2, middle + currentRange / 2);
			return true;
		}

		/// <summary>
		/// Returns the mimimal of two float values. 
		/// </summary>
		/// <param name="aValueA">A value.</param>
		/// <param name="aValueB">Another value.</param>
		/// <returns>A value that is mimimal out of the two.</returns>
		internal override object Min(object aValueA, object aValueB)
		{
			return Math.Min((float)aValueA, (float)aValueB);
		}

		/// <summary>
		/// Returns the maximum of two float values. 
		/// </summary>
		/// <param name="aValueA">A value.</param>
		/// <param name="aValueB">Another value.</param>
		/// <returns>A value that is maximum out of the two.</returns>
		internal override object Max(object aValueA, object aValueB)
		{
			return Math.Max((float)aValueA, (float)aValueB);
		}

		/// <summary>
		/// Returns the logical axis value at the specified Y-pixel coordinate. 
		/// </summary>
		/// <param name="aY">Y-coordinate on the screen.</param>
		/// <returns>The logical axis value.</returns>
		internal override object GetValue (int aY)
		{
			return DispMinValue + (DispMaxValue - DispMinValue) * ((StartingPoint.Y - aY) / (float)Length); 
		}

		/// <summary>
		/// Returns the string representation of the axis value at the specified Y-coordinate. 
		/// </summary>
		/// <param name="aY">Y-coordinate on the screen.</param>
		/// <returns>The logical axis value formatted as string.</returns>
		internal override string GetValueString (int aY)
		{
			return ((float) GetValue (aY)).ToString(StringFormat);
		}

		/// <summary>
		/// Returns the string representation of the specified axis value.
		/// </summary>
		/// <param name="aValue">The value on the axis.</param>
		/// <returns>The passed value formatted as string.</returns>
		internal override string GetValueString(object aValue)
		{
			if (aValue == null)
				return string.Empty;

			return ((float)(Convert.ToDouble (aValue))).ToString(StringFormat);
		}

		/// <summary>
		/// Returns the Y-pixel coordinate on this axis given the axis value. 
		/// </summary>
		/// <param name="aValue">Value on the axis.</param>
		/// <returns>The y-axis coordinate.</returns>
		internal override int GetCoordinate (object aValue)
		{
			if (aValue == null)
				return int.MinValue;

			float val = (float)Convert.ToDouble (aValue);
			if (float.IsInfinity (val))
				return int.MaxValue;
			
			return StartingPoint.Y - (int) Math.Round(((val - DispMinValue) / (DispMaxValue - DispMinValue)) * Length);
			
		}

		/// <summary>
		/// Calculates the major tick marks on this axis.
		/// </summary>
		internal override void CalculateMajorTickMarks()
		{
			float majorTickInterval = MajorTickInterval <= 0 ? DispMaxValue - DispMinValue : MajorTickInterval;
			float startNumber = (float) Math.Floor (DispMinValue/majorTickInterval) * majorTickInterval;
			float endNumber = (float)Math.Ceiling(DispMaxValue / majorTickInterval) * majorTickInterval;

			List<TickMark> tm = new List<TickMark>();
			for (long i = 0; (float)(startNumber + (double)i * majorTickInterval) <= endNumber; i++)
			{
				float value = (float)(startNumber + (double)i * majorTickInterval);
				tm.Add(new TickMark(GetCoordinate(value), value));
			}

			MajorTickMarks = tm;
		}

		/// <summary>
		/// Move the axis range a number of pixels in the positive Y direction. 
		/// </summary>
		/// <param name="anOffset">Number of pixels to move by.</param>
		internal override void Move(int anOffset)
		{
			if (anOffset != 0)
			{
				int originalStart = StartingPoint.Y;

				float interval = DispMaxValue - DispMinValue;

				float startValue = (float) GetValue(originalStart + anOffset);
				SetInterval(startValue, startValue + interval);
			}
		}

		/// <summary>
		/// Sets the minimum and maximum values of the axis.  (Do not use this method.
		/// Use properties for value assignment.)
		/// </summary>
		/// <param name="aMinValue">The minimum value of the axis.</param>
		/// <param name="aMaxValue">The maximum value of the axis.</param>
		internal override void SetInterval(object aMinValue, object aMaxValue)
		{
			float minValue = (float) aMinValue;
			float maxValue = (float) aMaxValue;

			if (minValue == maxValue)
				return;
			else
			if (maxValue <= DispMinValue)
			{
				DispMinValue = minValue;
				DispMaxValue = maxValue;
			}
			else
			{
				DispMaxValue = maxValue;
				DispMinValue = minValue;
			}
		}
		#endregion
	}
}
