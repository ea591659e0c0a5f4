/*
 * Contract for a gauge: range, labels, needle and tick lengths are configured through properties,
 * while ticks and colored ranges are set through methods. CurrentValue has no setter, so callers
 * change it through UpdateCurrentValue.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Velledex.Dragon.Controls.Interface
{
    public interface IGaugeControl
    {
        /// <summary>
        /// Uses the generic EventHandler form with Windows Forms MouseEventArgs rather than
        /// MouseEventHandler.
        /// </summary>
        event EventHandler<MouseEventArgs> MouseDown;

        event EventHandler<MouseEventArgs> MouseMove;

        event EventHandler<MouseEventArgs> MouseUp;

        double CurrentValue { get; }

        double MaxValue { get; set; }

        double MinValue { get; set; }

        string TitleLabel { get; set; }

        string UnitsLabel { get; set; }

        Color NeedleColor { get; set; }

        int NeedleLength { get; set; }

        int MajorTickLength { get; set; }

        int MinorTickLength { get; set; }

        int LabelTickLength { get; set; }

        bool ControlVisibility { get; set; }

        void CreateCustomLabels(string[] labels);

        /// <summary>
        /// Takes the number and, separately, the text to display, so the shown string can differ
        /// from the value.
        /// </summary>
        void UpdateCurrentValue(double value, string displayedValue);

        void UpdateTicks(double minValue, double maxValue, double value);

        /// <summary>
        /// Range bounds are integers, unlike the double MinValue and MaxValue.
        /// </summary>
        void AddRange(int startValue, int endValue, Color backColor);

        void ClearRanges();

        void Exit();
    }
}
