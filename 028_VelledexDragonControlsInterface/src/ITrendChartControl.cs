using System;
using System.Drawing;

namespace Velledex.Dragon.Controls.Interface
{
    public interface ITrendChartControl
    {
        float CurrentMinValue { get; set; }

        float CurrentMaxValue { get; set; }

        string CurrentUnits { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether all the controls are visible.
        /// </summary>
        /// <value>
        /// Display all control items.
        /// </value>
        bool ControlVisibility { get; set; }

        void Fill();

        /// <summary>
        /// Takes max before min, as IGraphControl.AddYAxis does.
        /// </summary>
        int AddYAxis(bool isLinear, float max, float min, string label);

        /// <summary>
        /// Unlike in IGraphControl, a series is created with its first time and value, so it never
        /// starts empty.
        /// </summary>
        int AddDataSeries(int yAxisIndex, string name, Color lineColor, DateTime time, float firstValue, bool[] linePattern);

        void AddData(int dataSeriesIndex, DateTime time, float value);

        int AddLimitLine(int yAxisIndex, float value, Color color);

        void SwitchYAxis(int yAxisIndex, int dataSeriesIndex);

        void Exit();

        /// <summary>
        /// Takes a single length rather than a separate minimum and maximum.
        /// </summary>
        void SetXAxisMinMax(double length);

        void ZoomIn();

        void ZoomOut();

        void ResetZoomView();
    }
}
