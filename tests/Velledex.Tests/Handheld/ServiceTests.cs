using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using EvreRex.Keyboard;
using Velledex.Dragon.Device.pinvoke;
using Velledex.Dragon.Scheduler.Periodic;
using Velledex.Dragon.Scheduler.Periodic.Interface;
using Xunit;

namespace Velledex.Tests.Handheld
{
    /// <summary>
    /// The handheld libraries' services: keyboard layouts, scheduler timers and device data.
    /// </summary>
    public class ServiceTests : IDisposable
    {
        private readonly string _work = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public ServiceTests()
        {
            Directory.CreateDirectory(_work);
        }

        public void Dispose()
        {
            Directory.Delete(_work, true);
        }

        private static EvreRex.Keyboard.Keyboard Layout()
        {
            var layout = new EvreRex.Keyboard.Keyboard { Size = new Size(240, 80), KeyboardBackground = new Bitmap(240, 80) };
            string[] names = { "A", "B", "C" };
            for (int i = 0; i < names.Length; i++)
            {
                layout.Keys.Add(new Key
                {
                    Name = names[i], Location = new Point(10 + i * 75, 10), Size = new Size(65, 60),
                    MappedKey = Keys.A + i, NormalImage = new Bitmap(65, 60), SpecialKey = i == 2 ? SpecialKey.Shift : SpecialKey.None
                });
            }
            return layout;
        }

        [Fact]
        public void Keyboard_loads_a_stored_layout_in_either_format_and_keeps_each_keys_mapping()
        {
            var files = new Dictionary<string, SharpSerializer>
            {
                { "xml.bkd", new SharpSerializer(new SharpSerializerXmlSettings()) },
                { "bin.bkd", new SharpSerializer(new SharpSerializerBinarySettings(BinarySerializationMode.SizeOptimized)) }
            };
            foreach (var file in files)
            {
                string path = Path.Combine(_work, file.Key);
                file.Value.Serialize(Layout(), path);
                using (var keyboard = new KeyboardControl { Size = new Size(240, 80) })
                {
                    keyboard.BKDFile = path;
                    Assert.True(keyboard.SelectKeyByName("B"), file.Key);
                    Assert.Equal(Keys.B, keyboard.SelectedKey.MappedKey);
                    Assert.Equal(new Point(85, 10), keyboard.SelectedKey.Location);
                    Assert.True(keyboard.SelectKeyByName("C"));
                    Assert.Equal(SpecialKey.Shift, keyboard.SelectedKey.SpecialKey);
                    Assert.NotNull(keyboard.SelectedKey.NormalImage);
                }
            }
        }

        [Fact]
        public void Keyboard_arrow_navigation_wraps_around_a_circular_row()
        {
            string path = Path.Combine(_work, "nav.bkd");
            new SharpSerializer(new SharpSerializerXmlSettings()).Serialize(Layout(), path);
            using (var keyboard = new KeyboardControl { Size = new Size(240, 80) })
            {
                keyboard.BKDFile = path;
                Assert.True(keyboard.SelectKeyByName("B"));
                Assert.True(keyboard.MoveSelection(ArrowKey.Right));
                Assert.Equal("C", keyboard.SelectedKey.Name);
                Assert.True(keyboard.MoveSelection(ArrowKey.Right));
                Assert.Equal("A", keyboard.SelectedKey.Name);
                Assert.True(keyboard.MoveSelection(ArrowKey.Left));
                Assert.Equal("C", keyboard.SelectedKey.Name);
            }
        }

        [Fact]
        public void GlyphTimer_raises_elapsed_events_until_its_stop_time_then_a_last_one_with_no_time()
        {
            var times = new List<DateTime>();
            var last = new ManualResetEvent(false);
            using (var timer = new GlyphTimerTask())
            {
                timer.TimerElapsed += (sender, e) =>
                {
                    lock (times) times.Add(e.ElapsedTime);
                    if (e.ElapsedTime == new DateTime())
                        last.Set();
                };
                timer.Change(100);
                timer.Start(DateTime.Now);
                timer.StopAfter(TimeSpan.FromMilliseconds(600));
                Assert.True(last.WaitOne(5000), "the stop event came");
                Thread.Sleep(400);
                lock (times)
                {
                    Assert.True(times.Count >= 3, "ticks: " + times.Count);
                    Assert.Equal(new DateTime(), times.Last());
                    Assert.All(times.Take(times.Count - 1), t => Assert.NotEqual(new DateTime(), t));
                }
            }
        }

        [Fact]
        public void ProcessorInfo_pads_its_fields_for_the_native_side_and_reads_them_back()
        {
            var info = new ProcessorInfo("<ProcessorInfo><Clock>624</Clock><Name>PXA270  </Name><Vendor>Marvell</Vendor></ProcessorInfo>");
            Assert.Equal(624u, info.Clock);
            Assert.Equal("PXA270", info.Name);
            string xml = info.ToString();
            Assert.Contains("<Name>PXA270" + new string(' ', 34) + "</Name>", xml);
            var copy = new ProcessorInfo(xml);
            Assert.Equal("Marvell", copy.Vendor);
            Assert.Equal(624u, copy.Clock);
        }
    }
}
