using System;
using System.Drawing;

namespace EvreRex.Charts
{
	/// <summary>
	/// Vertical bar chart: one column per value, standing on the category axis at the bottom and
	/// scaled on the value axis at the left from MinValue to MaxValue. Each column has its axis
	/// label under the axis and its label above it; a value outside the range gets an arrow at the
	/// end of the axis it lies beyond.
	/// </summary>
	public class ColumnChart : ChartBase
	{
		private Point m_Origin;
		private Point m_XAxisEnd;
		private Point m_YAxisEnd;

		protected override void Draw(Graphics gr)
		{
			m_Origin = new Point(AxisMargins.Left, Height - AxisMargins.Bottom);
			m_XAxisEnd = new Point(Width - AxisMargins.Right, m_Origin.Y);
			m_YAxisEnd = new Point(m_Origin.X, AxisMargins.Top);
			using (Pen pen = new Pen(AxisColor))
			{
				gr.DrawLine(pen, m_Origin.X, m_Origin.Y, m_XAxisEnd.X, m_XAxisEnd.Y);
				gr.DrawLine(pen, m_Origin.X, m_Origin.Y, m_YAxisEnd.X, m_YAxisEnd.Y);
			}
			DrawTicksAndLabelsOnY(gr);
			DrawDataValues(gr);
			base.Draw(gr);
		}

		/// <summary>
		/// The column height for a value: MinValue..MaxValue maps linearly onto 0..aTotalInPixels,
		/// clamped to that span.
		/// </summary>
		internal int CalcHeight_FromValue(double aValue, int aTotalInPixels)
		{
			if (MaxValue <= MinValue)
				return 0;
			int height = (int)Math.Round(aTotalInPixels / (MaxValue - MinValue) * (aValue - MinValue));
			return Math.Max(0, Math.Min(aTotalInPixels, height));
		}

		private void DrawDataValues(Graphics gr)
		{
			if (DataValues.Count == 0)
				return;
			int usableWidth = m_XAxisEnd.X - m_Origin.X;
			int usableHeight = m_Origin.Y - m_YAxisEnd.Y;
			int slotWidth = usableWidth / DataValues.Count;
			int barWidth = Math.Min(BarWidth, slotWidth);
			for (int index = 0; index < DataValues.Count; index++)
			{
				DataValue dataValue = DataValues[index];
				int slotX = m_Origin.X + index * slotWidth;
				int barHeight = CalcHeight_FromValue(dataValue.Value, usableHeight);
				dataValue.BarRectangle = new Rectangle(slotX + (slotWidth - barWidth) / 2, m_Origin.Y - barHeight, barWidth, barHeight);
				dataValue.ClientRectangle = new Rectangle(slotX, m_YAxisEnd.Y, slotWidth, usableHeight);
				DrawDataValue(gr, dataValue);
			}
		}

		private void DrawDataValue(Graphics gr, DataValue aDataValue)
		{
			if (aDataValue.IsEmpty)
				return;
			Rectangle rcBar = aDataValue.BarRectangle;
			int borderHalf = aDataValue.BorderWidth / 2;
			rcBar.Inflate(-borderHalf, -borderHalf);
			if (rcBar.Width > 0 && rcBar.Height > 0)
				m_DrawingHelper.FillRoundedRect(gr, rcBar, 0, aDataValue.FillColor, aDataValue.BorderColor,
					aDataValue.BorderWidth, aDataValue.FillColorDirection);

			Size arrow = DrawOutOfRangeIndicator(gr, aDataValue);

			using (StringFormat format = new StringFormat())
			{
				format.Alignment = StringAlignment.Center;
				format.LineAlignment = StringAlignment.Near;
				if (!string.IsNullOrEmpty(aDataValue.AxisLabel) && aDataValue.AxisLabelColor != Color.Transparent)
				{
					if (AxisLabelAngle == LabelAngle.Ninety)
						format.FormatFlags = StringFormatFlags.DirectionVertical;
					int top = m_Origin.Y + LabelTickLength + (aDataValue.Value < MinValue ? arrow.Height : 0);
					Rectangle rcText = new Rectangle(aDataValue.ClientRectangle.X, top, aDataValue.ClientRectangle.Width, Height - top);
					aDataValue.AxisLabelRectangle = rcText;
					using (SolidBrush brush = new SolidBrush(aDataValue.AxisLabelColor))
						gr.DrawString(aDataValue.AxisLabel, Font, brush, rcText, format);
					format.FormatFlags = 0;
				}

				string label = aDataValue.Label;
				if (aDataValue.IsValueShownAsLabel)
				{
					label = aDataValue.Value.ToString();
					if (!string.IsNullOrEmpty(aDataValue.ValueStringFormat))
					{
						try
						{
							label = string.Format(aDataValue.ValueStringFormat, aDataValue.Value);
						}
						catch (FormatException)
						{
						}
					}
				}
				if (!string.IsNullOrEmpty(label) && aDataValue.LabelForeColor != Color.Transparent)
				{
					SizeF size = gr.MeasureString(label, Font);
					int bottom = aDataValue.BarRectangle.Y - (aDataValue.Value > MaxValue ? arrow.Height : 0);
					RectangleF rcText = new RectangleF(aDataValue.ClientRectangle.X, bottom - size.Height, aDataValue.ClientRectangle.Width, size.Height);
					using (SolidBrush brush = new SolidBrush(aDataValue.LabelForeColor))
						gr.DrawString(label, Font, brush, rcText, format);
				}
			}
		}

		/// <summary>
		/// An arrow pointing down below the axis for a value under MinValue, or up over the column
		/// for one above MaxValue; returns its size with padding, or Size.Empty when none is drawn.
		/// </summary>
		private Size DrawOutOfRangeIndicator(Graphics gr, DataValue aDataValue)
		{
			if (!OutOfRangeIndicator.Visible)
				return Size.Empty;
			if (MinValue <= aDataValue.Value && aDataValue.Value <= MaxValue)
				return Size.Empty;

			int size = OutOfRangeIndicator.ArrowSize;
			int half = (int)Math.Round(size / 2.0);
			int padding = OutOfRangeIndicator.Padding;
			int centre = aDataValue.BarRectangle.X + aDataValue.BarRectangle.Width / 2;
			Point[] points;
			Color color;
			if (aDataValue.Value < MinValue)
			{
				int top = m_Origin.Y + padding;
				points = new Point[] { new Point(centre - half, top), new Point(centre + half, top), new Point(centre, top + half) };
				color = OutOfRangeIndicator.ColorBelowMin;
			}
			else
			{
				int bottom = aDataValue.BarRectangle.Y - padding;
				points = new Point[] { new Point(centre - half, bottom), new Point(centre + half, bottom), new Point(centre, bottom - half) };
				color = OutOfRangeIndicator.ColorAboveMax;
			}
			m_DrawingHelper.SetSmoothingMode(EvreRex.Common.Drawing.SmoothingMode.SmoothingModeAntiAlias);
			m_DrawingHelper.FillPolygon(gr, color, points);
			return new Size(size + 2 * padding, half + 2 * padding);
		}

		/// <summary>
		/// Ticks every MinorTickInterval from MinValue up the value axis; multiples of
		/// LabelTickInterval get a label, multiples of MajorTickInterval a longer tick.
		/// </summary>
		private void DrawTicksAndLabelsOnY(Graphics gr)
		{
			if (MaxValue <= MinValue || MinorTickInterval <= 0)
				return;
			int usableHeight = m_Origin.Y - m_YAxisEnd.Y;
			float step = usableHeight / (MaxValue - MinValue) * MinorTickInterval;
			if (step < 1)
				return;
			int label = 0;
			using (Pen labelPen = new Pen(LabelTickColor))
			using (Pen majorPen = new Pen(MajorTickColor))
			using (Pen minorPen = new Pen(MinorTickColor))
			using (SolidBrush labelBrush = new SolidBrush(LabelsForeColor))
			{
				float value = MinValue;
				for (float y = m_Origin.Y; Math.Round(y) >= m_YAxisEnd.Y; y -= step, value += MinorTickInterval)
				{
					int iY = (int)Math.Round(y);
					TickTypes type = (LabelTickInterval > 0 && IsTickMultiple(value, LabelTickInterval, MinorTickInterval)) ? TickTypes.Label
						: (MajorTickInterval > 0 && IsTickMultiple(value, MajorTickInterval, MinorTickInterval)) ? TickTypes.Major : TickTypes.Minor;
					int length = type == TickTypes.Label ? LabelTickLength : type == TickTypes.Major ? MajorTickLength : MinorTickLength;
					Pen pen = type == TickTypes.Label ? labelPen : type == TickTypes.Major ? majorPen : minorPen;
					if (pen.Color != Color.Transparent)
						gr.DrawLine(pen, m_Origin.X - length, iY, m_Origin.X, iY);
					if (type == TickTypes.Label && LabelsVisible && LabelsForeColor != Color.Transparent)
					{
						string text = (CustomLabels != null && label < CustomLabels.Length) ? CustomLabels[label] : value.ToString();
						SizeF size = gr.MeasureString(text, Font);
						gr.DrawString(text, Font, labelBrush, m_Origin.X - length - size.Width, iY - size.Height / 2);
						label++;
					}
				}
			}
		}
	}
}
