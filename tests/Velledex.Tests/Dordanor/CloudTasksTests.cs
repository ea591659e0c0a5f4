using System;
using System.Threading;
using Velledex.InPlant.Common.Configurations;
using Velledex.InPlant.InformationModel.Platform;
using Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Proxy.VelledexCloudServices;
using Velledex.InPlant.Services.IPS.DORDANOR.CloudServices.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.Common;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Xunit;

namespace Velledex.Tests.Dordanor
{
    /// <summary>
    /// The cloud tasks built with only a logger send their request to the service, here the
    /// DORDANOR stand-in, which refuses it.
    /// </summary>
    public class CloudTasksTests : IDisposable
    {
        private readonly DordanorFolders _folders = new DordanorFolders();
        private DordanorService.DordanorServiceHost _service;

        public CloudTasksTests()
        {
            // Opened on a thread of its own: under Mono, opening a service host leaves an ambient
            // transaction on the opening thread, which the SQLite connections of later tests on
            // that thread would then find.
            var opening = new Thread(() => _service = new DordanorService.DordanorServiceHost(new Uri(new AppConfigSettings(Configuration.Dordanor).GetValue("DordanorServiceEndpoint"))));
            opening.Start();
            opening.Join();
        }

        public void Dispose()
        {
            _service.Dispose();
            _folders.Dispose();
        }

        private static RegistrationInformation InstallBase()
        {
            return new RegistrationInformation { PlatformInformation = new PlatformInformation { SerialNumber = "210112345678" } };
        }

        [Fact]
        public void TasksBuiltWithALoggerAskTheService()
        {
            var components = new GetDefaultComponents(new DordanorLogger()).ProcessTask(new DordanorGetDefaultComponentsRequestSpecifier
            {
                Header = DordanorFolders.Header(DordanorRequestType.GetDefaultComponents),
                Payload = new DordanorGetDefaultComponentsRequestPayload { InstallBase = InstallBase() }
            }, new DordanorUserContext(), CancellationToken.None, new Progress<DordanorRequestProgress>()).Result;
            var signIn = new AuthenticateDordanorUser(new DordanorLogger()).ProcessTask(new DordanorAuthenticateUserRequestSpecifier
            {
                Header = DordanorFolders.Header(DordanorRequestType.AuthenticateUserCredentials),
                Payload = new DordanorAuthenticateUserRequestPayload { InstallBase = InstallBase() }
            }, new DordanorUserContext(), CancellationToken.None, new Progress<DordanorRequestProgress>()).Result;
            var download = new DownloadContent(new DordanorLogger()).Download(new FileRequest { SerialNumber = "210112345678", ApplicationName = "APP-1.cmspkg", ContentType = ContentType.Application },
                new RequestSystemInformation(), null, null, new Progress<DordanorRequestProgress>());

            Assert.Contains("20318", Convert.ToString(components.Status.StatusData));
            Assert.Contains("20317", Convert.ToString(signIn.Status.StatusData));
            // The service's refusal carries no download link, so the download fails as such.
            Assert.Contains("20320", Assert.Throws<AggregateException>(() => download.Wait()).InnerException.Message);
        }
    }
}
