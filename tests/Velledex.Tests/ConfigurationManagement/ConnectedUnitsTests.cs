using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ConfigurationManagementApp.BaseClasses;
using ConfigurationManagementApp.Interfaces;
using Velledex.Dragon.Utility.Log;
using Velledex.PlatformComm.Infrastructure.Connectivity.Connections;
using Velledex.PlatformComm.Infrastructure.Connectivity.Platforms;
using Velledex.PlatformComm.Interfaces.Enrollment;
using Velledex.PlatformComm.Interfaces.LargeDataTransfer;
using Velledex.PlatformComm.Interfaces.Requests;
using Xunit;
using Platform = Velledex.PlatformComm.Interfaces.Enrollment.Platform;

namespace Velledex.Tests.ConfigurationManagement
{
    /// <summary>
    /// Finding the connected units (018): CommManager over the platforms PlatformComm reports, and
    /// DevicePlatform's check that the selected unit is still there. No PlatformComm host runs
    /// here, so the platform list is handed in as the host's enrollment would report it.
    /// </summary>
    public class ConnectedUnitsTests : IDisposable
    {
        private readonly string _appData = Path.Combine(Path.GetTempPath(), "cma-units-" + Guid.NewGuid().ToString("N"));
        private readonly string _previousAppData = Environment.GetEnvironmentVariable("LOCALAPPDATA");

        public ConnectedUnitsTests()
        {
            // The repository folder, where the unit's TOC copy is kept, is under LOCALAPPDATA.
            Environment.SetEnvironmentVariable("LOCALAPPDATA", _appData);
            Directory.CreateDirectory(Path.Combine(_appData, "Velledex", "ConfigurationManagement"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("LOCALAPPDATA", _previousAppData);
            Directory.Delete(_appData, true);
        }

        private class ReportedPlatforms : IConnectedPlatforms
        {
            public List<Platform> Platforms = new List<Platform>();

            public event EventHandler<EventArgs> ConnectedPlatformsListChanged;

            public IEnumerable<Platform> GetConnectedPlatforms()
            {
                return Platforms.ToList();
            }

            public void Report(params Platform[] platforms)
            {
                Platforms = platforms.ToList();
                ConnectedPlatformsListChanged(this, EventArgs.Empty);
            }
        }

        private class FailingTransfers : ILargeDataTransfer
        {
            public IAsyncOperation BeginTransfer(RequestSpecifier<TransferTopicData> specifier, AsyncOperationCallback callback, object state)
            {
                return null;
            }

            public LargeDataTransferResult EndTransfer(IAsyncOperation asyncResult)
            {
                return new LargeDataTransferResult(LargeDataTransferState.Cancelled, new Status(false));
            }

            public void Pause(IAsyncOperation asyncResult) { }

            public void Resume(IAsyncOperation asyncResult) { }

            public void Cancel(IAsyncOperation asyncResult) { }
        }

        private static Platform Unit(string id, PlatformType type, params ConnectionType[] connections)
        {
            return new Platform(new PlatformId(id), connections, type);
        }

        [Fact]
        public void OnlyUnitsReachableOverALinkAreListedAndChangesAreReported()
        {
            var staleToc = Path.Combine(_appData, "Velledex", "ConfigurationManagement", "ConfigToc.xml");
            File.WriteAllText(staleToc, "<ConfigTOC />");
            var reported = new ReportedPlatforms();
            reported.Platforms.AddRange(new[]
            {
                Unit("T2", PlatformType.NetworkDevice, ConnectionType.Usb),
                Unit("PC", PlatformType.Pc, ConnectionType.Usb),
                Unit("Host", PlatformType.NetworkDevice, ConnectionType.Local_MMF),
                Unit("Unset", PlatformType.NetworkDevice, ConnectionType.None, ConnectionType.Usb),
                Unit("Offline", PlatformType.NetworkDevice),
                Unit("T1", PlatformType.NetworkDevice, ConnectionType.TcpWiFi, ConnectionType.Local_MMF),
            });
            var assembly = typeof(FileManager).Assembly;
            var comm = (ICommManager)Activator.CreateInstance(assembly.GetType("ConfigurationManagementApp.BaseClasses.CommManager"),
                reported, null, null, LogManager.Logger);
            var device = (IDevicePlatform)Activator.CreateInstance(assembly.GetType("ConfigurationManagementApp.BaseClasses.DevicePlatform"), comm);

            var changes = new List<ConnectedPlatformsListChangedEventArgs>();
            var changed = new AutoResetEvent(false);
            comm.ConnectedPlatformsListChanged += (sender, e) => { changes.Add(e); changed.Set(); };
            // The constructor's first scan runs on a thread of its own: it ends before the reports.
            changed.WaitOne(1000);
            changes.Clear();

            Assert.False(File.Exists(staleToc));
            Assert.Equal(new[] { "T1", "T2" }, comm.GetAllConnectedDevices());

            device.ConnectDevice("T2");
            Assert.True(device.IsDeviceConnected());
            device.ConnectDevice("t2");
            Assert.False(device.IsDeviceConnected());

            var t1 = Unit("T1", PlatformType.NetworkDevice, ConnectionType.TcpWiFi, ConnectionType.Local_MMF);
            reported.Report(t1);
            Assert.True(changed.WaitOne(5000));
            reported.Report(t1, Unit("T3", PlatformType.NetworkDevice, ConnectionType.Usb));
            Assert.True(changed.WaitOne(5000));

            Assert.Equal(new[] { "T1" }, changes[0].AvailableDevices);
            Assert.False(changes[0].NewDevicesAdded);
            Assert.Equal(new[] { "T1", "T3" }, changes[1].AvailableDevices);
            Assert.True(changes[1].NewDevicesAdded);
        }

        /// <summary>
        /// Adding a configuration tells the caller when the unit's updated TOC did not reach it.
        /// </summary>
        [Fact]
        public void AddingAConfigurationReportsATocThatDidNotReachTheUnit()
        {
            var comm = (ICommManager)Activator.CreateInstance(typeof(FileManager).Assembly.GetType("ConfigurationManagementApp.BaseClasses.CommManager"),
                new ReportedPlatforms(), null, new FailingTransfers(), LogManager.Logger);

            Assert.False(comm.UpdateTocForAdd("T1", ConfigTocTests.Entry("Pump1"), null));
        }
    }
}
