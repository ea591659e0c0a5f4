/*
 * Plots time-stamped float readings as line traces against a date-time x axis. Several y axes can
 * be registered, but only the selected one is shown. The constructor builds the x axis and
 * attaches the control, hidden, to its parent. Fill then adds a placeholder y axis, which the
 * first AddYAxis removes; series and points are then added using the indexes those calls return.
 * SwitchYAxis moves axis visibility and series highlighting together, and the selected axis index
 * also drives the Current* properties. The zoom methods change the visible window, and
 * ResetZoomView restores it from the retained length and the limits saved for each axis.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Velledex.Dragon.Controls.Interface;
using EvreRex.LineChart;
using System.Drawing;

namespace Velledex.Dragon.Controls
{
    /// <summary>
    /// Wraps a EvreRex LineChart with a date-time x axis and one visible y axis at a time; Fill
    /// must run before any series is added, and Exit empties axes and series so the control can be
    /// filled again.
    /// </summary>
    public sealed class TrendChartControl : UserControl, ITrendChartControl
    {
        /// <summary>
        /// The x axis span is split into this many major-tick intervals, so the tick interval is
        /// recomputed whenever the span changes.
        /// </summary>
        private const int DefaultNumOfLabelTicks = 5;
        private readonly LineChart _lineChart;
        /// <summary>
        /// Index of the visible y axis; the Current* properties and SwitchYAxis both read it.
        /// </summary>
        private int _selectedYAxisIndex;
        private int _selectedDataSeriesIndex;
        /// <summary>
        /// True only while the axis at index 0 is the placeholder from Fill, so that AddYAxis knows
        /// to remove it.
        /// </summary>
        private bool _isDefaultYAxis;
        /// <summary>
        /// Visible x-axis span in milliseconds. SetXAxisMinMax changes it, ResetZoomView reads it,
        /// and Exit leaves it as it is.
        /// </summary>
        private double _millisecondsRetained = 600000; // Default to 10 minutes
        private readonly Font _defaultFont = new Font("Arial", 10, FontStyle.Regular);
        /// <summary>
        /// Min and max of each axis, read back from the axis when AddYAxis adds it. The list stays
        /// index-aligned with the chart's YAxis collection so ResetZoomView can restore zoomed
        /// axes.
        /// </summary>
        private readonly List<Tuple<float, float>> _defaultYAxisValuesList;
        /// <summary>
        /// Animation mode chosen at construction, kept so ResetZoomView can put it back on the
        /// chart.
        /// </summary>
        private readonly AnimationMode _defaultAnimationMode;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Reads and writes the selected y axis, so at least one y axis must exist (after Fill or
        /// AddYAxis).
        /// </summary>
        public float CurrentMinValue
        {
            get
            {
                return (float) _lineChart.YAxis[_selectedYAxisIndex].MinValue;
            }
            set
            {
                _lineChart.YAxis[_selectedYAxisIndex].MinValue = value;
            }
        }
        public float CurrentMaxValue
        {
            get
            {
                return (float)_lineChart.YAxis[_selectedYAxisIndex].MaxValue;
            }
            set
            {
                _lineChart.YAxis[_selectedYAxisIndex].MaxValue = value;
            }
        }
        public string CurrentUnits
        {
            get
            {
                return _lineChart.YAxis[_selectedYAxisIndex].Description;
            }
            set
            {
                _lineChart.YAxis[_selectedYAxisIndex].Description = value;
            }
        }
        /// <summary>
        /// Forwards to the control's own Visible, which the constructor leaves false until a caller
        /// shows it.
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
            }
        }

        /// <summary>
        /// Sizes itself and the chart to the parent, builds the default time axis, and adds itself
        /// to the parent's controls.
        /// </summary>
        public TrendChartControl(Control parent, AnimationMode animationType)
        {
            _lineChart = new LineChart();
            var xAxis = new LinearXAxisDateTime();
            _defaultYAxisValuesList = new List<Tuple<float, float>>();

            InitializeComponent();

            Size = parent.Size;
            Location = new Point(0, 0);
            BackColor = parent.BackColor;
            Visible = false;
            DateTime currTime = DateTime.Now;
            xAxis.GridLinesVisible = false;
            xAxis.LabelsVisible = true;
            // Strip keeps the newest time on the right edge, so the window runs back from now;
            // any other mode runs forward from now.
            if (animationType == AnimationMode.Strip)
            {
                xAxis.MinValue = currTime - TimeSpan.FromMilliseconds(_millisecondsRetained);
                xAxis.MaxValue = currTime;
            }
            else
            {
                xAxis.MinValue = currTime;
                xAxis.MaxValue = currTime + TimeSpan.FromMilliseconds(_millisecondsRetained);
            }
            xAxis.AutoMajorTickIntervals = false;
            xAxis.Font = _defaultFont;
            // With the 600000 ms default this gives 120000 ms, so labels fall every two minutes
            // across the ten-minute window.
            xAxis.MajorTickInterval = TimeSpan.FromMilliseconds(_millisecondsRetained / DefaultNumOfLabelTicks);
            xAxis.StringFormat = "HH:mm:ss";
            xAxis.Description = string.Format("Time ({0})", xAxis.StringFormat);
            _defaultAnimationMode = animationType;

            _lineChart.AnimationMode = animationType;
            _lineChart.BulletsVisible = false;
            _lineChart.IndicatorsVisible = true;
            _lineChart.Location = new Point(0, 0);
            _lineChart.Margins.Right = 20;
            _lineChart.Margins.Top = 20;
            _lineChart.Margins.Bottom = 50;
            _lineChart.Margins.Left = 70;
            _lineChart.MouseMode = MouseMode.None;
            _lineChart.Size = parent.Size;
            _lineChart.XAxis = xAxis;

            // Once the chart is a child of this control and the control a child of the parent, no
            // further caller step is needed to place it.
            Controls.Add(_lineChart);
            parent.Controls.Add(this);
        }
        
        // Creates an empty placeholder y-axis that is replaced by the first added y-axis
        public void Fill()
        {
            // This adds to whatever axes are already present, so Fill is meant to run on an empty
            // chart: after construction or after Exit.
            YAxisCollection yAxes = _lineChart.YAxis;
            var defaultYAxis = new LinearYAxisFloat();
            defaultYAxis.GridLinesVisible = false;
            defaultYAxis.MaxValue = 100f;
            defaultYAxis.MajorTickInterval = 10;
            defaultYAxis.MinValue = 0f;
            yAxes.Add(defaultYAxis);
            _isDefaultYAxis = true;
            // A new fill starts with series 0 as the one SwitchYAxis will unhighlight.
            _selectedDataSeriesIndex = 0;
        }

        /// <summary>
        /// Returns the index of the new axis, for use with AddDataSeries, AddLimitLine and
        /// SwitchYAxis.
        /// </summary>
        public int AddYAxis(bool isLinear, float max, float min, string label)
        {
            // When max is not greater than min, both are replaced with the range -100..100.
            if ((max <= min) || (min > max))
            {
                max = 100;
                min = -100;
            }
            // Removing the placeholder first means the first real axis takes index 0.
            if (_isDefaultYAxis)
            {
                _lineChart.YAxis.RemoveAt(0);
                _isDefaultYAxis = false;
            }
            int index = _lineChart.YAxis.Count;
            YAxis yAxis;
            // A linear axis gets ten tick intervals from its range, e.g. 50 to -50 gives 10; a
            // logarithmic axis gets no explicit interval.
            if (isLinear)
            {
                yAxis = new LinearYAxisFloat
                {
                    AutoMajorTickIntervals = true,
                    Description = label,
                    Font = new Font(_defaultFont.Name, _defaultFont.Size, _defaultFont.Style),
                    GridLinesVisible = false,
                    MaxValue = max,
                    MinValue = min,
                    MajorTickInterval = (max - min)/10
                };
            }
            else
            {
                yAxis = new LogarithmicYAxisFloat
                {
                    AutoMajorTickIntervals = true,
                    Description = label,
                    Font = new Font(_defaultFont.Name, _defaultFont.Size, _defaultFont.Style),
                    GridLinesVisible = false,
                    MaxValue = max,
                    MinValue = min,
                };
            }
            // Only the first axis starts visible; later axes stay hidden until SwitchYAxis selects
            // them.
            yAxis.Visible = _lineChart.YAxis.Count == 0;
            _lineChart.YAxis.Add(yAxis);
            // The values are read back from the axis, so any adjustment the axis makes to min or
            // max is what gets restored later.
            _defaultYAxisValuesList.Add(new Tuple<float, float>((float) yAxis.MinValue, (float) yAxis.MaxValue));

            return index;
        }

        /// <summary>
        /// Returns the series index, which is the series count before the add; yAxisIndex must name
        /// an existing axis.
        /// </summary>
        public int AddDataSeries(int yAxisIndex, string name, Color lineColor, DateTime time, float firstValue, bool[] linePattern)
        {
            int index = _lineChart.ChartData.Count;
            var dataSeries = new DataSeries
            {
                Name = name,
                Color = lineColor,
                InterpolationMode = InterpolationMode.Straight,
                YAxis = _lineChart.YAxis[yAxisIndex],
                Highlighted = (_lineChart.ChartData.Count == 0)
            };

            // A null or empty pattern leaves the series' own default line pattern.
            if ((linePattern != null) && (linePattern.Length > 0))
            {
                dataSeries.LinePattern = linePattern;
            }
            // Each series starts with one point, which ResetZoomView and SetXAxisMinMax can then
            // use as a time anchor.
            dataSeries.DataItems.Add(new DataItemDateTimeFloat(time, firstValue));
            _lineChart.ChartData.Add(dataSeries);
            _lineChart.UpdateChart();
            return index;
        }

        /// <summary>
        /// An index at or past the series count is ignored without error; a valid index appends the
        /// point and redraws.
        /// </summary>
        public void AddData(int dataSeriesIndex, DateTime time, float value)
        {
            if (dataSeriesIndex >= _lineChart.ChartData.Count)
            {
                return;
            }

            var dataPoint = new DataItemDateTimeFloat(time, value);
            _lineChart.ChartData[dataSeriesIndex].DataItems.Add(dataPoint);
            _lineChart.UpdateChart();
        }

        /// <summary>
        /// The returned index counts only the limit lines on that one axis, not across the chart.
        /// </summary>
        public int AddLimitLine(int yAxisIndex, float value, Color color)
        {
            LimitLineFloat limitLine = new LimitLineFloat
            {
                Color = color,
                LimitValue = value,
                DisplayLabel = false
            };

            _lineChart.YAxis[yAxisIndex].LimitLines.Add(limitLine);

            return _lineChart.YAxis[yAxisIndex].LimitLines.Count - 1;
        }

        /// <summary>
        /// Hides the current axis and unhighlights the current series before showing the new ones,
        /// so a series must exist at the stored index.
        /// </summary>
        public void SwitchYAxis(int yAxisIndex, int dataSeriesIndex)
        {
            _lineChart.YAxis[_selectedYAxisIndex].Visible = false;
            _lineChart.ChartData[_selectedDataSeriesIndex].Highlighted = false;
            _lineChart.YAxis[yAxisIndex].Visible = true;
            _lineChart.ChartData[dataSeriesIndex].Highlighted = true;
            _selectedYAxisIndex = yAxisIndex;
            _selectedDataSeriesIndex = dataSeriesIndex;
        }

        /// <summary>
        /// Hides the control, empties every series before clearing the collection, then drops all
        /// axes and saved limits. The selected series index and retained span are left for Fill and
        /// SetXAxisMinMax to deal with.
        /// </summary>
        public void Exit()
        {
            ControlVisibility = false;
            for (int i = 0; i < _lineChart.ChartData.Count; ++i)
            {
                _lineChart.ChartData[i].DataItems.Clear();
            }
            _lineChart.ChartData.Clear();
            _lineChart.YAxis.Clear();
            _defaultYAxisValuesList.Clear();
            _selectedYAxisIndex = 0;
        }

        /// <summary>
        /// The length is in milliseconds. Nothing changes unless it is positive and at least one
        /// series exists.
        /// </summary>
        public void SetXAxisMinMax(double length)
        {
            if ((length > 0) && (_lineChart.ChartData.Count > 0))
            {
                var xAxis = new LinearXAxisDateTime
                {
                    Description = "Time",
                    Font = new Font(_defaultFont.Name, _defaultFont.Size, _defaultFont.Style),
                    GridLinesVisible = false,
                    LabelsVisible = true
                };
                // The window is anchored to the newest point of series 0, whichever series is
                // selected.
                int lastIndex = _lineChart.ChartData[0].DataItems.Count - 1;
                var startTime = (DateTime)_lineChart.ChartData[0].DataItems[lastIndex].X;
                // This uses the chart's current animation mode, which can differ from the one
                // stored at construction.
                if (_lineChart.AnimationMode == AnimationMode.Strip)
                {
                    xAxis.MinValue = startTime - TimeSpan.FromMilliseconds(length);
                    xAxis.MaxValue = startTime;
                }
                else
                {
                    xAxis.MinValue = startTime;
                    xAxis.MaxValue = startTime + TimeSpan.FromMilliseconds(length);
                }
                // For example, 30000 ms gives a 6000 ms tick interval, i.e. five labelled steps
                // across 30 seconds.
                xAxis.MajorTickInterval = TimeSpan.FromMilliseconds(length / DefaultNumOfLabelTicks);
                xAxis.StringFormat = "HH:mm:ss";
                // Stored so that ResetZoomView returns to this span rather than the construction
                // default.
                _millisecondsRetained = length;
                // The axis is replaced with a new object, so its description becomes "Time"
                // without the format suffix the constructor used.
                _lineChart.XAxis = xAxis;
            }
        }

        /// <summary>
        /// Zooms both axes by the factor, then re-spreads five ticks across whatever x span
        /// results; for example, an eight-minute span gives 96-second ticks.
        /// </summary>
        public void ZoomIn()
        {
            const float zoomMagnitude = 0.8f;
            _lineChart.Zoom(zoomMagnitude, zoomMagnitude);
            TimeSpan diff = (DateTime)_lineChart.XAxis.MaxValue - (DateTime)_lineChart.XAxis.MinValue;
            ((LinearXAxisDateTime)_lineChart.XAxis).MajorTickInterval = TimeSpan.FromMilliseconds(diff.TotalMilliseconds / DefaultNumOfLabelTicks);
        }

        /// <summary>
        /// Same as ZoomIn with a widening factor; the tick interval again follows the resulting
        /// span.
        /// </summary>
        public void ZoomOut()
        {
            const float zoomMagnitude = 1.2f;
            _lineChart.Zoom(zoomMagnitude, zoomMagnitude);
            TimeSpan diff = (DateTime)_lineChart.XAxis.MaxValue - (DateTime)_lineChart.XAxis.MinValue;
            ((LinearXAxisDateTime)_lineChart.XAxis).MajorTickInterval = TimeSpan.FromMilliseconds(diff.TotalMilliseconds / DefaultNumOfLabelTicks);
        }

        /// <summary>
        /// Picks an anchor time: the second-newest point of the selected series if it has two or
        /// more, its only point if it has one, or now if that series index is out of range. An
        /// existing but empty series leaves the view untouched.
        /// </summary>
        public void ResetZoomView()
        {
            var xAxis = (LinearXAxisDateTime) _lineChart.XAxis;
            DateTime lastTime;
            if (_selectedDataSeriesIndex < _lineChart.ChartData.Count)
            {
                DataSeries series = _lineChart.ChartData[_selectedDataSeriesIndex];
                int numOfDataPoints = series.DataItems.Count;
                if (numOfDataPoints > 1)
                {
                    lastTime = (DateTime) series.DataItems[series.DataItems.Count - 2].X;
                }
                else if (numOfDataPoints == 1)
                {
                    lastTime = (DateTime) series.DataItems[series.DataItems.Count - 1].X;
                }
                else
                {
                    return;
                }
            }
            else
            {
                lastTime = DateTime.Now;
            }

            if (_defaultAnimationMode == AnimationMode.Strip)
            {
                // The Strip window ends at the anchor time and runs back by the retained span.
                DateTime defaultMinValTime = lastTime - TimeSpan.FromMilliseconds(_millisecondsRetained);
                xAxis.MinValue = defaultMinValTime;
                xAxis.MaxValue = lastTime;
                // If the axis does not report the requested minimum after the maximum is set, the
                // minimum is assigned again.
                if (!xAxis.MinValue.Equals(defaultMinValTime))
                {
                    xAxis.MinValue = defaultMinValTime;
                }
            }
            else
            {
                // Non-Strip modes start the window at the anchor and run forward by the retained
                // span.
                xAxis.MinValue = lastTime;
                xAxis.MaxValue = lastTime + TimeSpan.FromMilliseconds(_millisecondsRetained);
                if (!xAxis.MinValue.Equals(lastTime))
                {
                    xAxis.MinValue = lastTime;
                }
            }
            xAxis.MajorTickInterval = TimeSpan.FromMilliseconds(_millisecondsRetained / DefaultNumOfLabelTicks);


            for (int i = 0; i < _lineChart.YAxis.Count; ++i)
            {
                // Limits are restored on every axis; the tick interval only on linear axes.
                YAxis yAxis = _lineChart.YAxis[i];
                // Needs one saved entry per axis. Exit clears both together and AddYAxis adds to
                // both together, which keeps them aligned.
                yAxis.MinValue = _defaultYAxisValuesList[i].Item1;
                yAxis.MaxValue = _defaultYAxisValuesList[i].Item2;
                if (!((float)yAxis.MinValue).Equals(_defaultYAxisValuesList[i].Item1))
                {
                    yAxis.MinValue = _defaultYAxisValuesList[i].Item1;
                }
                var linearYAxis = yAxis as LinearYAxisFloat;
                if (linearYAxis != null)
                {
                    // Recomputed from the restored limits, e.g. 0..100 gives 10.
                    linearYAxis.MajorTickInterval = ((float)yAxis.MaxValue - (float)yAxis.MinValue)/10;
                }
            }

            // Undoes any mode change made since construction, including one that SetXAxisMinMax
            // relied on.
            _lineChart.AnimationMode = _defaultAnimationMode;
        }

        /// <summary>
        /// Only the designer container is disposed here; the chart is disposed as a child control
        /// by the base class.
        /// </summary>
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

        /// <summary>
        /// DPI auto-scaling adjusts child sizes to the display's pixel density.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();

            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        }
    }
}
