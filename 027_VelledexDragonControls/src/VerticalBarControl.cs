/*
 * Draws a column chart with one bar per named value and a units caption along the bottom. The
 * constructor sizes the chart and label to the parent, measuring text height to reserve room for
 * the label and the x-axis labels. Each added value is appended, then the shared bar width shrinks
 * until all bars fit. The min/max setters reject ranges that would invert, and HighLightDataValue
 * moves a starred label and thick border from the previously highlighted bar to a new one.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Velledex.Dragon.Controls.Interface;
using EvreRex.Charts;
using OpenNETCF.Drawing;

namespace Velledex.Dragon.Controls
{
    public class VerticalBarControl : UserControl, IBarControl
    {
        /// <summary>
        /// Right-hand plot margin in pixels; AddDataValue also subtracts it when fitting bars.
        /// </summary>
        private const int ChartMargins = 40;
        private const int LabelTickLength = 10;
        private const int MajorTickLength = 5;
        private const int DefaultBarWidth = 45;

        private readonly ColumnChart _verticalChart;
        private readonly Label _unitsLabel;
        /// <summary>
        /// Height of a sample string in the control font, taken as extra horizontal room when
        /// fitting bars.
        /// </summary>
        private readonly int _xAxisLineMargin;
        private Font _controlFont = new Font("Helvetica", 10, FontStyle.Regular);
        private readonly Color _fontColor = Color.Black;
        private System.ComponentModel.IContainer components = null;

        public string TitleLabel
        {
            get
            {
                return _verticalChart.Text;
            }
            set
            {
                _verticalChart.Text = value;
            }
        }
        public string UnitsLabel
        {
            get
            {
                return _unitsLabel.Text;
            }
            set
            {
                _unitsLabel.Text = value;
            }
        }
        public Font ControlFont
        {
            get
            {
                return _controlFont;
            }
            set
            {
                _controlFont = value;
            }
        }
        /// <summary>
        /// The setter is ignored unless the value is strictly above the current minimum. To move a
        /// 0..100 range to 200..300, set MaxValue before MinValue, because a minimum of 200 is
        /// rejected while the maximum is still 100.
        /// </summary>
        public float MaxValue
        {
            get
            {
                return _verticalChart.MaxValue;
            }
            set
            {
                if (value > _verticalChart.MinValue)
                {
                    _verticalChart.MaxValue = value;
                }
            }

        }
        /// <summary>
        /// The setter is ignored unless the value is strictly below the current maximum.
        /// </summary>
        public float MinValue
        {
            get
            {
                return _verticalChart.MinValue;
            }
            set
            {
                if (value < _verticalChart.MaxValue)
                {
                    _verticalChart.MinValue = value;
                }
            }
        }
        /// <summary>
        /// Enabled follows Visible, so a hidden control also stops taking input.
        /// </summary>
        public bool ControlVisibility
        {
            get
            {
                return Visible;
            }

            set
            {
                Visible = value;
                Enabled = value;
            }
        }
        /// <summary>
        /// Index of the starred bar; it starts at 0 and is changed only by HighLightDataValue.
        /// </summary>
        public int HighlightedDataValue { get; protected set; }

        /// <summary>
        /// The margin arguments set the chart's top and bottom axis margins in pixels.
        /// </summary>
        public VerticalBarControl(Control parent, int topAxisMargin, int bottomAxisMargin)
        {
            _verticalChart = new ColumnChart();
            _unitsLabel = new Label();
            GraphicsEx g = GraphicsEx.FromControl(this);

            InitializeComponent();

            Size = parent.Size;
            Visible = false;
            _verticalChart.AxisColor = Color.Black;
            _verticalChart.BackColor = parent.BackColor;
            _verticalChart.BarWidth = DefaultBarWidth;
            _verticalChart.Font = _controlFont;
            _verticalChart.LabelTickColor = Color.Black;
            _verticalChart.LabelsVisible = true;
            _verticalChart.LabelTickLength = LabelTickLength;
            _verticalChart.MajorTickLength = MajorTickLength;
            _verticalChart.MinorTickLength = _verticalChart.MajorTickLength;
            _verticalChart.AxisLabelAngle = LabelAngle.Zero;
            _verticalChart.AxisMargins.Right = ChartMargins;
            _verticalChart.AxisMargins.Top = topAxisMargin;
            _verticalChart.AxisMargins.Bottom = bottomAxisMargin;
            _verticalChart.AxisMargins.Left = 50;
            _unitsLabel.BackColor = parent.BackColor;
            _unitsLabel.TextAlign = ContentAlignment.TopCenter;
            _unitsLabel.Font = _controlFont;
            // The units label is made as tall as its current text measured in the control font,
            // and the chart takes the remaining height above it.
            SizeF textSize = g.MeasureString(_unitsLabel.Text, new FontEx(_unitsLabel.Font.Name, _unitsLabel.Font.Size,
                                                                              _unitsLabel.Font.Style));
            _unitsLabel.Size = new Size(parent.Width, (int)textSize.Height);
            _verticalChart.Size = new Size(Width, Height - _unitsLabel.Height);
            _unitsLabel.Location = new Point(0, Height - _unitsLabel.Height);
            _verticalChart.Location = new Point(0, 0);
            SizeF xSize = g.MeasureString("test", new FontEx(_controlFont.Name, _controlFont.Size, _controlFont.Style));
            _xAxisLineMargin = (int)xSize.Height;

            Controls.Add(_verticalChart);
            Controls.Add(_unitsLabel);
            parent.Controls.Add(this);

            // Keeps the chart above the label where the two overlap.
            _verticalChart.BringToFront();
        }

        public void AddDataValue(string parameterName, double parameterValue, Color color)
        {
            var dataValue = new DataValue
            {
                AxisLabel = parameterName,
                AxisLabelColor = _fontColor,
                BorderColor = color,
                BorderWidth = 0,
                Label = parameterValue.ToString(CultureInfo.InvariantCulture),
                IsValueShownAsLabel = false,
                Value = parameterValue,
                ValueStringFormat = "{0,0:0}",
                FillColor = { Color1 = color, Color4 = color }
            };
            // A white bar gets a 1-pixel black border instead of no border; HighLightDataValue
            // uses the same rule when it un-highlights.
            if (dataValue.FillColor.Color1 == Color.White)
            {
                dataValue.BorderColor = Color.Black;
                dataValue.BorderWidth = 1;
            }
            _verticalChart.DataValues.Add(dataValue);
            // Every bar shares one width, reduced one pixel at a time. For example, a 320-pixel
            // chart with margins 50 and 40 and a 16-pixel sample height leaves 214 pixels, so five
            // bars shrink from 45 to 42 pixels (210 fits, 215 does not).
            while (((_verticalChart.BarWidth * _verticalChart.DataValues.Count) > (_verticalChart.Width - _verticalChart.AxisMargins.Left - _verticalChart.AxisMargins.Right - _xAxisLineMargin)))
            {
                _verticalChart.BarWidth--;
            }
        }

        public void ClearDataValues()
        {
            _verticalChart.DataValues.Clear();
        }

        /// <summary>
        /// Does nothing when no values exist; otherwise the index must name an existing value.
        /// </summary>
        public void UpdateDataValue(int index, double newValue)
        {
            if ((_verticalChart == null) || (_verticalChart.DataValues.Count == 0))
            {
                return;
            }
            _verticalChart.DataValues[index].Value = newValue;
        }

        public void HighLightDataValue(int index)
        {
            Color black = Color.Black;
            Color red = Color.Red;
            // Restores the previously highlighted bar first: plain label and its normal border.
            if ((_verticalChart.DataValues.Count > HighlightedDataValue) && (_verticalChart.DataValues[HighlightedDataValue] != null))
            {
                DataValue prevValue = _verticalChart.DataValues[HighlightedDataValue];
                prevValue.Label = prevValue.Value.ToString(CultureInfo.InvariantCulture);
                if (prevValue.FillColor.Color1 == Color.White)
                {
                    prevValue.BorderColor = Color.Black;
                }
                else
                {
                    prevValue.BorderColor = prevValue.FillColor.Color1;
                    prevValue.BorderWidth = 0;
                }
            }
            DataValue newValue = _verticalChart.DataValues[index];
            newValue.Label = string.Format("{0}*", newValue.Value.ToString(CultureInfo.InvariantCulture));
            // The highlight border is black, or red when the fill itself is black.
            newValue.BorderColor = (newValue.FillColor.Color1 != black) ? black : red;
            newValue.BorderWidth = 2;
            HighlightedDataValue = index;
        }

        /// <summary>
        /// Labels step through ten intervals of the range, e.g. max 100 and min 0 give 10; minor
        /// ticks are set to the major tick interval.
        /// </summary>
        public void UpdateTicks(double max, double min)
        {
            _verticalChart.LabelTickInterval = (float)(max - min) / 10;
            _verticalChart.MinorTickInterval = _verticalChart.MajorTickInterval;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        }
    }
}
