using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System.IO;
using System.Net;
using Unity;
using Velledex.InPlant.InformationModel.Platform;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.Service;
using Xunit;

namespace Velledex.Tests.Dordanor
{
    /// <summary>
    /// Requests with a user name go to the DORDANOR web service, here its stand-in on this machine,
    /// which refuses them.
    /// </summary>
    public class CloudServiceTests : IDisposable
    {
        private readonly DordanorFolders _folders = new DordanorFolders();

        public void Dispose()
        {
            _folders.Dispose();
        }

        /// <summary>
        /// Starts the stand-in in its own process at the run's endpoint, once it answers.
        /// </summary>
        private IDisposable StandIn()
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DordanorService.exe");
            var onMono = Type.GetType("Mono.Runtime") != null;
            var process = Process.Start(new ProcessStartInfo(onMono ? "mono" : exe, (onMono ? "\"" + exe + "\" " : string.Empty) + _folders.Endpoint)
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
            });
            for (var i = 0; i < 100; i++)
            {
                try
                {
                    new WebClient().DownloadString(_folders.Endpoint);
                    break;
                }
                catch (WebException)
                {
                    Thread.Sleep(200);
                }
            }

            return new StandInProcess(process);
        }

        private sealed class StandInProcess : IDisposable
        {
            private readonly Process _process;

            public StandInProcess(Process process)
            {
                _process = process;
            }

            public void Dispose()
            {
                _process.Kill();
                _process.WaitForExit();
                _process.Dispose();
            }
        }

        [Fact]
        public void RefusedSignInIsReportedWithTheServicesReason()
        {
            using (StandIn())
            {
                var status = new DordanorUserAuthentication().IsValidEndUser("field.engineer", "not-a-password").Result;

                Assert.False(status.IsSuccessful);
                Assert.Contains("[IPS-DORDANOR:20317] Invalid Trex Online Email Address or Password.", status.StatusData.ToString());
            }
        }

        [Fact]
        public void RefusedOnlineActivationIsReportedWithTheServicesReason()
        {
            using (StandIn())
            {
                var response = DordanorFolders.Send(new DordanorActivatePlatformRequestSpecifier
                {
                    Header = DordanorFolders.Header(DordanorRequestType.Synchronous, "field.engineer"),
                    Payload = new DordanorActivatePlatformRequestPayload
                    {
                        InstallBase = new RegistrationInformation
                        {
                            PlatformInformation = new PlatformInformation { SerialNumber = "210112345678" },
                            Contents = new List<Content> { new Content { ContentTypeDetail = new ContentTypeDetail(ContentType.RFActive) } }
                        }
                    }
                });

                Assert.False(response.Status.IsSuccessful);
                Assert.Contains("[IPS-DORDANOR:20318]", response.Status.StatusData.ToString());
                Assert.True(response.Header.IsComplete);
            }
        }

        [Fact]
        public void ConnectivityCheckTellsAReachableServiceFromAnUnreachableOne()
        {
            var connectivity = new DordanorConnectivity(new UnityContainer());
            using (StandIn())
            {
                Assert.Equal(DordanorConnectivity.ServiceConnectionState.Connected, connectivity.TryConnectToDORDANOR().Result);
            }

            Assert.Equal(DordanorConnectivity.ServiceConnectionState.NoConnectionToDordanor, connectivity.TryConnectToDORDANOR().Result);
        }
    }
}
