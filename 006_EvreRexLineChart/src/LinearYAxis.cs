using System;
using System.Collections.Generic;

namespace EvreRex.LineChart
{
	/// <summary>
	/// Y axis with a linear scale.
	/// </summary>
	public abstract class LinearYAxis : YAxis
	{
		public LinearYAxis() : base() { }

		internal LinearYAxis(ChartBase aParent) : base(aParent) { }

		internal LinearYAxis(int aX, int aY, int aLength, ChartBase aParent) : base(aX, aY, aLength, aParent) { }

		/// <summary>
		/// Major ticks first, then MinorTickCount evenly spaced minor ticks between neighbouring
		/// majors; only ticks within the axis span are kept. Screen y grows downward, so the span
		/// runs from StartingPoint.Y up to StartingPoint.Y - Length.
		/// </summary>
		internal override void CalculateTickMarks()
		{
			CalculateMajorTickMarks();
			List<TickMark> majors = MajorTickMarks;
			if (majors.Count < 1)
				return;

			int bottom = StartingPoint.Y;
			int top = bottom - Length;
			int minorTickCount = MinorTickCount;
			List<TickMark> visibleTicks = new List<TickMark>(majors.Count);
			List<int> minors = new List<int>();
			for (int i = 0; i < majors.Count; i++)
			{
				int coordinate = majors[i].Coordinate;
				if (i < majors.Count - 1)
				{
					double step = (double)(majors[i + 1].Coordinate - coordinate) / (minorTickCount + 1);
					for (int j = 1; j <= minorTickCount; j++)
					{
						int minor = coordinate + (int)Math.Round(j * step);
						if (minor <= bottom && minor >= top)
							minors.Add(minor);
					}
				}
				if (coordinate <= bottom && coordinate >= top)
					visibleTicks.Add(majors[i]);
			}
			MajorTickMarks = visibleTicks;
			MinorTickMarks = minors;
		}
	}
}
