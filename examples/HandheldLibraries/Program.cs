using System;
using System.IO;
using System.Threading;
using Calculator.Interface.Views;
using Calculator.UI.Presenters;
using Velledex.Dragon.Application.FieldCommunicator.DeviceConfigToc;
using Velledex.Dragon.Device.pinvoke;
using Velledex.Dragon.IO;
using Velledex.Dragon.Scheduler.Periodic;
using Velledex.Dragon.Security;

namespace HandheldLibraries
{
    /// <summary>
    /// Runs one library service with data made here: toc, scheduler, calculator, device,
    /// registry or security.
    /// </summary>
    internal static class Program
    {
        private class ConsoleView : IStandardCalculatorView
        {
            public string Title { get; set; }
        }

        private static int Main(string[] args)
        {
            switch (args.Length > 0 ? args[0] : string.Empty)
            {
                case "toc":
                    string dir = Path.Combine(Path.GetTempPath(), "handheld-toc");
                    var toc = new ConfigToc(dir, false);
                    toc.Add(new ConfigTocEntry { Name = "PT100", MfgIdNum = "38", DevTypeNum = "12", DevRev = "3", Protocol = "HART", Kind = ConfigKind.Device });
                    toc.Add(new ConfigTocEntry { Name = "Flow", MfgIdNum = "38", DevTypeNum = "40", DevRev = "1", Protocol = "HART" });
                    foreach (var entry in new ConfigToc(dir, false).Get(38, 12, 5, 7))
                        Console.WriteLine("TOC match for 38/12 rev 5: {0} (rev {1}, {2})", entry.Name, entry.DevRev, entry.Kind);
                    Console.WriteLine(File.ReadAllText(Path.Combine(dir, TocConstants.ConfigTocFile)));
                    return 0;
                case "scheduler":
                    using (var glyph = new GlyphTimerTask())
                    {
                        var done = new ManualResetEvent(false);
                        glyph.TimerElapsed += (s, e) =>
                        {
                            Console.WriteLine(e.ElapsedTime == new DateTime() ? "glyph stopped" : "glyph tick " + e.ElapsedTime.ToString("HH:mm:ss.fff"));
                            if (e.ElapsedTime == new DateTime())
                                done.Set();
                        };
                        glyph.Start(DateTime.Now);
                        glyph.StopAfter(TimeSpan.FromSeconds(1));
                        done.WaitOne(5000);
                    }
                    return 0;
                case "calculator":
                    var view = new ConsoleView();
                    new StandardCalculatorPresenter(view).Display();
                    Console.WriteLine("view title: {0}", view.Title);
                    return 0;
                case "device":
                    var info = new ProcessorInfo("<ProcessorInfo><Clock>624</Clock><Name>PXA270</Name><Vendor>Marvell</Vendor></ProcessorInfo>");
                    Console.WriteLine("{0} {1} MHz from {2}", info.Name, info.Clock, info.Vendor);
                    Console.WriteLine(info);
                    return 0;
                case "registry":
                    var runtime = new RuntimeRegistry(30000, 300000);
                    runtime.Register();
                    var read = new RuntimeRegistry();
                    read.Load();
                    Console.WriteLine("runtime heartbeat {0} ms, tombstone {1} ms", read.HeartbeatTimeout, read.TomestoneTimeout);
                    runtime.UnRegister();
                    return 0;
                case "security":
                    Console.WriteLine(new UserInfo(Guid.NewGuid(), "operator", "plant"));
                    Console.WriteLine(new Group(Guid.NewGuid(), "Technicians"));
                    Console.WriteLine(new Resource("calibration", "Calibration"));
                    return 0;
                default:
                    Console.WriteLine("usage: HandheldLibraries toc|scheduler|calculator|device|registry|security");
                    return 1;
            }
        }
    }
}
