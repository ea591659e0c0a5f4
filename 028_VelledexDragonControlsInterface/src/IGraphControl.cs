using System.Collections.Generic;
using System.Drawing;

namespace Velledex.Dragon.Controls.Interface
{
    /// <summary>
    /// Axes, series and limit lines are addressed by the int indices returned from AddYAxis,
    /// AddDataSeries and the limit line methods. A series is bound to a Y axis index when it is
    /// added, so the axis must exist first, and SwitchYAxis moves the series later. AddYAxis takes
    /// max before min, which is the reverse of the X axis property pair. Y-axis limit lines are per
    /// axis and are cleared per axis, while X-axis limits are shared and cleared together. In
    /// AddData's list form, each pair's key is the x value and its value is the y value.
    /// </summary>
    public interface IGraphControl
    {
        /// <summary>
        /// Gets or sets the data await.
        /// </summary>
        /// <value>
        /// This dependency property indicates the source to use for initializing the data-bound controls contained in this usercontrol.
        /// </value>
        IDictionary<string, object> DataSource { get; set; }

        /// <summary>
        /// Gets or sets the USCHART XAXIS minimum value.
        /// </summary>
        float XAxisMinValue { get; set; }

        /// <summary>
        /// Gets or sets the USCHART XAXIS maximum value.
        /// </summary>
        float XAxisMaxValue { get; set; }

        /// <summary>
        /// Gets or sets the Name of the USCHART XAXIS.
        /// </summary>
        string XAxisName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether all the controls are visible.
        /// </summary>
        /// <value>
        /// Display all control items.
        /// </value>
        bool ControlVisibility { get; set; }

        /// <summary>
        /// Takes its own dictionary in addition to the settable DataSource property.
        /// </summary>
        void Display(IDictionary<string, object> dataSource);

        /// <summary>
        /// Adds the YAxis data.
        /// </summary>
        /// <param name="isLinear">Indicates whether the axis should be linear or logarithmic.</param>
        /// <param name="max">The maximum value.</param>
        /// <param name="min">The minimum value.</param>
        /// <param name="label">The label of the YAxis.</param>
        /// <returns>The axis Id number.</returns>
        int AddYAxis(bool isLinear, float max, float min, string label);

        /// <summary>
        /// Adds the data series.
        /// </summary>
        /// <param name="yAxisIndex">The Y axis index.</param>
        /// <param name="name">The name of the data series.</param>
        /// <param name="lineColor">Color of the line.</param>
        /// <param name="linePattern">boolean[] Sets the Line Pen stipple pattern.</param>
        /// <remarks>
        /// Set linePattern to null for AddDataSeries to default line pattern.
        /// </remarks>
        /// <returns>The data series index number.</returns>
        int AddDataSeries(int yAxisIndex, string name, Color lineColor, bool[] linePattern);

        /// <summary>
        /// Adds the data to be displayed.
        /// </summary>
        /// <param name="dataSeriesIndex">Data series index.</param>
        /// <param name="xValue">The x axis value.</param>
        /// <param name="yValue">The y axis value.</param>
        void AddData(int dataSeriesIndex, float xValue, float yValue);

        /// <summary>
        /// Adds the data to be displayed.
        /// </summary>
        /// <param name="dataSeriesIndex">Data series index.</param>
        /// <param name="data">The x and y axis value pairs.</param>
        void AddData(int dataSeriesIndex, List<KeyValuePair<float, float>> data);

        /// <summary>
        /// Adds the x axis limit line.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="lineColor">Color of the line.</param>
        /// <param name="displayValue">if set to <c>true</c> [display value].</param>
        /// <returns>The limit line index.</returns>
        int AddXAxisLimitLine(float value, Color lineColor, bool displayValue);

        /// <summary>
        /// Adds the y axis limit line.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="yAxisIndex">The Y axis index.</param>
        /// <param name="lineColor">Color of the line.</param>
        /// <param name="displayValue">if set to <c>true</c> [display value].</param>
        /// <returns>The limit line index.</returns>
        int AddYAxisLimitLine(float value, int yAxisIndex, Color lineColor, bool displayValue);

        /// <summary>
        /// Switches the Y axis that the data series uses.
        /// </summary>
        /// <param name="yAxisIndex">The Y axis index to switch to.</param>
        /// <param name="dataSeriesIndex">The data series index.</param>
        void SwitchYAxis(int yAxisIndex, int dataSeriesIndex);

        /// <summary>
        /// Clears all the YAxes by hiding them.
        /// </summary>
        void ClearYAxes();

        /// <summary>
        /// Clears the data series.
        /// </summary>
        void ClearDataSeries();

        /// <summary>
        /// Clears the data items for the given data series.
        /// </summary>
        /// <param name="dataSeriesIndex">The data series index.</param>
        void ClearDataItems(int dataSeriesIndex);

        /// <summary>
        /// Clears the x axis limits.
        /// </summary>
        void ClearXAxisLimits();

        /// <summary>
        /// Clears the y axis limits.
        /// </summary>
        /// <param name="yAxisIndex">The Y axis index.</param>
        void ClearYAxisLimits(int yAxisIndex);

        void Exit();

        void ZoomIn();

        void ZoomOut();

        void ResetZoomView();
    }
}
