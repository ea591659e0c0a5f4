using System;
using System.Drawing;

namespace EvreRex.LineChart
{
	/// <summary>
	/// Base class for the horizontal (x) axes of a chart.
	/// </summary>
	public abstract class XAxis : Axis
	{
		/// <summary>
		/// Convert coordinates to the bounding indices into the data collection: the points that are just below and just above the min and max coordinate values on the axis
		/// </summary>
		/// <param name="aDic">Data collection to determine the bounding indices for.</param>
		/// <param name="iBegin">Index (left position in the chart) whose x-coordinate is just below or equal to the starting point of the axis</param>
		/// <param name="iEnd">Index (right position in the chart) whose x-coordinate is just above or equal to the end point of the axis</param>
		internal abstract void GetIndexInterval(DataItemCollection aDic, out int iBegin, out int iEnd);

		#region Constructors

		/// <summary>
		/// Default constructor
		/// </summary>
		public XAxis() : base() { }

		internal XAxis(ChartBase aParent) : base(aParent) { }

		internal XAxis(int aX, int aY, int aLength, ChartBase aParent) : base(aX, aY, aLength, aParent) { }

		#endregion

		#region Drawing

		#region Lines and Tick Marks

		/// <summary>
		/// Draws the X axis line and tick marks
		/// </summary>
		/// <param name="gx"></param>
		internal override void DrawLineAndTickMarks(Graphics gx)
		{
			// Ticks hang below the axis line because screen Y grows downward; major and minor
			// ticks differ only in length.
			using (Pen axisPen = new Pen(this.Color))
			{
				Point startPoint = StartingPoint;
				gx.DrawLine(axisPen, startPoint.X, startPoint.Y, startPoint.X + Length, startPoint.Y);
				int majAxis = startPoint.Y;
				int majTicks = majAxis + this.MajorTickLength;
				int minTicks = majAxis + this.MinorTickLength;
				
				int coordinate;
				foreach (TickMark item in this.MajorTickMarks)
				{
					// Only the coordinate is used here; the tick's value matters when labels are
					// drawn.
					coordinate = item.Coordinate;
					gx.DrawLine(axisPen, coordinate, majAxis, coordinate, majTicks);
				}

				// Minor ticks are plain pixel coordinates with no value, so they get no label.
				foreach (int coord in this.MinorTickMarks)
				{
					gx.DrawLine(axisPen, coord, majAxis, coord, minTicks);
				}
			}
		}

		#endregion

		#region Grid Lines

		internal override void DrawGridLines(Graphics gx)
		{
			using (Pen gridPen = new Pen(this.GridColor))
			{
				// Grid lines run upward from the axis by PerpendicularLineLength, so they span the
				// plot area above it.
				int orgBottom = StartingPoint.Y;
				int orgTop = orgBottom - this.PerpendicularLineLength;
				int originPos = StartingPoint.X;
                int coordinate;
				foreach (TickMark item in this.MajorTickMarks)
				{
					coordinate = item.Coordinate;
					// A major tick at the axis origin is skipped, so no grid line is drawn over
					// the perpendicular axis at that X.
					if (coordinate == originPos)
						continue;
					gx.DrawLine(gridPen, coordinate, orgBottom, coordinate, orgTop);
				}
			}
		}

		#endregion

		#region Limit Lines

		internal override void DrawLimitLines(Graphics gx)
		{
			// With no limit lines nothing is drawn.
			if (LimitLines == null)
				return;
            int coord;
			int orgBottom = StartingPoint.Y;
			int orgTop = orgBottom - this.PerpendicularLineLength;
			Pen pen;
			foreach (LimitLine item in this.LimitLines)
			{
				// A limit line without a value has no position and is skipped.
				if (item.CorrespondingValue == null)
					continue;
				// A new pen is made per line because each limit line has its own color and width.
				// The finally block disposes it even when GetCoordinate or DrawLine throws.
				pen = new Pen(item.Color, (float)item.Width);
				try
				{
					coord = GetCoordinate(item.CorrespondingValue);
					gx.DrawLine(pen, coord, orgBottom, coord, orgTop);
				}
				finally
				{
					if (pen != null) pen.Dispose();
				}
			}
		}

		#endregion

		#region Regions

		internal override void DrawRegions(Graphics gx)
		{
			if (Regions == null)
				return;
            int nStart, nTop, nSize;
            // Regions fill the same vertical band as the grid lines, from the axis up by
            // PerpendicularLineLength.
            int nHeight = this.PerpendicularLineLength;
			nTop = StartingPoint.Y - nHeight;
			Brush brush;
            Point markPos;
			foreach (Region item in this.Regions)
			{
				// Both ends are needed to get a width, so half-open regions are skipped.
				if (item.StartValue == null || item.EndValue == null)
					continue;
				nStart = GetCoordinate(item.StartValue);
				// nSize is negative when EndValue lies before StartValue.
				nSize = GetCoordinate(item.EndValue) - nStart;

				//Only draw regions within the chart
				if (nStart > this.ChartRightBottom.X || (nStart + nSize) < 0)
					continue;

				// The fill is drawn before the name so the text stays visible on top of the shaded
				// band.
				brush = new SolidBrush(item.BackColor);
				try
				{
					gx.FillRectangle(brush, nStart, nTop, nSize, nHeight);
				}
				finally
				{
					if (brush != null) brush.Dispose();
				}

				brush = new SolidBrush(item.ForeColor);
				try
				{
					// The name is placed inside the region rectangle according to the region's
					// Alignment.
					markPos = this.GetRegionNamePosition(gx.MeasureString(item.Text, item.Font), item.Alignment, new Rectangle(nStart, nTop, nSize, nHeight));
					gx.DrawString(item.Text, item.Font, brush, markPos.X, markPos.Y);
				}
				finally
				{
					if (brush != null) brush.Dispose();
				}
			}
		}

		#endregion

		#region Labels
		
		/// <summary>
		/// Overrides default implementation to not only display labels of major tickmarks, 
		/// but also of LimitLines (only if the LimitLine lies within the axis and its label is to be displayed)
		/// </summary>
		internal override void DrawLabels(Graphics gx)
		{
            TickMark markAtTick;
            int nStartPos, nEndPos, coord;

			// Major tick labels use the axis color with no background fill.
			foreach (TickMark item in this.MajorTickMarks)
			{
				markAtTick = item;
				DrawLabel(gx, markAtTick, this.Color, Color.Empty, false);
			}

			nStartPos = StartingPoint.X;
			nEndPos = nStartPos + this.Length;
			// Limit line labels are drawn after the tick labels, so they cover any tick label at
			// the same spot. Lines outside the axis span get no label.
			foreach (LimitLine item in this.LimitLines)
			{
				coord = GetCoordinate(item.CorrespondingValue);
				if (coord < nStartPos || coord > nEndPos)
					continue;

				if (item.DisplayLabel)
					DrawLabel(gx, new TickMark(coord, item.CorrespondingValue), item.LabelForegroundColor, item.LabelBackgroundColor, true);
			}
		}

		/// <summary>
		/// Helper method to draw the value at the tick mark
		/// </summary>
		/// <param name="gx"></param>
		/// <param name="aCoordinate"></param>
		/// <param name="aColor"></param>
		/// <param name="aBgColor"></param>
		internal override void DrawLabel(Graphics gx, int aCoordinate, Color aColor, Color aBgColor)
		{
			// This builds a tick for an arbitrary pixel, with its value taken from GetValue, and
			// always clears the background.
			DrawLabel(gx, new TickMark(aCoordinate, GetValue(aCoordinate)), aColor, aBgColor, true);
		}

		/// <summary>
		/// Helper method to draw the value in the specified color at the tick mark at the specified location
		/// </summary>
		/// <param name="gx"></param>
		/// <param name="aMark"></param>
		/// <param name="aColor"></param>
        /// <param name="aBgColor"></param>
        /// <param name="abClearBG"></param>
        internal void DrawLabel(Graphics gx, TickMark aMark, Color aColor, Color aBgColor, bool abClearBG)
		{
			using (Brush axisTextBrush = new SolidBrush(aColor))
			{
				string sLabel = GetValueString(aMark.Value);
				// An empty formatted value draws nothing, not even the background.
				if (sLabel != string.Empty)
				{
					Font font;
					SizeF measuredSize;
					float markXCoor, markYCoor;
					Brush bgBrush;
					if (LabelsOrientation == Orientation.Horizontal)
					{
						font = this.Font;
						measuredSize = gx.MeasureString(sLabel, font);
						// The label is centred under the tick and placed 3 px below the end of the
						// major tick.
						markXCoor = aMark.Coordinate - measuredSize.Width / 2;
						markYCoor = this.StartingPoint.Y + MajorTickLength + 3;
						if (abClearBG && aBgColor != Color.Empty)
						{
							using (bgBrush = new SolidBrush(aBgColor))
							{
                                // The background is widened by 3 px on each side so it covers
                                // slightly more than the text.
                                int nMoreWidth = Settings.KDefaultAxisLabelsBgSpacer;
                                gx.FillRectangle(bgBrush, (int)markXCoor - nMoreWidth, (int)markYCoor, (int)measuredSize.Width + 2*nMoreWidth, (int)measuredSize.Height);
							}
						}
						gx.DrawString(sLabel, font, axisTextBrush, markXCoor, markYCoor);
					}
					else
					{
						font = this.RotatedFont;
						measuredSize = gx.MeasureString(sLabel, font);
						// When rotated, the text height runs horizontally, so it is centred by
						// half the height. Its width becomes the vertical extent.
						markXCoor = aMark.Coordinate - (measuredSize.Height / 2);
						// The Y value is the bottom of the rotated text, one text width below the
						// tick gap, to match how RotatedFontStringFormat anchors the string.
						markYCoor = this.StartingPoint.Y + MajorTickLength + 3 + measuredSize.Width;
						if (abClearBG && aBgColor != Color.Empty)
						{
							using (bgBrush = new SolidBrush(aBgColor))
							{
								// The background rectangle is swapped to height by width and
								// starts one text width above markYCoor.
								gx.FillRectangle(bgBrush, (int)markXCoor, (int)(markYCoor - measuredSize.Width), (int)measuredSize.Height, (int)measuredSize.Width);
							}
						}
						gx.DrawString(sLabel, font, axisTextBrush, markXCoor, markYCoor, RotatedFontStringFormat);
					}
				}
			}
		}

		#endregion

		#region Axis Description

		internal override void DrawDescription(Graphics gx)
		{
			using (Brush axisTextBrush = new SolidBrush(Color))
			{
                SizeF size = gx.MeasureString(this.Description, this.Font);//test string drawn to get its width
                Point origin = this.StartingPoint;
                // The caption is centred along the axis length. With Length 200 and a text width
                // of 80, it starts 60 px right of the origin.
                float markXCoor = origin.X + (Length - size.Width) / 2;
                // The caption sits 3 px above the bottom edge of the chart, below the labels.
                float markYCoor = ChartRightBottom.Y - size.Height - 3;
                gx.DrawString(this.Description, Font, axisTextBrush, markXCoor, markYCoor);
			}
		}

		#endregion

		#endregion
	}
}
