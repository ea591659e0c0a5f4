using System;
using System.Collections.Generic;
using System.Drawing;

namespace EvreRex.LineChart
{
	/// <summary>
	/// A YAxis scaled in decimal logarithms
	/// </summary>
	public abstract class LogarithmicYAxis : YAxis
	{
		/// <summary>
		/// Initializes a new instance of the LogarithmicYAxis class.
		/// </summary>
		public LogarithmicYAxis()
			: base()
		{
			SetDefaults();
		}

		/// <summary>
		/// Initializes a new instance of the LogarithmicYAxis class.
		/// </summary>
		/// <param name="aParent"></param>
		internal LogarithmicYAxis(ChartBase aParent)
			: base(aParent)
		{
			SetDefaults();
		}

		/// <summary>
		/// Initializes a new instance of the LogarithmicYAxis class.
		/// </summary>
		/// <param name="aX"></param>
		/// <param name="aY"></param>
		/// <param name="aLength"></param>
		/// <param name="aParent"></param>
		internal LogarithmicYAxis(int aX, int aY, int aLength, ChartBase aParent)
			: base(aX, aY, aLength, aParent)
		{
			SetDefaults();
		}

		#region private methods
		private void SetDefaults()
		{
			// Reassigning through the property forces the count to 0 or 8, as required by the
			// override below.
			MinorTickCount = MinorTickCount;
		}
		#endregion

		#region public methods
		/// <summary>
		/// gets/sets the minotickcount
		/// </summary>
		/// <value>The MinorTickCount</value>
		public override int MinorTickCount
		{
			get { return base.MinorTickCount; }
			set
			{
				// Any nonzero count becomes 8, the minors at 2..9 times each decade; 0 keeps minor
				// ticks off.
				value = (value == 0) ? 0 : Settings.KDefaultAxisMinorTickCountLogarithmic;				// logarithmic Axes can only have 0 or 8 minor ticks
				base.MinorTickCount = value;
			}
		}

		/// <summary>
		/// Calculates all tick marks.
		/// </summary>
		internal override void CalculateTickMarks()
		{
			// Major ticks must exist first, because the minors are placed between neighbouring
			// majors.
			CalculateMajorTickMarks();

			// Local variables for better performance
			Point lStart = StartingPoint;
			int lMajorCount = MajorTickCount;
			int lMinorCount = MinorTickCount;
			List<TickMark> lMajorTicks = MajorTickMarks;
			List<TickMark> lListOfMajors = new List<TickMark>(lMajorCount);
			// Assumes MajorTickCount is at least 1; with 0, the last major tick below would be
			// read at index -1.
			List<int> lListOfMinors = new List<int>((lMajorCount - 1) * lMinorCount);

			int lYMin = StartingPoint.Y;							// lowest y-value
			int lYMax = lYMin - Length;								// highest y-value

			for (int i = 0; i < lMajorCount - 1; i++)
			{											// create minors
				int lY1 = lMajorTicks[i].Coordinate;
				double lIncrement = Math.Round((double)(lY1 - lMajorTicks[i + 1].Coordinate));
				for (int k = 1; k <= lMinorCount; k++)
				{
					// The k-th minor lies log10(k+1) of a decade above the major: with a 100 px
					// decade, k = 1 (value 2x) sits 30 px up.
					int lY = lY1 - (int)(lIncrement * Math.Log10(k + 1));
					if (lY > lYMin || lY < lYMax) continue;
					lListOfMinors.Add(lY);
				}
				// Out-of-span majors are dropped only after their minors are made, so a decade
				// that starts below the axis still shows its visible minors.
				if (lY1 > lYMin || lY1 < lYMax) continue;
				lListOfMajors.Add(lMajorTicks[i]);
			}
			// The last major has no upper neighbour, so it gets no minors and is range-checked on
			// its own.
			int lYBig = lMajorTicks[lMajorCount - 1].Coordinate;	//must be added outside of loop
			if (lYBig >= lYMax && lYBig <= lYMin)
			{
				lListOfMajors.Add(lMajorTicks[lMajorCount - 1]);
			}
			MajorTickMarks = lListOfMajors;
			MinorTickMarks = lListOfMinors;
		}
		#endregion  
	}
}
