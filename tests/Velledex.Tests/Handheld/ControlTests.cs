using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvreRex.Charts;
using EvreRex.Common.Drawing;
using EvreRex.Common.Environment;
using EvreRex.Common.TextRenderer;
using EvreRex.LineChart;
using Velledex.Dragon.Controls.Interface;
using Velledex.Dragon.Controls.Models;
using Velledex.Dragon.Scheduler.Periodic.Interface;
using Xunit;

namespace Velledex.Tests.Handheld
{
    /// <summary>
    /// The EvreRex controls' drawing and layout rules, checked on the pixels they paint.
    /// </summary>
    public class ControlTests
    {
        /// <summary>
        /// The control's picture; the EvreRex controls draw over their parent, so it gets one.
        /// </summary>
        private static Bitmap Paint(Control control)
        {
            if (control.Parent == null)
                new Panel { Size = control.Size, BackColor = Color.White }.Controls.Add(control);
            Bitmap bmp = new Bitmap(control.Width, control.Height);
            control.DrawToBitmap(bmp, new Rectangle(0, 0, control.Width, control.Height));
            return bmp;
        }

        private static bool IsNear(Color actual, Color expected)
        {
            return Math.Abs(actual.R - expected.R) < 40 && Math.Abs(actual.G - expected.G) < 40 && Math.Abs(actual.B - expected.B) < 40;
        }

        [Fact]
        public void TextWrapper_wraps_words_to_the_width_and_cuts_a_word_too_long_for_a_line()
        {
            using (Bitmap bmp = new Bitmap(10, 10))
            using (Graphics gr = Graphics.FromImage(bmp))
            using (Font font = new Font(FontFamily.GenericSansSerif, 10))
            {
                int width = (int)gr.MeasureString("alpha beta", font).Width + 2;
                string text = "alpha beta gamma delta epsilon";
                string[] lines = TextWrapper.WrapText(gr, font, text, width, TextWrapper.GeneralBreakingStrings);

                Assert.True(lines.Length >= 3);
                Assert.All(lines, line => Assert.True(gr.MeasureString(line, font).Width < width, line));
                Assert.Equal(text.Split(' '), string.Join(" ", lines).Split(' '));

                string[] cut = TextWrapper.WrapText(gr, font, "abcdefghijklmnopqrstuvwxyz", width / 2, TextWrapper.GeneralBreakingStrings);
                Assert.True(cut.Length > 1);
                Assert.Equal("abcdefghijklmnopqrstuvwxyz", string.Concat(cut));

                bool bCut;
                string[] fitted = TextWrapper.WrapText(gr, font, text, new Size(width, (int)gr.MeasureString("A", font).Height + 1), TextWrapper.GeneralBreakingStrings, out bCut);
                Assert.True(bCut);
                Assert.Single(fitted);

                // A text that starts with a line break has an empty first line; the line height
                // still comes from the font.
                string[] blankFirst = TextWrapper.WrapText(gr, font, "\nalpha", new Size(width, 100), TextWrapper.GeneralBreakingStrings, out bCut);
                Assert.Equal(new[] { "", "alpha" }, blankFirst);
                Assert.False(bCut);
            }
        }

        [Fact]
        public void DrawingHelper_fills_a_gradient_from_the_first_to_the_last_colour_on_both_paths()
        {
            foreach (bool disableGdiPlus in new[] { false, true })
            {
                bool old = WinCESettings.DisableGdiPlus;
                WinCESettings.DisableGdiPlus = disableGdiPlus;
                try
                {
                    using (DrawingHelper helper = new DrawingHelper())
                    using (Bitmap bmp = new Bitmap(60, 60))
                    using (Graphics gr = Graphics.FromImage(bmp))
                    {
                        gr.Clear(Color.White);
                        helper.FillRoundedRect(gr, new Rectangle(0, 0, 59, 59), 5, new InkColor(Color.Red, Color.Empty, Color.Empty, Color.Blue),
                            Color.Transparent, 1, GradientFillDirection.TopToBottom);
                        Assert.True(IsNear(bmp.GetPixel(30, 3), Color.Red), "top " + bmp.GetPixel(30, 3) + " gdi+ off " + disableGdiPlus);
                        Assert.True(IsNear(bmp.GetPixel(30, 56), Color.Blue), "bottom " + bmp.GetPixel(30, 56));
                        Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(0, 0).ToArgb());
                    }
                }
                finally
                {
                    WinCESettings.DisableGdiPlus = old;
                }
            }
        }

        [Fact]
        public void BarChart_marks_values_outside_its_range_with_arrows_and_clamps_their_bars()
        {
            using (BarChart chart = new BarChart { Size = new Size(300, 200), BackColor = Color.White, MinValue = 0, MaxValue = 100, BarWidth = 20 })
            {
                chart.OutOfRangeIndicator.ColorAboveMax = Color.Red;
                DataValue value = new DataValue { Value = 150, Label = "", AxisLabel = "", IsValueShownAsLabel = false, BorderColor = Color.Green };
                value.FillColor.Color1 = value.FillColor.Color4 = Color.Green;
                chart.DataValues.Add(value);
                int plotLeft = chart.AxisMargins.Left;
                int plotWidth = chart.Width - chart.AxisMargins.Left - chart.AxisMargins.Right;
                foreach (double v in new[] { 150.0, 50.0 })
                {
                    value.Value = v;
                    using (Bitmap bmp = Paint(chart))
                    {
                        int y = value.ClientRectangle.Y + value.ClientRectangle.Height / 2;
                        int[] green = Enumerable.Range(0, chart.Width).Where(x => IsNear(bmp.GetPixel(x, y), Color.Green)).ToArray();
                        bool arrow = Enumerable.Range(0, chart.Width).Any(x => IsNear(bmp.GetPixel(x, y), Color.Red));
                        int barWidth = green.Max() - plotLeft;
                        if (v > 100)
                        {
                            Assert.InRange(barWidth, plotWidth - 3, plotWidth + 1);
                            Assert.True(arrow, "above-maximum arrow");
                        }
                        else
                        {
                            Assert.InRange(barWidth, plotWidth / 2 - 3, plotWidth / 2 + 2);
                            Assert.False(arrow, "no arrow in range");
                        }
                    }
                }
            }
        }

        private static EvreRex.LineChart.LineChart Chart(float yValue)
        {
            var chart = new EvreRex.LineChart.LineChart { Size = new Size(300, 200), BackColor = Color.White, IndicatorsVisible = true };
            chart.XAxis = new LinearXAxisFloat { MinValue = 0f, MaxValue = 10f };
            var y = new LinearYAxisFloat { MinValue = 0f, MaxValue = 10f, GridLinesVisible = false };
            chart.YAxis.Add(y);
            var series = new DataSeries { Color = Color.Black, YAxis = y };
            series.DataItems.Add(new DataItemFloatFloat(2, 5));
            series.DataItems.Add(new DataItemFloatFloat(5, yValue));
            series.DataItems.Add(new DataItemFloatFloat(8, 5));
            chart.ChartData.Add(series);
            return chart;
        }

        [Fact]
        public void LineChart_shows_the_up_indicator_only_while_data_lies_above_the_y_range()
        {
            foreach (float value in new[] { 50f, 5f })
            {
                using (var chart = Chart(value))
                using (Bitmap bmp = Paint(chart))
                {
                    Rectangle plot = new Rectangle(chart.Margins.Left, chart.Margins.Top, chart.Width - chart.Margins.Left - chart.Margins.Right, chart.Height - chart.Margins.Top - chart.Margins.Bottom);
                    int x = plot.X + plot.Width / 2;
                    int y = plot.Top + 12;
                    bool arrow = Enumerable.Range(y - 3, 6).Any(py => IsNear(bmp.GetPixel(x, py), Color.Silver) && bmp.GetPixel(x, py).ToArgb() != Color.White.ToArgb());
                    Assert.Equal(value > 10f, arrow);
                }
            }
        }

        [Fact]
        public void LinearAxis_keeps_min_below_max_and_moves_to_a_disjoint_interval()
        {
            var axis = new LinearXAxisFloat { MinValue = 0f, MaxValue = 10f };
            axis.MinValue = 12f;
            Assert.Equal(0f, (float)axis.MinValue);
            axis.MaxValue = -1f;
            Assert.Equal(10f, (float)axis.MaxValue);

            var region = new RegionFloat("band") { RegionStart = 20f, RegionEnd = 30f };
            axis.Regions.Add(region);
            Assert.True(axis.SelectRegion("band"));
            Assert.Equal(20f, (float)axis.MinValue);
            Assert.Equal(30f, (float)axis.MaxValue);
            axis.Regions.Add(new RegionFloat("below") { RegionStart = 10f, RegionEnd = 20f });
            Assert.True(axis.SelectRegion("below"));
            Assert.Equal(10f, (float)axis.MinValue);
            Assert.Equal(20f, (float)axis.MaxValue);
            Assert.False(axis.SelectRegion("none"));
        }

        [Fact]
        public void LineChart_zoom_narrows_both_axes_about_their_centres()
        {
            using (var chart = Chart(5))
            {
                chart.Zoom(0.5f, 0.5f);
                Assert.Equal(2.5f, (float)chart.XAxis.MinValue, 3);
                Assert.Equal(7.5f, (float)chart.XAxis.MaxValue, 3);
                Assert.Equal(2.5f, (float)chart.YAxis[0].MinValue, 3);
                Assert.Equal(7.5f, (float)chart.YAxis[0].MaxValue, 3);
            }
        }

        [Fact]
        public void TabControl_selects_the_first_page_and_moves_the_selection_when_it_is_removed()
        {
            using (var tabs = new EvreRex.ToolBar.TabControl { Size = new Size(200, 150) })
            {
                var one = new EvreRex.ToolBar.TabPage("one");
                var two = new EvreRex.ToolBar.TabPage("two");
                tabs.TabPages.Add(one);
                tabs.TabPages.Add(two);
                Assert.Equal(0, tabs.SelectedTabIndex);
                Assert.Same(one, tabs.SelectedTabPage);
                Assert.Equal(tabs.Height - tabs.TabBarHeight, one.Height);

                tabs.SelectedTabIndex = 1;
                Assert.Same(two, tabs.SelectedTabPage);
                tabs.TabPages.Remove(two);
                Assert.Equal(0, tabs.SelectedTabIndex);
                Assert.DoesNotContain(two, tabs.Controls.Cast<Control>());

                var three = new EvreRex.ToolBar.TabPage("three");
                tabs.TabPages.Add(three);
                tabs.TabPages.Remove(one);
                Assert.Same(three, tabs.SelectedTabPage);
                Assert.Equal(0, tabs.Controls.GetChildIndex(three));
            }
        }

        [Fact]
        public void MajorMinorTitle_is_scrollable_only_when_its_entry_says_true()
        {
            foreach (bool scrollable in new[] { false, true })
            {
                var model = new DialogMajorMinorTitleModel(new Dictionary<string, object> { { "TitleMajor", "Major" }, { "FullTitleScrollable", scrollable } });
                model.Fill();
                Assert.Equal(scrollable, model.FullTitleScrollable);
            }
        }

        private sealed class SteppedTimer : IWiFiTimerTask, IClockTimerTask
        {
            public event EventHandler<WiFiTimerElapsedEventArgs> TimerElapsed;
            private EventHandler<ClockTimerElapsedEventArgs> _clockElapsed;
            event EventHandler<ClockTimerElapsedEventArgs> IClockTimerTask.TimerElapsed { add { _clockElapsed += value; } remove { _clockElapsed -= value; } }
            public void Start(DateTime dt) { }
            public DateTime Stop(bool dispose = true) { return DateTime.Now; }
            public void Dispose() { }
            public void Tick(WiFiLevel level, DateTime time)
            {
                TimerElapsed(this, new WiFiTimerElapsedEventArgs(time, level));
                _clockElapsed(this, new ClockTimerElapsedEventArgs(time));
            }
        }

        [Fact]
        public void StatusBar_models_show_what_the_last_timer_tick_reported()
        {
            var timer = new SteppedTimer();
            var wifi = new WiFiStatusBarModel(timer);
            var clock = new ClockStatusBarModel(timer);
            var seen = new List<WiFiLevel>();
            wifi.UpdateWiFi += (sender, e) => seen.Add(((IWiFiStatusBarModel)sender).Level);
            wifi.Fill();
            clock.Fill();
            DateTime tick = new DateTime(2020, 1, 2, 10, 15, 20);
            timer.Tick(WiFiLevel.Good, tick);
            Assert.Equal(WiFiLevel.Good, Assert.Single(seen));
            Assert.Equal(WiFiLevel.Good, wifi.Level);
            Assert.Equal(tick, clock.CurrentTime);
        }
    }
}
