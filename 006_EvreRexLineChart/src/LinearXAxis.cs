using System;
using System.Collections.Generic;

namespace EvreRex.LineChart
{
	/// <summary>
	/// X axis for linear data for the x axis.
	/// </summary>
	public abstract class LinearXAxis : XAxis
	{
		#region Constructors
		
		/// <summary>
		/// Default constructor
		/// </summary>
		public LinearXAxis() : base() { }

		internal LinearXAxis(ChartBase aParent) : base(aParent) { }

		internal LinearXAxis(int aX, int aY, int aLength, ChartBase aParent) : base(aX, aY, aLength, aParent) { }
		
		#endregion

		#region CalculateTickmarks

		/// <summary>
		/// Calculate the coordinates for tick marks. Parent chart must be set for this axis before this method can be called.
		/// Only the tick marks lying within the axis are kept.
		/// </summary>
		internal override void CalculateTickMarks()
		{
			// The major ticks are computed first, because the minor ticks are interpolated between
			// them.
			CalculateMajorTickMarks();
			List<TickMark> ticksMarks = this.MajorTickMarks;
			// The visible list replaces MajorTickMarks at the end, so ticks outside the axis are
			// dropped.
			List<TickMark> visibleTicks = new List<TickMark>(ticksMarks.Capacity);
			int iTicksCount = ticksMarks.Count;
			int minorTickCount = this.MinorTickCount;

			// With no major ticks, the method returns and both tick lists are left unchanged.
			if (iTicksCount < 1)
				return;

			int startPoint = this.StartingPoint.X;
			int endPoint = startPoint + this.Length;
			List<int> dCoordinates = new List<int>((iTicksCount - 1) * minorTickCount);
			int markPosition;
			int i = 0;
			while (i < iTicksCount - 1)
			{
				markPosition = ticksMarks[i].Coordinate;
				// The minor step is rounded to whole pixels. Majors at 10 and 60 with 4 minor
				// ticks give a step of 50/5 = 10, so the minors fall at 20, 30, 40 and 50.
				double incremental = Math.Round((double)(ticksMarks[i + 1].Coordinate - markPosition)/(double)(minorTickCount+1));
				//calculate intermediate coordinates
				int innerCoordinate;
				for (int j = 1; j <= minorTickCount; j++)
				{
					innerCoordinate = markPosition + (int)Math.Round(j * incremental);
					// Minor ticks beyond the axis ends are dropped one by one, because major ticks
					// extend past both ends.
					if (innerCoordinate < startPoint || innerCoordinate > endPoint)
						continue;
					dCoordinates.Add(innerCoordinate);
				}

				if (markPosition >= startPoint && markPosition <= endPoint)
					visibleTicks.Add(ticksMarks[i]);

				i++;
			}
			//check the last item
			markPosition = ticksMarks[i].Coordinate;
			if (markPosition <= endPoint && markPosition >= startPoint)
			{
				visibleTicks.Add(ticksMarks[i]);
			}
			MajorTickMarks = visibleTicks;
			MinorTickMarks = dCoordinates;
		}

		#endregion
	}
}
