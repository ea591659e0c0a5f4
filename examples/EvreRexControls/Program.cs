using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EvreRex.Charts;
using EvreRex.Common.Drawing;
using EvreRex.Common.Layout;
using EvreRex.Keyboard;
using EvreRex.LineChart;
using EvreRex.RoundTextBox;
using EvreRex.TextViewer;
using EvreRex.ToolBar;
using EvreRex.TransparentControls;
using Velledex.Dragon.Controls;
using Velledex.Dragon.Controls.Dialog_Buttons;

namespace EvreRexControls
{
    /// <summary>
    /// Shows the EvreRex and Dragon controls in one window with data made here. With
    /// "--screenshot FILE" it saves a picture of the window once it is drawn, and exits.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            string screenshot = (args.Length == 2 && args[0] == "--screenshot") ? args[1] : null;
            Application.EnableVisualStyles();
            using (Form form = BuildForm())
            {
                if (screenshot != null)
                {
                    Timer timer = new Timer { Interval = 2500 };
                    timer.Tick += delegate
                    {
                        timer.Stop();
                        using (Bitmap bmp = new Bitmap(form.ClientSize.Width, form.ClientSize.Height))
                        {
                            using (Graphics g = Graphics.FromImage(bmp))
                            {
                                Point origin = form.PointToScreen(Point.Empty);
                                g.CopyFromScreen(origin, Point.Empty, form.ClientSize);
                            }
                            bmp.Save(screenshot, System.Drawing.Imaging.ImageFormat.Png);
                        }
                        Console.WriteLine("screenshot: " + screenshot);
                        form.Close();
                    };
                    form.Shown += delegate { timer.Start(); };
                }
                Application.Run(form);
            }
            return 0;
        }

        private static Form BuildForm()
        {
            Form form = new Form { Text = "EvreRex and Dragon controls", ClientSize = new Size(1000, 800), BackColor = Color.WhiteSmoke, StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) };

            form.Controls.Add(MakeLineChart(new Rectangle(10, 10, 480, 250)));
            form.Controls.Add(MakeBarChart(new Rectangle(500, 10, 240, 250)));
            form.Controls.Add(MakeColumnChart(new Rectangle(750, 10, 240, 250)));

            TPanel panel = new TPanel { Location = new Point(10, 270), Size = new Size(480, 150), BackColor = Color.LightSteelBlue };
            panel.Controls.Add(new TLabel { Text = "TLabel: transparent label with wrapped text", Location = new Point(10, 10), Size = new Size(220, 40), ForeColor = Color.Navy, WrapperMode = EvreRex.Common.TextRenderer.TextWrappingModes.Auto });
            panel.Controls.Add(new TCheckBox { Text = "TCheckBox", Location = new Point(10, 60), Size = new Size(140, 30), Checked = true });
            panel.Controls.Add(new TVistaButton { Text = "TVistaButton", Location = new Point(250, 10), Size = new Size(200, 44), Radius = 8 });
            RoundTextBox textBox = new RoundTextBox { Location = new Point(250, 70), Size = new Size(200, 26) };
            textBox.Text = "RoundTextBox";
            panel.Controls.Add(textBox);
            panel.Controls.Add(new TLabelAnimated { Text = "TLabelAnimated", Location = new Point(10, 100), Size = new Size(200, 30), ForeColor = Color.DarkRed });
            form.Controls.Add(panel);

            TextViewer viewer = new TextViewer { Location = new Point(500, 270), Size = new Size(240, 150), AutoScroll = true, ScrollBarAnimationType = ScrollbarAnimationType.AlwaysVisible };
            viewer.Text = "TextViewer: a read-only text wrapped to the width of the control. When it is taller than the control it is dragged up and down, and the indicator scroll bar at the right shows where the view is. " +
                "This paragraph is long enough to need the scroll bar.";
            form.Controls.Add(viewer);

            form.Controls.Add(MakeKeyboard(new Rectangle(750, 270, 240, 150)));
            form.Controls.Add(MakeTabControl(new Rectangle(10, 430, 300, 360)));

            Panel dragon = new Panel { Location = new Point(320, 430), Size = new Size(480, 360), BackColor = Color.White };
            form.Controls.Add(dragon);
            DialogMajorMinorTitle title = new DialogMajorMinorTitle(dragon);
            title.Display(new Dictionary<string, object> { { "TitleMajor", "DialogMajorMinorTitle" }, { "TitleMinor", "Dragon title with minor line" }, { "TitleMinorHighlight", true } });
            dragon.Controls.Add(title);
            Panel chartHost = new Panel { Location = new Point(0, 90), Size = new Size(480, 190), BackColor = Color.White };
            dragon.Controls.Add(chartHost);
            TrendChartControl trend = new TrendChartControl(chartHost, AnimationMode.None);
            trend.Fill();
            int axis = trend.AddYAxis(true, 100, 0, "%");
            DateTime start = DateTime.Now;
            int series = trend.AddDataSeries(axis, "level", Color.DarkGreen, start, 50, null);
            for (int i = 1; i < 60; i++)
                trend.AddData(series, start.AddSeconds(i * 5), (float)(50 + 40 * Math.Sin(i / 6.0)));
            trend.ControlVisibility = true;
            OkCancelDialogButton buttons = new OkCancelDialogButton(dragon);
            dragon.Controls.Add(buttons);

            Panel barHost = new Panel { Location = new Point(810, 430), Size = new Size(180, 360), BackColor = Color.White };
            form.Controls.Add(barHost);
            VerticalBarControl bars = new VerticalBarControl(barHost, 10, 40) { UnitsLabel = "kPa", MaxValue = 100 };
            bars.AddDataValue("P1", 35, Color.SteelBlue);
            bars.AddDataValue("P2", 80, Color.Orange);
            bars.AddDataValue("P3", 120, Color.Firebrick);
            bars.UpdateTicks(100, 0);
            bars.HighLightDataValue(1);
            bars.ControlVisibility = true;
            return form;
        }

        private static EvreRex.LineChart.LineChart MakeLineChart(Rectangle bounds)
        {
            EvreRex.LineChart.LineChart chart = new EvreRex.LineChart.LineChart { Bounds = bounds, BackColor = Color.White, IndicatorsVisible = true };
            chart.XAxis = new LinearXAxisFloat { MinValue = 0f, MaxValue = 20f, MajorTickInterval = 5f, Description = "LineChart x" };
            LinearYAxisFloat y = new LinearYAxisFloat { MinValue = -1.5f, MaxValue = 1.5f, MajorTickInterval = 0.5f };
            y.LimitLines.Add(new LimitLineFloat(1f, Color.Red, 1));
            chart.YAxis.Add(y);
            DataSeries sine = new DataSeries { Name = "sin", Color = Color.Blue, Width = 2, YAxis = y };
            DataSeries cosine = new DataSeries { Name = "cos", Color = Color.DarkOrange, YAxis = y, LinePattern = new bool[] { true, true, true, true, false, false } };
            for (int i = 0; i <= 240; i++)
            {
                float x = i / 10f;
                sine.DataItems.Add(new DataItemFloatFloat(x, (float)Math.Sin(x)));
                cosine.DataItems.Add(new DataItemFloatFloat(x, (float)(1.8 * Math.Cos(x))));
            }
            chart.ChartData.Add(sine);
            chart.ChartData.Add(cosine);
            return chart;
        }

        private static BarChart MakeBarChart(Rectangle bounds)
        {
            BarChart chart = new BarChart { Bounds = bounds, BackColor = Color.White, Text = "BarChart", MinValue = 0, MaxValue = 100, BarWidth = 25, LabelTickInterval = 50, MajorTickInterval = 25, MinorTickInterval = 5 };
            AddValues(chart.DataValues);
            return chart;
        }

        private static ColumnChart MakeColumnChart(Rectangle bounds)
        {
            ColumnChart chart = new ColumnChart { Bounds = bounds, BackColor = Color.White, Text = "ColumnChart", MinValue = 0, MaxValue = 100, BarWidth = 30, LabelTickInterval = 20, MajorTickInterval = 10, MinorTickInterval = 10 };
            AddValues(chart.DataValues);
            return chart;
        }

        /// <summary>
        /// Four values, one above the range and one below it, so both out-of-range arrows show.
        /// </summary>
        private static void AddValues(DataValueCollection values)
        {
            double[] data = { 30, 75, 130, -10 };
            Color[] colors = { Color.SteelBlue, Color.SeaGreen, Color.Firebrick, Color.Goldenrod };
            for (int i = 0; i < data.Length; i++)
            {
                DataValue value = new DataValue { Value = data[i], AxisLabel = "V" + (i + 1), Label = data[i].ToString(), IsValueShownAsLabel = false, BorderColor = Color.Black };
                value.FillColor.Color1 = colors[i];
                value.FillColor.Color4 = colors[i];
                values.Add(value);
            }
        }

        /// <summary>
        /// A three-key layout drawn here and stored in the keyboard's own layout format, then
        /// loaded by the control from that file.
        /// </summary>
        private static KeyboardControl MakeKeyboard(Rectangle bounds)
        {
            EvreRex.Keyboard.Keyboard layout = new EvreRex.Keyboard.Keyboard { Size = bounds.Size };
            layout.KeyboardBackground = new Bitmap(bounds.Width, bounds.Height);
            using (Graphics g = Graphics.FromImage(layout.KeyboardBackground))
                g.Clear(Color.FromArgb(60, 60, 60));
            string[] names = { "A", "B", "C" };
            for (int i = 0; i < names.Length; i++)
            {
                Key key = new Key { Name = names[i], Location = new Point(10 + i * 75, 40), Size = new Size(65, 60), MappedKey = Keys.A + i };
                key.NormalImage = new Bitmap(65, 60);
                using (Graphics g = Graphics.FromImage(key.NormalImage))
                using (Font font = new Font("Arial", 20, FontStyle.Bold))
                {
                    g.Clear(Color.Gainsboro);
                    g.DrawRectangle(Pens.Black, 0, 0, 64, 59);
                    g.DrawString(names[i], font, Brushes.Black, 20, 14);
                }
                layout.Keys.Add(key);
            }
            string path = Path.Combine(Path.GetTempPath(), "evrerex-example.bkd");
            new SharpSerializer(new SharpSerializerXmlSettings()).Serialize(layout, path);
            KeyboardControl keyboard = new KeyboardControl { Bounds = bounds };
            keyboard.BKDFile = path;
            return keyboard;
        }

        private static EvreRex.ToolBar.TabControl MakeTabControl(Rectangle bounds)
        {
            EvreRex.ToolBar.TabControl tabs = new EvreRex.ToolBar.TabControl { Bounds = bounds, BackColor = Color.Gray };
            string[] names = { "One", "Two", "Three" };
            foreach (string name in names)
            {
                EvreRex.ToolBar.TabPage page = new EvreRex.ToolBar.TabPage(name) { BackColor = Color.Beige };
                page.Controls.Add(new Label { Text = "TabControl page " + name, Location = new Point(10, 10), AutoSize = true });
                tabs.TabPages.Add(page);
            }
            return tabs;
        }
    }
}
