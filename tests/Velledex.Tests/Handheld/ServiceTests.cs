using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Calculator.Interface.Views;
using Calculator.UI.Models;
using Calculator.UI.Presenters;
using EvreRex.Keyboard;
using Velledex.Dragon.Application.FieldCommunicator.DeviceConfigToc;
using Velledex.Dragon.Device.pinvoke;
using Velledex.Dragon.Scheduler.Periodic;
using Velledex.Dragon.Scheduler.Periodic.Interface;
using Xunit;

namespace Velledex.Tests.Handheld
{
    /// <summary>
    /// The handheld libraries' services: keyboard layouts, scheduler timers, the config TOC,
    /// device data and the calculator presenters.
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
                { "bin.bkd", new SharpSerializer(new SharpSerializerBinarySettings(BinarySerializationMode.SizeOptimized)) },
                { "burst.bkd", new SharpSerializer(new SharpSerializerBinarySettings(BinarySerializationMode.Burst)) }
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
        public void Keyboard_virtual_key_codes_match_the_windows_key_codes()
        {
            Assert.Equal((byte)Keys.ShiftKey, (byte)VirtualKeyMappings.Shift);
            Assert.Equal((byte)Keys.ControlKey, (byte)VirtualKeyMappings.Control);
            Assert.Equal((byte)Keys.Menu, (byte)VirtualKeyMappings.Alt);
            Assert.Equal((byte)Keys.F1, (byte)VirtualKeyMappings.F1);
            Assert.Equal((byte)Keys.F12, (byte)VirtualKeyMappings.F12);
            Assert.Equal((byte)Keys.OemPeriod, (byte)VirtualKeyMappings.OemPeriod);
            Assert.Equal((byte)Keys.OemQuestion, (byte)VirtualKeyMappings.OemQuestion);
            Assert.Equal((byte)Keys.OemPipe, (byte)VirtualKeyMappings.OemSlash);
            Assert.Equal((byte)Keys.Oemtilde, (byte)VirtualKeyMappings.Oem3);
            Assert.Equal((byte)Keys.Divide, (byte)VirtualKeyMappings.Divide);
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

        private ConfigTocEntry Entry(string name, string rev)
        {
            return new ConfigTocEntry { Name = name, MfgId = "Velledex", MfgIdNum = "38", DevType = "Gauge", DevTypeNum = "12", DevRev = rev, Protocol = "HART", ProtocolRev = "7", Kind = ConfigKind.Device };
        }

        [Fact]
        public void ConfigToc_writes_entries_to_its_file_and_reads_them_back_filtered_by_device_and_revision()
        {
            var toc = new ConfigToc(_work, false);
            Assert.True(toc.Add(Entry("old", "2")));
            Assert.True(toc.Add(Entry("new", "5")));
            Assert.True(toc.Add(Entry("new", "4")), "same name replaces");

            var reread = new ConfigToc(_work, false);
            Assert.Equal(2, reread.Get().Count);
            Assert.Equal("4", reread.Get("NEW").DevRev);
            Assert.Equal(ConfigKind.Device, reread.Get("old").Kind);
            Assert.Equal(2, reread.Get("38", "12").Count);
            Assert.Empty(reread.Get("38", "13"));
            Assert.Equal(new[] { "old" }, reread.Get(38, 12, 3, 6).Select(e => e.Name).ToArray());

            Assert.True(reread.Delete("old"));
            Assert.False(reread.Delete("old"));
            Assert.Single(new ConfigToc(_work, false).Get());
        }

        [Fact]
        public void ConfigToc_sync_drops_entries_whose_config_file_is_gone()
        {
            var toc = new ConfigToc(_work, false);
            toc.Add(Entry("kept", "1"));
            toc.Add(Entry("gone", "1"));
            File.WriteAllText(Path.Combine(_work, "kept.xml"), "<DataSource/>");
            Assert.Equal(new[] { "kept" }, new ConfigToc(_work, true).Get().Select(e => e.Name).ToArray());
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

        private class View : IStandardCalculatorView, IProgrammerCalculatorView
        {
            public string Title { get; set; }
        }

        [Fact]
        public void Calculator_presenters_title_their_view_and_fill_the_model_on_display()
        {
            var view = new View();
            var model = new ProgrammerCalculatorModel();
            var presenter = new ProgrammerCalculatorPresenter(view, model);
            Assert.Equal("Programmer Calculator", view.Title);
            Assert.Null(model.DisplayText);
            presenter.Display();
            Assert.Equal("0", model.DisplayText);
            Assert.Equal(10, model.Radix);
            new StandardCalculatorPresenter(view);
            Assert.Equal("Standard Calculator", view.Title);
        }
    }
}
