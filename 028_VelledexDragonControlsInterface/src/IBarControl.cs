using System.Drawing;

namespace Velledex.Dragon.Controls.Interface
{
    /// <summary>
    /// Used by all control types with bar visuals: BarGraph, DetailBar, MiniBarGraph. A seperate interface is not created for
    /// MiniBarGraph - it will just use all of these properties it needs, ignoring ones it doesn't.
    /// </summary>
    public interface IBarControl
    {
        string UnitsLabel { get; set; }

        float MinValue { get; set; }

        float MaxValue { get; set; }

        bool ControlVisibility { get; set; }

        Font ControlFont { get; set; }

        int HighlightedDataValue { get; }

        void AddDataValue(string parameterName, double parameterValue, Color color);

        void ClearDataValues();

        void UpdateDataValue(int index, double newValue);

        void HighLightDataValue(int index);

        /// <summary>
        /// Takes doubles while MinValue and MaxValue are float, so limits narrowed to those
        /// properties lose precision.
        /// </summary>
        void UpdateTicks(double min, double max);
    }
}
