using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Helpers;
using Velledex.InPlant.InformationModel.Platform;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using Velledex.InPlant.Services.IPS.DORDANOR.Common;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Tasks;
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
            DordanorFolders.Package(_folders.Root, IpsPlatformFolder, "APP-1", "1.1");
            DordanorFolders.Package(_folders.Root, IpsPlatformFolder, "APP-2", "1.0");
            DordanorFolders.Package(_folders.Root, IpsPlatformFolder, "APP-3", "1.0");

            var response = CheckUpdates(DordanorRequestType.CheckUpdate, InstallBase(Installed("APP-1", "1.0"), Installed("APP-3", "2.0")));

            Assert.True(response.Header.IsComplete);
            Assert.Equal(new[] { "APP-1", "APP-2" }, Ids(response));
        }

        [Fact]
        public void AnUpdateCheckWithoutAContentListOffersEveryContentOfTheLocalRepository()
        {
            DordanorFolders.Package(_folders.Root, IpsPlatformFolder, "APP-1", "1.0");

            foreach (var requestType in new[] { DordanorRequestType.CheckUpdate, DordanorRequestType.Retry })
            {
                var installBase = InstallBase();
                installBase.Contents = null;

                Assert.Equal(new[] { "APP-1" }, Ids(CheckUpdates(requestType, installBase)));
            }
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
            DordanorFolders.Package(_folders.Root, IpsPlatformFolder, "APP-1", "1.0");
            DordanorFolders.Package(_folders.Root, Path.Combine(_folders.Folder("IpsContent"), "210187654321"), "APP-9", "1.0");
            RegistrationFile(_folders.Folder("IpsRegistrationFiles"), Serial);

            var response = CheckUpdates(DordanorRequestType.CheckLocalContents, InstallBase());

            Assert.Equal(new[] { "APP-1" }, Ids(response));
            Assert.Equal(IpsPlatformFolder, Path.GetDirectoryName(response.Payload.InstallBase.Contents[0].Location));
            Assert.Equal(new[] { Serial }, ((DordanorCheckUpdatesResponsePayload)response.Payload).RegistrationFile.Select(rf => rf.SystemAttributes.SerialNumber));
        }

        [Fact]
        public void PlatformEntitlementListsEveryContentOfTheSubSerialsPlatform()
        {
            DordanorFolders.Package(_folders.Root, IpsPlatformFolder, "APP-1", "1.0");
            DordanorFolders.Package(_folders.Root, IpsPlatformFolder, "FW-1", "2.0", ContentType.Firmware);
            var installBase = InstallBase();
            installBase.PlatformInformation.SerialNumber = Serial + "_S";

            var response = CheckUpdates(DordanorRequestType.CheckForPackageUpdateAndDownload, installBase);

            Assert.Equal(new[] { "APP-1", "FW-1" }, Ids(response));
            Assert.Equal(Serial, response.Payload.InstallBase.PlatformInformation.SerialNumber);
        }

        [Fact]
        public void AnImportThatCannotMoveItsContentFails()
        {
            var content = new Content { Id = "APP-1", Version = "1.0", Location = Path.Combine(_folders.Folder("new-packages"), "APP-1.cmspkg"), ContentTypeDetail = new ContentTypeDetail(ContentType.Application) };
            var tasks = new IGetContents[]
            {
                new InPlant.Services.IPS.DORDANOR.Disconnected.Tasks.ImportContents(new DordanorLogger()),
                new InPlant.Services.IPS.DORDANOR.CloudServices.Tasks.ImportContents(new DordanorLogger()),
                new InPlant.Services.IPS.DORDANOR.MockServices.Tasks.ImportContents(new DordanorLogger())
            };

            foreach (var task in tasks)
            {
                var response = task.ProcessTask(new DordanorGetContentRequestSpecifier
                {
                    Header = DordanorFolders.Header(DordanorRequestType.ImportContents),
                    Payload = new DordanorGetContentRequestPayload { InstallBase = InstallBase(content), RegistrationFile = new List<RegistrationFile>() }
                }, new DordanorUserContext(), CancellationToken.None, new Progress<DordanorRequestProgress>()).Result;

                Assert.False(response.Status.IsSuccessful, task.GetType().FullName);
            }
        }
    }
}
