using System;
using System.ComponentModel;
using System.Drawing;
using EvreRex.Common;
using EvreRex.Common.Drawing;
using EvreRex.Common.Layout;

namespace EvreRex.Charts
{
	public enum TickTypes
	{
		Minor,
		Major,
		Label
	}

	/// <summary>
	/// Angle of the captions under the category axis.
	/// </summary>
	public enum LabelAngle
	{
		Zero,
		Ninety
	}

	/// <summary>
	/// Base of the bar charts: the values, the value range and its tick marks, the margins that
	/// leave room for captions, and the title drawn from Text. A change of any of them redraws the
	/// chart.
	/// </summary>
	public abstract class ChartBase : DoubleBufferingControl
	{
		protected DrawingHelper m_DrawingHelper = new DrawingHelper();

		private readonly DataValueCollection m_DataValues = new DataValueCollection();
		private readonly OutOfRangeIndicator m_OutOfRangeIndicator = new OutOfRangeIndicator();
		private readonly Margins m_AxisMargins = new Margins(60, 20, 40, 30);
		private float m_MinValue = 0f;
		private float m_MaxValue = 100f;
		private float m_MinorTickInterval = 5f;
		private float m_MajorTickInterval = 10f;
		private float m_LabelTickInterval = 20f;
		private int m_MinorTickLength = 3;
		private int m_MajorTickLength = 5;
		private int m_LabelTickLength = 7;
		private int m_BarWidth = 20;
		private Color m_AxisColor = Color.Black;
		private Color m_MinorTickColor = Color.Black;
		private Color m_MajorTickColor = Color.Black;
		private Color m_LabelTickColor = Color.Black;
		private Color m_LabelsForeColor = Color.Black;
		private bool m_LabelsVisible = true;
		private string[] m_CustomLabels;
		private LabelAngle m_AxisLabelAngle = LabelAngle.Zero;

		public ChartBase()
		{
			m_DataValues.PropertyChanged += new PropertyChangedEventHandler(Part_PropertyChanged);
			m_OutOfRangeIndicator.PropertyChanged += new PropertyChangedEventHandler(Part_PropertyChanged);
			m_AxisMargins.PropertyChanged += new PropertyChangedEventHandler(Part_PropertyChanged);
		}

		public DataValueCollection DataValues { get { return m_DataValues; } }

		public OutOfRangeIndicator OutOfRangeIndicator { get { return m_OutOfRangeIndicator; } }

		/// <summary>
		/// Space between the control's edges and the axes.
		/// </summary>
		public Margins AxisMargins { get { return m_AxisMargins; } }

		public float MinValue { get { return m_MinValue; } set { Set(ref m_MinValue, value); } }
		public float MaxValue { get { return m_MaxValue; } set { Set(ref m_MaxValue, value); } }
		public float MinorTickInterval { get { return m_MinorTickInterval; } set { Set(ref m_MinorTickInterval, value); } }
		public float MajorTickInterval { get { return m_MajorTickInterval; } set { Set(ref m_MajorTickInterval, value); } }
		public float LabelTickInterval { get { return m_LabelTickInterval; } set { Set(ref m_LabelTickInterval, value); } }
		public int MinorTickLength { get { return m_MinorTickLength; } set { Set(ref m_MinorTickLength, value); } }
		public int MajorTickLength { get { return m_MajorTickLength; } set { Set(ref m_MajorTickLength, value); } }
		public int LabelTickLength { get { return m_LabelTickLength; } set { Set(ref m_LabelTickLength, value); } }
		public int BarWidth { get { return m_BarWidth; } set { Set(ref m_BarWidth, value); } }
		public Color AxisColor { get { return m_AxisColor; } set { Set(ref m_AxisColor, value); } }
		public Color MinorTickColor { get { return m_MinorTickColor; } set { Set(ref m_MinorTickColor, value); } }
		public Color MajorTickColor { get { return m_MajorTickColor; } set { Set(ref m_MajorTickColor, value); } }
		public Color LabelTickColor { get { return m_LabelTickColor; } set { Set(ref m_LabelTickColor, value); } }
		public Color LabelsForeColor { get { return m_LabelsForeColor; } set { Set(ref m_LabelsForeColor, value); } }
		public bool LabelsVisible { get { return m_LabelsVisible; } set { Set(ref m_LabelsVisible, value); } }
		public LabelAngle AxisLabelAngle { get { return m_AxisLabelAngle; } set { Set(ref m_AxisLabelAngle, value); } }

		/// <summary>
		/// Texts shown at the labelled ticks in place of the values, in order.
		/// </summary>
		public string[] CustomLabels
		{
			get { return m_CustomLabels; }
			set { m_CustomLabels = value; RedrawForeground(); }
		}

		public override string Text
		{
			get { return base.Text; }
			set
			{
				if (base.Text != value)
				{
					base.Text = value;
					RedrawForeground();
				}
			}
		}

		/// <summary>
		/// Draws the title, Text, centred in the top margin; subclasses draw the chart before it.
		/// </summary>
		protected override void Draw(Graphics gr)
		{
			if (string.IsNullOrEmpty(Text) || ForeColor == Color.Transparent)
				return;
			using (SolidBrush brush = new SolidBrush(ForeColor))
			using (StringFormat format = new StringFormat())
			{
				format.Alignment = StringAlignment.Center;
				format.LineAlignment = StringAlignment.Center;
				gr.DrawString(Text, Font, brush, new RectangleF(0, 0, Width, AxisMargins.Top), format);
			}
		}

		protected override void DrawBackGround(Graphics gxBack)
		{
			if (BackColor != Color.Transparent)
				gxBack.Clear(BackColor);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && m_DrawingHelper != null)
			{
				m_DrawingHelper.Dispose();
				m_DrawingHelper = null;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// A tick value counts as a multiple of an interval when it lies within a thousandth of a
		/// minor step of one, so float rounding does not drop label and major ticks.
		/// </summary>
		protected static bool IsTickMultiple(double aValue, double aInterval, double aStep)
		{
			return Math.Abs(Math.IEEERemainder(aValue, aInterval)) < Math.Abs(aStep) / 1000.0;
		}

		private void Set<T>(ref T field, T value)
		{
			if (!object.Equals(field, value))
			{
				field = value;
				RedrawForeground();
			}
		}

		private void Part_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			RedrawForeground();
		}
	}
}
