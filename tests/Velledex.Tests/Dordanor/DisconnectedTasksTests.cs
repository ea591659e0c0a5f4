using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dordanor.License.Business;
using Dordanor.License.Entities;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Helpers;
using Velledex.InPlant.InformationModel.Platform;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
using Xunit;
using Content = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.Content;

namespace Velledex.Tests.Dordanor
{
    /// <summary>
    /// Requests without a signed-in user go to the disconnected tasks, which work on the local
    /// repositories.
    /// </summary>
    public class DisconnectedTasksTests : IDisposable
    {
        private const string Serial = "210112345678";
        private readonly DordanorFolders _folders = new DordanorFolders();

        public void Dispose()
        {
            _folders.Dispose();
        }

        private string IpsPlatformFolder => Path.Combine(_folders.Folder("IpsContent"), Serial);

        private static Content Installed(string id, string version)
        {
            return new Content { Id = id, Version = version, ContentTypeDetail = new ContentTypeDetail(ContentType.Application) };
        }

        private static RegistrationInformation InstallBase(params Content[] contents)
        {
            return new RegistrationInformation
            {
                PlatformInformation = new PlatformInformation { SerialNumber = Serial },
                Contents = contents.ToList()
            };
        }

        private static DordanorResponse CheckUpdates(DordanorRequestType requestType, RegistrationInformation installBase, string contentSource = null)
        {
            return DordanorFolders.Send(new DordanorCheckUpdatesRequestSpecifier
            {
                Header = DordanorFolders.Header(requestType),
                Payload = new DordanorCheckUpdatesRequestPayload { InstallBase = installBase, ContentSourceLocation = contentSource }
            });
        }

        private static List<string> Ids(DordanorResponse response)
        {
            Assert.True(response.Status.IsSuccessful, response.Status.StatusData as string);
            return response.Payload.InstallBase.Contents.Select(c => c.Id).OrderBy(i => i).ToList();
        }

        private RegistrationFile RegistrationFile(string folder, string serial)
        {
            var rf = new RegistrationFile
            {
                SystemId = serial,
                SystemAttributes = new SystemAttribute { SerialNumber = serial, PlatformType = "TREX" },
                Software = new Software { Applications = new List<Application>() }
            };
            Directory.CreateDirectory(folder);
            rf.Location = Path.Combine(folder, serial + ".xml");
            rf.ConvertObjectToXmlAndSaveToFile(rf.Location);
            return rf;
        }

        [Fact]
        public void CheckUpdatesListsTheNewerAndTheNewContentsOfTheLocalRepository()
        {
            _folders.Package(IpsPlatformFolder, "APP-1", "1.1");
            _folders.Package(IpsPlatformFolder, "APP-2", "1.0");
            _folders.Package(IpsPlatformFolder, "APP-3", "1.0");

            var response = CheckUpdates(DordanorRequestType.CheckUpdate, InstallBase(Installed("APP-1", "1.0"), Installed("APP-3", "2.0")));

            Assert.True(response.Header.IsComplete);
            Assert.Equal(new[] { "APP-1", "APP-2" }, Ids(response));
        }

        [Fact]
        public void CheckUpdatesRefusesAPlatformWithoutAValidSerialNumber()
        {
            var installBase = InstallBase(Installed("APP-1", "1.0"));
            installBase.PlatformInformation.SerialNumber = "../other";

            var response = CheckUpdates(DordanorRequestType.CheckUpdate, installBase);

            Assert.False(response.Status.IsSuccessful);
            Assert.Contains("[IPS-DORDANOR:20325]", response.Status.StatusData.ToString());
        }

        [Fact]
        public void LocalContentsListThePlatformsPackagesAndRegistrationFiles()
        {
            _folders.Package(IpsPlatformFolder, "APP-1", "1.0");
            _folders.Package(Path.Combine(_folders.Folder("IpsContent"), "210187654321"), "APP-9", "1.0");
            RegistrationFile(_folders.Folder("IpsRegistrationFiles"), Serial);

            var response = CheckUpdates(DordanorRequestType.CheckLocalContents, InstallBase());

            Assert.Equal(new[] { "APP-1" }, Ids(response));
            Assert.Equal(IpsPlatformFolder, Path.GetDirectoryName(response.Payload.InstallBase.Contents[0].Location));
            Assert.Equal(new[] { Serial }, ((DordanorCheckUpdatesResponsePayload)response.Payload).RegistrationFile.Select(rf => rf.SystemAttributes.SerialNumber));
        }

        [Fact]
        public void PlatformEntitlementListsEveryContentOfTheSubSerialsPlatform()
        {
            _folders.Package(IpsPlatformFolder, "APP-1", "1.0");
            _folders.Package(IpsPlatformFolder, "FW-1", "2.0", ContentType.Firmware);
            var installBase = InstallBase();
            installBase.PlatformInformation.SerialNumber = Serial + "_S";

            var response = CheckUpdates(DordanorRequestType.CheckForPackageUpdateAndDownload, installBase);

            Assert.Equal(new[] { "APP-1", "FW-1" }, Ids(response));
            Assert.Equal(Serial, response.Payload.InstallBase.PlatformInformation.SerialNumber);
        }

        [Fact]
        public void PcUpdatesListTheContentsThePcLacksOrHasInAnOlderVersion()
        {
            _folders.Package(IpsPlatformFolder, "PC-1", "1.1");
            _folders.Package(IpsPlatformFolder, "PC-2", "1.0");
            _folders.Package(IpsPlatformFolder, "PC-3", "1.0");

            var response = CheckUpdates(DordanorRequestType.ContentsUpdateCheck, InstallBase(Installed("PC-1", "1.0"), Installed("PC-3", "1.0")));

            Assert.Equal(new[] { "PC-1", "PC-2" }, Ids(response));
            Assert.Equal("PC", response.Payload.InstallBase.PlatformInformation.PlatformType);
        }

        [Fact]
        public void GetContentsMovesThePackagesFromTheDordanorRepositoryToTheIpsRepository()
        {
            var package = _folders.Package(Path.Combine(_folders.Folder("DordanorContent"), Serial), "APP-1", "1.0");

            var response = DordanorFolders.Send(new DordanorGetContentRequestSpecifier
            {
                Header = DordanorFolders.Header(DordanorRequestType.GetContent),
                Payload = new DordanorGetContentRequestPayload
                {
                    InstallBase = InstallBase(new Content { Id = "APP-1", Version = "1.0", Location = package, ContentTypeDetail = new ContentTypeDetail(ContentType.Application) })
                }
            });

            var stored = Path.Combine(IpsPlatformFolder, Path.GetFileName(package));
            Assert.Equal(new[] { "APP-1" }, Ids(response));
            Assert.Equal(stored, response.Payload.InstallBase.Contents[0].Location);
            Assert.True(File.Exists(stored));
        }

        [Fact]
        public void ImportTakesThePackagesOfValidPlatformFoldersAndTheRegistrationFiles()
        {
            var medium = _folders.Folder("medium");
            var package = _folders.Package(Path.Combine(medium, Serial), "APP-1", "1.0");
            var stray = _folders.Package(Path.Combine(medium, "not a serial"), "APP-2", "1.0");
            var rf = RegistrationFile(Path.Combine(medium, Serial), Serial);

            var response = DordanorFolders.Send(new DordanorGetContentRequestSpecifier
            {
                Header = DordanorFolders.Header(DordanorRequestType.Package),
                Payload = new DordanorGetContentRequestPayload
                {
                    InstallBase = new RegistrationInformation
                    {
                        PlatformInformation = new PlatformInformation { SerialNumber = string.Empty },
                        Contents = new List<Content>
                        {
                            new Content { Id = "APP-1", Location = package, ContentTypeDetail = new ContentTypeDetail(ContentType.Application) },
                            new Content { Id = "APP-2", Location = stray, ContentTypeDetail = new ContentTypeDetail(ContentType.Application) }
                        }
                    },
                    RegistrationFile = new List<RegistrationFile> { rf },
                    TargetLocation = medium
                }
            });

            Assert.Equal(new[] { "APP-1" }, Ids(response));
            Assert.True(File.Exists(Path.Combine(IpsPlatformFolder, Path.GetFileName(package))));
            Assert.False(Directory.Exists(Path.Combine(_folders.Folder("IpsContent"), "not a serial")));
            Assert.True(File.Exists(Path.Combine(_folders.Folder("IpsRegistrationFiles"), Serial + ".xml")));
            Assert.Single(new DordanorContentRepo().GetAllRfs(Serial).Result);
        }

        [Fact]
        public void ExportCopiesThePackagesAndRegistrationFilesIntoPlatformFoldersOfTheTarget()
        {
            var package = _folders.Package(IpsPlatformFolder, "APP-1", "1.0");
            var rf = RegistrationFile(Path.Combine(_folders.Folder("IpsRegistrationFiles"), Serial), Serial);
            var target = _folders.Folder("export");

            var response = DordanorFolders.Send(new DordanorGetContentRequestSpecifier
            {
                Header = DordanorFolders.Header(DordanorRequestType.GetAssetRequest),
                Payload = new DordanorGetContentRequestPayload
                {
                    InstallBase = InstallBase(new Content { Id = "APP-1", Location = package, ContentTypeDetail = new ContentTypeDetail(ContentType.Application) }),
                    RegistrationFile = new List<RegistrationFile> { rf },
                    TargetLocation = target
                }
            });

            Assert.Equal(new[] { "APP-1" }, Ids(response));
            Assert.True(File.Exists(Path.Combine(target, Serial, Path.GetFileName(package))));
            Assert.True(File.Exists(Path.Combine(target, Serial, Serial + ".xml")));
            Assert.True(File.Exists(package));
        }

        private static DordanorResponse ActivateOffline(string key)
        {
            return DordanorFolders.Send(new DordanorActivatePlatformRequestSpecifier
            {
                Header = DordanorFolders.Header(DordanorRequestType.ActivatePlatformRequest),
                Payload = new DordanorActivatePlatformRequestPayload
                {
                    InstallBase = InstallBase(new Content { Description = key, ContentTypeDetail = new ContentTypeDetail(ContentType.RFActive) })
                }
            });
        }

        private static string ActivationKey(string serial)
        {
            return LicenseKey.GenerateKey(new LicenseParts
            {
                SerialNumber = serial, AppId = Helper.ActivationDefaultAppId, StartDate = new DateTime(2026, 1, 5), DurationDays = 365
            });
        }

        [Fact]
        public void OfflineActivationPacksAKeyGivenForThePlatform()
        {
            var response = ActivateOffline(ActivationKey(Serial));

            Assert.True(response.Status.IsSuccessful, response.Status.StatusData as string);
            var package = response.Payload.InstallBase.Contents.Single().Location;
            Assert.Equal(Path.Combine(_folders.Folder("DordanorContent"), Serial), Path.GetDirectoryName(package));
            Assert.EndsWith(".cmspkg", package);
            Assert.True(File.Exists(package));
        }

        [Fact]
        public void OfflineActivationRefusesAKeyGivenForAnotherPlatform()
        {
            var response = ActivateOffline(ActivationKey("210187654321"));

            Assert.False(response.Status.IsSuccessful);
            Assert.Contains("[IPS-DORDANOR:20323]", response.Status.StatusData.ToString());
            Assert.Empty(Directory.GetFiles(_folders.Folder("DordanorContent"), "*.cmspkg", SearchOption.AllDirectories));
        }
    }
}
