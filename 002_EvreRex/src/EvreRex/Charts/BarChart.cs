/*
 * Draws a horizontal bar chart: each value gets a bar growing rightward from a left Y axis, and
 * ticks with value labels run along the bottom X axis. Draw first calls DrawAxis, which computes
 * the origin and the two axis end points from the margins and control size. The tick, bar and
 * label code all read those points, so DrawAxis must run first. DrawDataValues lays the bars out
 * bottom-up and stores each value's BarRectangle and ClientRectangle. DrawDataValue then places
 * the axis label, the value label and any out-of-range arrow from those stored rectangles.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvreRex.Charts
{
	/// <summary>
	/// The barchart class is a horizontal bar chart with equally displayed values.
	/// </summary>
	public class BarChart : ChartBase
	{
		/// <summary>
		/// Bottom-left corner of the plot area, recomputed by DrawAxis on every draw.
		/// </summary>
		private Point m_Origin;
		private Point m_XAxisEnd;
		private Point m_YAxisEnd;
		/// <summary>
		/// Performs the drawing of the control.
		/// </summary>
		/// <param name="gr">The graphics to draw on.</param>
		protected override void Draw(Graphics gr)
		{
			// Must come first: the calls below read m_Origin, m_XAxisEnd and m_YAxisEnd, which
			// this sets.
			DrawAxis(gr);
			DrawTicsAndLabelsOnX(gr, m_Origin, m_XAxisEnd);
			DrawDataValues(gr);
			base.Draw(gr);
		}

		private void DrawDataValues(Graphics gr)
		{
			if ((DataValues == null) || (DataValues.Count == 0))
				return;
			int iXAxisUsableWidth = m_XAxisEnd.X - m_Origin.X;
			int iYAxisUsableHeight = m_Origin.Y - m_YAxisEnd.Y;

			// Each value gets an equal slot of the usable height, and the bar fills BarWidth of
			// it. For example, with 200 px, 4 values and BarWidth 30, the slot is 50, the gap is
			// 20 and the first bar starts 10 above the axis.
			int iSpacing = (iYAxisUsableHeight / DataValues.Count) - BarWidth;
			if (iSpacing < 0)
				iSpacing = 0;
			int iLeftSpacingForFirstBar = (int)Math.Round(iSpacing / 2.0);

			int iBarHeight = (int)Math.Round((double)iYAxisUsableHeight / (double)DataValues.Count);

			int iTotalChartBarHeight = BarWidth;

			int iBarX = m_Origin.X;
			// The first value sits at the bottom, and later values stack upward.
			int iBarY = m_Origin.Y - iLeftSpacingForFirstBar - iTotalChartBarHeight;
			int iBarWidth = 0;
			int iBarHeightForBar = iTotalChartBarHeight;

			// Starts one pixel right of the Y axis line so the bar does not cover it.
			iBarX++;
			for (int index = 0; index < DataValues.Count; index++)
			{
				iBarWidth = CalcWidth_FromValue(DataValues[index].Value, iXAxisUsableWidth);
				// Offsets the one-pixel shift, so the bar's right edge lands at origin plus the
				// computed width.
				iBarWidth--;
				// Values outside MinValue..MaxValue map to negative or over-wide widths, so the
				// width is clamped to 0..usable width.
				if (iBarWidth < 0)
					iBarWidth = 0;
				else if (iBarWidth > iXAxisUsableWidth)
					iBarWidth = iXAxisUsableWidth;

				DataValues[index].BarRectangle = new Rectangle(iBarX, iBarY, iBarWidth, iBarHeightForBar);
				// The client rectangle covers the whole slot row across the full plot width, and
				// the labels are centred vertically in it.
				DataValues[index].ClientRectangle = new Rectangle(iBarX, iBarY - iLeftSpacingForFirstBar, iXAxisUsableWidth, iBarHeight);

				DrawDataValue(gr, DataValues[index]);

				iBarY -= iTotalChartBarHeight + iSpacing;
				// Stops once the next bar's bottom edge would lie above the top of the Y axis. A
				// bar that only partly crosses the top is still drawn.
				if ((iBarY + iTotalChartBarHeight)  < m_YAxisEnd.Y)
					break;
			}
		}

		/// <summary>
		/// Calculates the bar width given a value and the chart's current width.
		/// </summary>
		/// <param name="aValue">The value to calculate</param>
		/// <param name="aTotalInPixels">Chart's current usable width in pixels.</param>
		/// <returns>Int representing the appropriate width for the value and chart.</returns>
		private int CalcWidth_FromValue(double aValue, int aTotalInPixels)
		{
			// Maps the value linearly onto the pixel width. For example, 300 px with range 0..100
			// and value 25 gives 75.
			double dblBarWidth = aTotalInPixels / (MaxValue - MinValue) * (aValue - MinValue);
			return (int)Math.Round(dblBarWidth);
		}

		private void DrawDataValue(Graphics gr, DataValue aDataValue)
		{
			// Empty values get no bar, arrow or labels, though their slot was still reserved.
			if (aDataValue.IsEmpty)
				return;
			float fRadius = 0;

			Rectangle rcBar = aDataValue.BarRectangle;
			// Shrinks the rectangle by half the border width on each side so the stroked border
			// stays inside the stored bar. A border of 4 takes 4 px off the width and height. A
			// radius of 0 gives square corners.
			int iBorderHalf = aDataValue.BorderWidth / 2;
			// Adjust the rectangle to account for the pen size.
			rcBar.Inflate(-iBorderHalf, -iBorderHalf);
			if ((rcBar.Width > 0) && (rcBar.Height > 0))
				m_DrawingHelper.FillRoundedRect(gr, rcBar, fRadius,
					aDataValue.FillColor, aDataValue.BorderColor, aDataValue.BorderWidth,
					aDataValue.FillColorDirection);
			
			// The returned size is used below to move labels clear of the arrow. It is empty when
			// no arrow is drawn.
			Size sizeArrow = DrawOutOfRangeIndicator(gr, aDataValue);

			if (!string.Empty.Equals(aDataValue.AxisLabel) && !Color.Transparent.Equals(aDataValue.AxisLabelColor))
			{
				SizeF sizeForLabel = gr.MeasureString(aDataValue.AxisLabel, this.Font);

				// The axis label is centred in the left margin, from x 0 to the Y axis. A
				// below-minimum arrow sits in that margin, so the label's width is reduced by the
				// arrow's size.
				Rectangle rcText = new Rectangle(0, aDataValue.ClientRectangle.Y, AxisMargins.Left, aDataValue.ClientRectangle.Height);
				if (MinValue > aDataValue.Value)
					rcText.Width -= sizeArrow.Width;

				StringFormat sf = new StringFormat();
				sf.Alignment = StringAlignment.Center;
				sf.LineAlignment = StringAlignment.Center;
				sf.FormatFlags = StringFormatFlags.NoClip;

				DrawText(gr, aDataValue.AxisLabel, rcText, aDataValue.AxisLabelColor, sf);
				sf.Dispose();
			}

			// Defaults to the Label text, which the value text replaces when IsValueShownAsLabel
			// is set.
			string strLabel = aDataValue.Label.ToString();
			if (aDataValue.IsValueShownAsLabel && !string.Empty.Equals(aDataValue.ValueStringFormat))
			{
				try
				{
					// If the format string is invalid, the Label text is kept. The debugger breaks
					// only when one is attached.
					strLabel = string.Format(aDataValue.ValueStringFormat, aDataValue.Value);
				}
				catch (FormatException)
				{
					if (System.Diagnostics.Debugger.IsAttached)
						System.Diagnostics.Debugger.Break();
				}
			}
			else if (aDataValue.IsValueShownAsLabel)
			{
				strLabel = aDataValue.Value.ToString();
			}

			if (!string.Empty.Equals(strLabel) && !Color.Transparent.Equals(aDataValue.LabelForeColor))
			{
				SizeF sizeForLabel = gr.MeasureString(strLabel, this.Font);

				Point pt = new Point();
				int iMargin = 5;
				// The value label starts 5 px past the bar's end. Above the maximum it moves
				// further right by the arrow's width.
				pt.X = m_Origin.X + aDataValue.BarRectangle.Width + iMargin;
				if (aDataValue.Value > MaxValue)
					pt.X += sizeArrow.Width;

				pt.Y = aDataValue.BarRectangle.Y + (int)Math.Round((double)(aDataValue.BarRectangle.Height - sizeForLabel.Height) / 2.0);


				// The label area runs from its start to the control's right edge.
				Rectangle rcText = new Rectangle(pt.X, aDataValue.ClientRectangle.Y, Width - pt.X, aDataValue.ClientRectangle.Height);
				StringFormat sf = new StringFormat();
				sf.Alignment = StringAlignment.Near;
				sf.LineAlignment = StringAlignment.Center;
				sf.FormatFlags = StringFormatFlags.NoClip;

				DrawText(gr, strLabel, rcText, aDataValue.LabelForeColor, sf);
				sf.Dispose();
			}
		}

		private Size DrawOutOfRangeIndicator(Graphics gr, DataValue aDataValue)
		{
			if (!OutOfRangeIndicator.Visible)
				return Size.Empty;
			// In-range values return an empty size, so callers shift nothing.
			if (MinValue <= aDataValue.Value && aDataValue.Value <= MaxValue)
				return Size.Empty;

			int iIndicatorSizeHalf = (int)Math.Round(OutOfRangeIndicator.ArrowSize / 2.0);
			int iIndicatorSize = OutOfRangeIndicator.ArrowSize;
			int iPadding = OutOfRangeIndicator.Padding;
			bool bArrowLeft = true;

			int iX, iY;
			Color clrArrow;
			if (MinValue > aDataValue.Value)
			{
				// A below-minimum arrow sits left of the origin and points left. An above-maximum
				// arrow sits past the bar's end and points right.
				iX = m_Origin.X - iIndicatorSizeHalf - iPadding;
				iY = aDataValue.BarRectangle.Y + (int)Math.Round((aDataValue.BarRectangle.Height - iIndicatorSize) / 2.0);
				clrArrow = OutOfRangeIndicator.ColorBelowMin;
			}
			else
			{
				iX = aDataValue.BarRectangle.X + aDataValue.BarRectangle.Width + iPadding;
				iY = aDataValue.BarRectangle.Y + (int)Math.Round((aDataValue.BarRectangle.Height - iIndicatorSize) / 2.0);
				bArrowLeft = false;
				clrArrow = OutOfRangeIndicator.ColorAboveMax;
			}
			// The arrow box is half as wide as it is tall. For example, ArrowSize 10 gives a box
			// of 5 by 10.
			Rectangle rcArrow = new Rectangle(iX, iY, iIndicatorSizeHalf, iIndicatorSize);

			Point[] arrowPoints = GetArrowPoints(rcArrow, bArrowLeft);

			m_DrawingHelper.SetSmoothingMode(EvreRex.Common.Drawing.SmoothingMode.SmoothingModeAntiAlias);
			m_DrawingHelper.FillPolygon(gr, clrArrow, arrowPoints);

			// Adds the padding on both sides. With ArrowSize 10 and Padding 2, this returns 9 by
			// 14.
			return new Size(rcArrow.Width + 2 * OutOfRangeIndicator.Padding, rcArrow.Height + 2 * OutOfRangeIndicator.Padding);
		}

		private Point[] GetArrowPoints(Rectangle aRect, bool aLeft)
		{
			// Forms a triangle whose base is one vertical side of the box and whose tip is the
			// middle of the opposite side.
			Point[] arrPoints = new Point[3];
			int width = aRect.Width;
			int height = aRect.Height;

			if (aLeft)
			{
				arrPoints[0] = new Point(aRect.X + width, aRect.Y);
				arrPoints[1] = new Point(aRect.X + width, aRect.Y + height);
				arrPoints[2] = new Point(aRect.X, aRect.Y + (int)Math.Round(height / 2.0));
			}
			else
			{
				arrPoints[0] = new Point(aRect.X, aRect.Y);
				arrPoints[1] = new Point(aRect.X, aRect.Y + height);
				arrPoints[2] = new Point(aRect.X + width, aRect.Y + (int)Math.Round(height / 2.0));
			}

			return arrPoints;
		}

		private void DrawAxis(Graphics gr)
		{
			Pen pn = new Pen(AxisColor);

			// Recomputed from the margins and current size on each draw, so resizing takes effect
			// on the next draw.
			m_Origin = new Point(AxisMargins.Left, Height - AxisMargins.Bottom);
			m_XAxisEnd = new Point(this.Width - AxisMargins.Right, m_Origin.Y);
			m_YAxisEnd = new Point(m_Origin.X, AxisMargins.Top);

			gr.DrawLine(pn, m_Origin.X, m_Origin.Y, Width - AxisMargins.Right, m_Origin.Y); // Bottom X-Axis.
			gr.DrawLine(pn, m_Origin.X, m_Origin.Y, m_Origin.X, AxisMargins.Top); // Left Y-Axis.
			pn.Dispose();
		}

		internal virtual void DrawText(Graphics gr, string aText, Rectangle aRect, Color aForeColor)
		{
			StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Near;
			sf.LineAlignment = StringAlignment.Near;
			sf.FormatFlags = StringFormatFlags.NoClip;
			DrawText(gr, aText, aRect, aForeColor, sf);
			sf.Dispose();
		}

		internal virtual void DrawText(Graphics gr, string aText, Rectangle aRect, Color aForeColor, StringFormat aStringFormat)
		{
			// Nothing is drawn for null or empty text or for a rectangle with no width.
			if ((aText == null) || (aText.Length == 0) || (aRect.Width <= 0))
				return;
			SolidBrush brFore = new SolidBrush(aForeColor);

			// Breaks the text into lines that fit the rectangle's width, passing "\n" as the
			// separator.
			string[] strArr= EvreRex.Common.TextRenderer.TextWrapper.WrapText(gr, this.Font, aText, aRect.Width, new string[]{"\n"});

			SizeF sizeForText = new SizeF(0, 0);
			float maxTextWidth = 0;
			float maxLineHeight = 0;
			for (int i = 0; i < strArr.Length; i++)
			{
				sizeForText = gr.MeasureString(strArr[i], this.Font);
				if (maxTextWidth < sizeForText.Width)
					maxTextWidth = sizeForText.Width;

				if (maxLineHeight < sizeForText.Height)
					maxLineHeight = sizeForText.Height;
			}
			// The block height is the tallest line times the line count, and it drives vertical
			// alignment. For example, 3 lines of 14 px make 42, which is centred in a 60 px
			// rectangle at an offset of 9.
			SizeF sizeForTextLine = new SizeF(maxTextWidth, maxLineHeight * strArr.Length);

			int iX = aRect.X;
			int iY = aRect.Y;
			if (aStringFormat.LineAlignment == StringAlignment.Center)
				iY = iY + (int)Math.Round((double)(((aRect.Height - sizeForTextLine.Height) / 2)));
			else if (aStringFormat.LineAlignment == StringAlignment.Far)
				iY = iY + (int)(aRect.Height - sizeForTextLine.Height);

			Rectangle rcTextLine = new Rectangle(iX, iY, aRect.Width, (int)maxLineHeight);
			// Clips to the target rectangle so lines that run past it are cut off. The clip is
			// reset after drawing.
			Region rgClip = new Region(aRect);
			gr.Clip = rgClip;
			rcTextLine.Height = (int)maxLineHeight;
			for (int i = 0; i < strArr.Length; i++)
			{
				gr.DrawString(strArr[i], this.Font, brFore, rcTextLine, aStringFormat);
				rcTextLine.Y += (int)maxLineHeight;
			}
			gr.ResetClip();
			rgClip.Dispose();

			brFore.Dispose();
		}

		/// <summary>
		/// Updates the chart's display and prepares it for redrawing.
		/// </summary>
		public override void Refresh()
		{
			// Marks the background for redrawing before the base refresh.
			base.DirtyBackground = true;
			base.Refresh();
		}
		
		private void DrawTicsAndLabelsOnX(Graphics gr, Point anOrigo, Point aXAxisEnd)
		{
			// Draws no ticks when the range is empty or inverted.
			if (MaxValue <= MinValue)
				return;

			// These two are for showing the right values, it is not connected to the graphical drawing of tick and labels.
			float value = 0;
			// Counts minor steps from MinValue. The values are recomputed from this count, so tick
			// values do not accumulate float error.
			int sampleCount = 0;

			bool bLabelsVisible = true;
			int nSpecialSample = 0;

			Pen pnLabelTics = new Pen(LabelTickColor);
			Pen pnMajorTics = new Pen(MajorTickColor);
			Pen pnMinorTics = new Pen(MinorTickColor);
			SolidBrush brLabels = new SolidBrush(LabelsForeColor);
			TickTypes tickType = TickTypes.Minor;

			int iUsedWidthOnXAxis = aXAxisEnd.X - anOrigo.X;
			// Pixel distance between minor ticks. For example, 300 px, range 0..100 and minor
			// interval 5 give 15 px. Below 1 px, nothing is drawn.
			float x_Dist = iUsedWidthOnXAxis / (MaxValue - MinValue) * MinorTickInterval;
			// Is it possible to show it?
			if (x_Dist < 1)
			{
				pnLabelTics.Dispose();
				pnMajorTics.Dispose();
				pnMinorTics.Dispose();
				brLabels.Dispose();
				return;
			}

			// These two are for drawing on the graphics, it is not connected to the actual values shown.
			value = MinValue;
			float x = anOrigo.X;
			// Steps one minor interval at a time from the origin to the end of the X axis.
			while (Math.Round(x) <= anOrigo.X + iUsedWidthOnXAxis)
			{
				// Reset on every tick, because the major and minor branches below turn labels off.
				bLabelsVisible = LabelsVisible;
				int iX = (int)Math.Round(x);
				Point ptFrom = new Point(iX, anOrigo.Y);
				Point ptTo = new Point(iX, anOrigo.Y);
				int length = MinorTickLength;
				// Label ticks take precedence over major ticks when a value is a multiple of both.
				if (IsTickMultiple(value, LabelTickInterval, MinorTickInterval))
				{
					tickType = TickTypes.Label;
					length = LabelTickLength;
				}
				else if (IsTickMultiple(value, MajorTickInterval, MinorTickInterval))
				{
					tickType = TickTypes.Major;
					length = MajorTickLength;
					bLabelsVisible = false;
				}
				else
				{
					tickType = TickTypes.Minor;
					bLabelsVisible = false;
				}
				ptTo.Offset(0, length);
				if (tickType == TickTypes.Label)
				{
					if (!Color.Transparent.Equals(LabelTickColor))
						gr.DrawLine(pnLabelTics, ptFrom.X, ptFrom.Y, ptTo.X, ptTo.Y);
				}
				else if (tickType == TickTypes.Major)
				{
					if (!Color.Transparent.Equals(MajorTickColor))
						gr.DrawLine(pnMajorTics, ptFrom.X, ptFrom.Y, ptTo.X, ptTo.Y);
				}
				else
				{
					if (!Color.Transparent.Equals(MinorTickColor))
						gr.DrawLine(pnMinorTics, ptFrom.X, ptFrom.Y, ptTo.X, ptTo.Y);
				}
				if (bLabelsVisible && !Color.Transparent.Equals(LabelsForeColor))
				{
					string strText;
					// Custom labels are used in order, one per labelled tick. Once they run out,
					// the numeric value is shown.
					if (this.CustomLabels != null && this.CustomLabels.Length > 0 && nSpecialSample < this.CustomLabels.Length)
						strText = this.CustomLabels[nSpecialSample];
					else
						strText = value.ToString();
					SizeF textSize = gr.MeasureString(strText, this.Font);
					// Centres the text horizontally under the tick, just below the tick's end.
					Point ptTextStart = new Point((int)(iX - Math.Round(textSize.Width / 2.0)), anOrigo.Y + length);
					gr.DrawString(strText, this.Font, brLabels, ptTextStart.X, ptTextStart.Y);
					nSpecialSample++;
				}

				sampleCount++;
				value = MinValue + sampleCount * MinorTickInterval;
				x += x_Dist;
			}
			pnLabelTics.Dispose();
			pnMajorTics.Dispose();
			pnMinorTics.Dispose();
			brLabels.Dispose();
		}
	}
}
