using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;
using Velledex.InPlant.Services.IPS.CmsPackageSupport;
using Velledex.InPlant.Services.IPS.DdImportService;
using Velledex.InPlant.Services.IPS.PackageTranscriberService.Interface;
using Unity;
using Xunit;
using Protocol = Velledex.InPlant.Services.IPS.DdImportService.Models.Protocol;

namespace Velledex.Tests.Orchestrator
{
    /// <summary>
    /// The package services Upgrade Studio registers beside the orchestrator: the DD import's
    /// refusal and FDI reading (its packing runs in Upgrade Studio's DD import test) and the
    /// transcriber.
    /// </summary>
    [Collection("Orchestrator")]
    public class PackageServicesTests
    {
        private readonly OrchestratorFixture _fixture;

        public PackageServicesTests(OrchestratorFixture fixture)
        {
            _fixture = fixture;
            _fixture.Clear();
        }

        private InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.CmsPackageBase Read(string package)
        {
            return new Reader().ReadCmsPackage(Path.GetDirectoryName(package), Path.GetFileName(package), _fixture.Folder("readTemp"));
        }

        private List<string> DeviceFiles(params string[] names)
        {
            var folder = Path.Combine(_fixture.Folder("dd"), "HART", "000026", "0001");
            Directory.CreateDirectory(folder);
            return names.Select(name =>
            {
                var file = Path.Combine(folder, name);
                File.WriteAllText(file, "description " + name);
                return file;
            }).ToList();
        }

        [Fact]
        public void DdImportRefusesAnIncompleteSetOfFiles()
        {
            var ddImport = _fixture.Container.Resolve<IDdImportService>();
            var deviceInfo = ddImport.GetDeviceInfo(DeviceFiles("0102.fm8"));
            deviceInfo.DeviceName = "Flow meter";
            var output = _fixture.Folder("output");

            var status = ddImport.ImportDd(deviceInfo, output, null);

            Assert.False(status.IsSuccessful);
            Assert.Equal("23502", ((System.Exception)status.StatusData).Message);
            Assert.Empty(Directory.GetFiles(output));
        }

        /// <summary>
        /// The DD import screen's FDI browsing (DdImportViewModel.BrowseFdi), through the
        /// IpsDdImportService that Upgrade Studio's Bootstrapper registers over the DD import as
        /// IPlatformDdImportService.
        /// </summary>
        [Fact]
        public void AnFdiPackageGivesTheDeviceAndItsExtractedFiles()
        {
            var fdi = Path.Combine(_fixture.Folder("fdi"), "device.fdix");
            using (var zip = ZipFile.Open(fdi, ZipArchiveMode.Create))
            {
                using (var writer = new StreamWriter(zip.CreateEntry("Catalog.xml").Open()))
                {
                    writer.Write("<Catalog><Manufacturer>0x001A2B</Manufacturer><DeviceModel>0x0007</DeviceModel>" +
                                 "<Name><value>Level gauge</value></Name><CommunicationProfile>foundation_h1</CommunicationProfile></Catalog>");
                }

                zip.CreateEntry("EDD/0203.ffo").Open().Close();
                zip.CreateEntry("EDD/0203.sym").Open().Close();
                zip.CreateEntry("Attachments/020301.cff").Open().Close();
            }

            var result = _fixture.Container.Resolve<IPlatformDdImportService>().GetInfoFromFdi(fdi);

            Assert.True(result.RequestState == ServiceRequestState.Completed, result.ResultContainer?.ToString());
            var deviceInfo = (DeviceInfo)result.ResultContainer;
            Assert.Equal(new[] { "001A2B", "Fieldbus Works", "0007", "Level gauge", "02", "03", Protocol.FF },
                new[] { deviceInfo.ManufacturerId, deviceInfo.ManufacturerName, deviceInfo.DeviceType, deviceInfo.DeviceName, deviceInfo.DeviceRevision, deviceInfo.DdRevision, deviceInfo.Protocol });
            Assert.Equal(new[] { "0203.ffo", "0203.sym", "020301.cff" }, deviceInfo.DdFiles.Select(Path.GetFileName));
            Assert.True(deviceInfo.DdFiles.All(File.Exists));
        }

        [Fact]
        public void TranscriberRevisesACmsPackageIntoTheOutputFolder()
        {
            var package = _fixture.Package(_fixture.Folder("delivery"), "APP-1", "1.0");
            var output = _fixture.Folder("revised");

            var revised = _fixture.Container.Resolve<ITranscriberService>().Revise(package, output);

            Assert.Equal(output, Path.GetDirectoryName(revised));
            Assert.Equal("APP-1", Read(revised).Contents.Single().Id);
        }
    }
}
