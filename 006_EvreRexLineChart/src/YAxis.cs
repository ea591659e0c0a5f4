using System;
using System.ComponentModel;
using System.Drawing;

namespace EvreRex.LineChart
{
	/// <summary>
	/// A vertical axis of a chart
	/// </summary>
	public abstract class YAxis : Axis
	{
		private YPosition m_Position = YPosition.Left;

		/// <summary>
		/// Initializes a new instance of the <see cref="YAxis" /> class.
		/// </summary>
		public YAxis()
			: base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="YAxis" /> class.
		/// </summary>
		/// <param name="aParent">aParent</param>
		internal YAxis(ChartBase aParent)
			: base(aParent)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="YAxis" /> class.
		/// </summary>
		/// <param name="aX">The x.</param>
		/// <param name="aY">The y.</param>
		/// <param name="aLength">Length of the a.</param>
		/// <param name="aParent">aParent</param>
		internal YAxis(int aX, int aY, int aLength, ChartBase aParent)
			: base(aX, aY, aLength, aParent)
		{
		}

		#region Public Methods and Properties

		/// <summary>
		/// Gets or sets the <see cref="YPosition" /> of the specified axis.
		/// </summary>
		/// <value>The position.</value>
		public virtual YPosition Position
		{
			get
			{
				return m_Position;
			}
			set
			{
				if (m_Position != value)
				{
					m_Position = value;
					OnPropertyChanged("Position");
				}
			}
		}

		/// <summary>
		/// Determines whether [should serialize position].
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if [should serialize position]; otherwise, <c>false</c>.
		/// </returns>
		protected virtual bool ShouldSerializePosition()
		{
			return Position != YPosition.Left;
		}

		/// <summary>
		/// Resets the position.
		/// </summary>
		protected virtual void ResetPosition()
		{
			Position = YPosition.Left;
		}
		#endregion

		#region private methods
		#endregion

		#region internal methods
		/// <summary>
		/// Draws the line.
		/// </summary>
		/// <param name="gx">The g.</param>
		internal override void DrawLineAndTickMarks(Graphics gx)
		{
			// Left and any unknown position share one branch, so a new YPosition value is drawn as
			// a left axis until it gets its own case.
			using (Pen lPen = new Pen(Color))
			{
				Point lStartPoint = StartingPoint;
				int lAxisLength = Length;
				int lGridTicksLength = PerpendicularLineLength;
				switch (Position)
				{
					case YPosition.Left:
					default:
						//axis
						gx.DrawLine(lPen, lStartPoint.X, lStartPoint.Y, lStartPoint.X, lStartPoint.Y - lAxisLength);
						break;

					// On the right the axis line sits at the far end of the plot width
					// (PerpendicularLineLength), not at StartingPoint.X.
					case YPosition.Right:
						gx.DrawLine(lPen, lStartPoint.X + lGridTicksLength, lStartPoint.Y, lStartPoint.X + lGridTicksLength, lStartPoint.Y - lAxisLength);
						break;
				}
				int lX;
				int lXFrom;
				int lXTo;
				switch (Position)
				{
					case YPosition.Left:
					default:
						// Ticks point away from the plot: leftwards for a left axis, rightwards
						// for a right one. Major ticks use MajorTickLength, minor ones
						// MinorTickLength.
						lX = lStartPoint.X;
						lXFrom = lX - MajorTickLength;
						lXTo = lX - MinorTickLength;
						break;

					case YPosition.Right:
						lX = lStartPoint.X + lGridTicksLength;
						lXFrom = lX + MajorTickLength;
						lXTo = lX + MinorTickLength;
						break;
				}

				//draw tickmarks on axis
				foreach (TickMark lTick in MajorTickMarks)
				{
					int lCoordinate = lTick.Coordinate;

					//tickmarks
					gx.DrawLine(lPen, lX, lCoordinate, lXFrom, lCoordinate);
				}
				// Minor ticks are plain y coordinates with no value attached, so they never get
				// labels.
				foreach (int lCoordinate in MinorTickMarks)
				{
					gx.DrawLine(lPen, lX, lCoordinate, lXTo, lCoordinate);
				}
			}
		}

		/// <summary>
		/// Draw grid lines for major ticks.
		/// </summary>
		/// <param name="gx"></param>
		internal override void DrawGridLines(Graphics gx)
		{
			using (Pen lPen = new Pen(GridColor))
			{
				// Grid lines always span the full plot width from StartingPoint.X, whichever side
				// the axis is on.
				int lXFrom = StartingPoint.X;
				int lXTo = lXFrom + PerpendicularLineLength;
				int lY = StartingPoint.Y;

				// lines
				foreach (TickMark lTick in MajorTickMarks)
				{
					// A major tick at the axis origin is skipped so its grid line does not
					// overdraw the X axis.
					int lCoordinate = lTick.Coordinate;						// y-coord

					// Stay away from the X axis
					if (lCoordinate == lY) continue;

					gx.DrawLine(lPen, lXFrom, lCoordinate, lXTo, lCoordinate);
				}
			}
		}

		/// <summary>
		/// Draws each limit line across the plot width at the y of its value. Lines whose value is
		/// null are skipped.
		/// </summary>
		internal override void DrawLimitLines(Graphics gx)
		{
			// check LimitLines - to prevent loading Chart without LimitLines Collections
			if (LimitLines == null) return;

			int lY;
			int lXFrom = StartingPoint.X;
			int lXTo = lXFrom + PerpendicularLineLength;
			foreach (LimitLine aLimitLine in LimitLines)
			{
				// find y-axis position of LimitLine
				// => if there is no valid limit value (eg. date value) => skip out
				if (aLimitLine.CorrespondingValue == null)
				{
					continue;
				}
				using (Pen limitPen = new Pen(aLimitLine.Color, aLimitLine.Width))
				{
					lY = GetCoordinate(aLimitLine.CorrespondingValue);
					gx.DrawLine(limitPen, lXFrom, lY, lXTo, lY);
				}
			}
		}

		/// <summary>
		/// Draw regions
		/// </summary>
		/// <param name="gx">The GX.</param>
		internal override void DrawRegions(Graphics gx)
		{
			// check Regions - to prevent loading Chart without Region Collections
			if (Regions == null) return;

			int lX, lYBottom;
			int lRegionWidth = PerpendicularLineLength;     // width of the regions
			lX = StartingPoint.X;
			// Each region is filled across the full plot width between the coordinates of EndValue
			// and StartValue.
			foreach (Region aRegion in Regions)
			{
				// find y-axis position of Regions
				if ((aRegion.StartValue == null) || (aRegion.EndValue == null))
				{
					continue;
				}
				lYBottom = GetCoordinate(aRegion.EndValue);
				int lXTop = GetCoordinate(aRegion.StartValue);
				// Screen y grows downwards, so this is positive only when StartValue maps below
				// EndValue, i.e. EndValue is the larger value.
				int lRegionHeight = lXTop - lYBottom;           // height of the regions
				// Regions lying wholly below the chart bottom or wholly above the top edge are not
				// drawn.
				if ((lYBottom > ChartRightBottom.Y) ||
					((lYBottom + lRegionHeight) < 0))
					// Only check lower because bottom can't be below top anyway.
				{
					continue;
				}
				// Draw background
				using (SolidBrush regionBRback = new SolidBrush(aRegion.BackColor))
				{
					gx.FillRectangle(regionBRback, lX, lYBottom, lRegionWidth, lRegionHeight);
				}

				// Draw name of region

				using (SolidBrush regionFC = new SolidBrush(aRegion.ForeColor))
				{
					Point lNamePosition = GetRegionNamePosition(gx.MeasureString(aRegion.Text, aRegion.Font), aRegion.Alignment,
																new Rectangle(lX, lYBottom, lRegionWidth, lRegionHeight));
					gx.DrawString(aRegion.Text, aRegion.Font, regionFC,
								  lNamePosition.X, lNamePosition.Y);
				}
			}
		}

		/// <summary>
		/// Draws the labels for the specified Y-Axis.
		/// </summary>
		/// <param name="gx">The GX.</param>
		internal override void DrawLabels(Graphics gx)
		{
			// Draw text indicating grid
			foreach (TickMark lMark in MajorTickMarks)
			{
				DrawLabel(gx, lMark, Color, Color.Empty, false);																	// printing direct on axis, no background change
			}
			// Limit line labels are drawn only while their coordinate lies within the axis span,
			// between StartingPoint.Y and StartingPoint.Y - Length.
			int lYMin = StartingPoint.Y;                                                    //lowest Y-Value
			int lYMax = lYMin - Length;                                                     //highest Y-Value
			// Unlike DrawLimitLines there is no null check on LimitLines here, so this method
			// depends on the collection existing.
			foreach (LimitLine aLimitLine in LimitLines)
			{
				int aValue = GetCoordinate(aLimitLine.CorrespondingValue);                    // y value of LimitLines
				if (aValue > lYMin || aValue < lYMax) continue;                               // eg bleow the x-axis => no display
				if (aLimitLine.DisplayLabel) DrawLabel(gx, new TickMark(aValue, aLimitLine.CorrespondingValue),
													   aLimitLine.LabelForegroundColor, aLimitLine.LabelBackgroundColor, true);
			}
		}

		/// <summary>
		/// Draws the label.
		/// </summary>
		/// <param name="gx">The GX.</param>
		/// <param name="aCoordinate">The coordinate.</param>
		/// <param name="aColor">The color.</param>
		/// <param name="aBgColor">Color of the background.</param>
		internal override void DrawLabel(Graphics gx, int aCoordinate, Color aColor, Color aBgColor)
		{
			// Builds a tick mark from the value under the coordinate and always clears the
			// background behind it.
			DrawLabel(gx, new TickMark(aCoordinate, GetValue(aCoordinate)), aColor, aBgColor, true);
		}

		/// <summary>
		/// Draws the label.
		/// </summary>
		/// <param name="gx">The GX.</param>
		/// <param name="aMark">The Tickmark to draw.</param>
		/// <param name="aFontColor">The font color.</param>
		/// <param name="aBgColor">Color of the background.</param>
		/// <param name="abClearBG">if set to <c>true</c> [ab clear BG].</param>
		internal void DrawLabel(Graphics gx, TickMark aMark, Color aFontColor, Color aBgColor, bool abClearBG)
		{
			using (Brush lBrush = new SolidBrush(aFontColor))
			{
				float lX, lY;
				Font lFont;
				SizeF lSize;
				string lText = GetValueString(aMark.Value);                                 // y
				// An empty label string draws nothing at all, not even the background.
				if (lText != string.Empty)
				{
					if (LabelsOrientation == Orientation.Horizontal)
					{
						lFont = Font;
						lSize = gx.MeasureString(lText, lFont);
						switch (Position)
						{												// outside of axis
							case YPosition.Left:
							default:
								// The label is right-aligned 3 px beyond the major tick: for Width
								// 20, MajorTickLength 5 and X 40, lX = 40 - 5 - 3 - 20 = 12.
								lX = StartingPoint.X - MajorTickLength - 3 - lSize.Width;
								break;

							case YPosition.Right:
								lX = StartingPoint.X + PerpendicularLineLength + MajorTickLength + 3;
								break;
						}
						lY = aMark.Coordinate - lSize.Height / 2f;
						if (abClearBG)
						{                                                       // clear background
							using (Brush lBrushBG = new SolidBrush(aBgColor))
							{
								gx.FillRectangle(lBrushBG, (int)lX, (int)lY, (int)lSize.Width, (int)lSize.Height);
							}
						}
						gx.DrawString(lText, lFont, lBrush, lX, lY);
					}
					else
					{
						lFont = RotatedFont;
						lSize = gx.MeasureString(lText, lFont);
						switch (Position)
						{
							case YPosition.Left:
							default:
								// With rotated text, width and height swap roles, so Height is the
								// horizontal extent of the label.
								lX = StartingPoint.X - MajorTickLength - 3 - lSize.Height;
								break;

							case YPosition.Right:
								lX = StartingPoint.X + PerpendicularLineLength + MajorTickLength + 3;
								break;
						}
						// The rotated string format draws upwards from its anchor, so anchoring
						// half the width below the tick centres the text on it.
						lY = aMark.Coordinate + lSize.Width / 2f;
						if (abClearBG)
						{                                                       // clear background
							using (Brush lBrushBG = new SolidBrush(aBgColor))
							{
								int lDiff = 3;                                                 // background is visible beyond text
								// The background extends 3 px beyond both ends of the rotated
								// text.
								gx.FillRectangle(lBrushBG, (int)lX, (int)(lY - lSize.Width - lDiff), (int)lSize.Height,
												 (int)lSize.Width + 2 * lDiff);
							}
						}
						gx.DrawString(lText, lFont, lBrush, lX, lY, RotatedFontStringFormat);
					}
				}
			}
		}

		/// <summary>
		/// Draws the description.
		/// </summary>
		/// <param name="gx">The GX.</param>
		internal override void DrawDescription(Graphics gx)
		{
			// The description is drawn only on Windows CE; on other platforms this method draws
			// nothing.
			if (Environment.OSVersion.Platform == PlatformID.WinCE)
			{
				using (Brush lBrush = new SolidBrush(Color))
				{
					Font lFont = RotatedFont;

					SizeF lSize = gx.MeasureString(Description, lFont);
					Point lStartPoint = StartingPoint;
					float lX;
					switch (Position)
					{
						case YPosition.Left:
						default:
							lX = 3;
							break;

						case YPosition.Right:
							lX = ChartRightBottom.X - lSize.Height - 3;
							break;
					}
					// Centres the rotated description along the axis: (Length - text width) / 2
					// above the origin.
					float lY = lStartPoint.Y - (Length - lSize.Width) / 2;
					gx.DrawString(Description, lFont, lBrush, lX, lY, RotatedFontStringFormat);
				}
			}
		}
		#endregion
	}
}
