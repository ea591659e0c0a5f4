using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Velledex.InPlant.Common.Configurations;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Helpers;
using Velledex.InPlant.Services.IPS.Orchestrator.Interfaces;
using Velledex.InPlant.Services.IPS.OrchestratorManager.Interfaces;
using Unity;
using Velledex.Dragon.Utility.Settings;
using Velledex.Tests.Dordanor;
using Xunit;

namespace Velledex.Tests.Orchestrator
{
    [CollectionDefinition("Orchestrator")]
    public class OrchestratorCollection : ICollectionFixture<OrchestratorFixture>
    {
    }

    /// <summary>
    /// The orchestrator as Upgrade Studio's mock setup joins it (MockConnectionService, the file
    /// enrollment and platform services, the DORDANOR request sender, which works disconnected
    /// without a signed-in user), over configuration and folders in one temp folder. The
    /// orchestrator reads its repository settings once, so every orchestrator test shares them.
    /// </summary>
    public sealed class OrchestratorFixture : IDisposable
    {
        public const string PlatformId = "Trex12345678";
        public const string Serial = "210112345678";

        private readonly string _user = Configuration.User;
        private readonly string _dordanor = Configuration.Dordanor;
        private readonly string _application = Configuration.Application;
        private const string UpgradeServiceId = "8EF8AA7D-07FA-45AD-ADA4-62341F0D1AA7";
        private const string IncomingFolder = "IncomingFolder";
        private readonly bool _incomingFolderWritten;

        /// <summary>
        /// The repositories of User.config, which the installed program has.
        /// </summary>
        private static readonly string[] Repositories =
        {
            "Platforms", "Incoming", "Enrolled", "IpsContent", "IpsRegistrationFiles", "Transcribed", "DordanorContent",
            "DordanorInstallBase", "DordanorProducts", "Users", "Tables"
        };

        public OrchestratorFixture()
        {
            Root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Root);
            DordanorFolders.WriteConfiguration(Root, "User.config",
                "PlatformRegistrationFileRepository", Folder("Platforms"),
                "PlatformIncomingRepository", Folder("Incoming"),
                "EnrolledPlatformRepository", Folder("Enrolled"),
                "IpsContentRepository", Folder("IpsContent"),
                "IpsRegistrationFileRepository", Folder("IpsRegistrationFiles"),
                "IpsTranscribedPackagesRepository", Folder("Transcribed") + Path.DirectorySeparatorChar,
                "DordanorLocalContentRepository", Folder("DordanorContent"),
                "DordanorInstallBaseRepository", Folder("DordanorInstallBase"),
                "DordanorProductRepository", Folder("DordanorProducts"),
                "UsersRepository", Folder("Users"),
                "DictionaryExtensions", ".DCT",
                "ManufacturerIdTable", Path.Combine(Folder("Tables"), "ManufacturerIDTable.xml"));
            // Nothing listens on the endpoint: a request of a signed-in user would find DORDANOR
            // unreachable.
            DordanorFolders.WriteConfiguration(Root, "Dordanor.config", "DordanorServiceEndpoint", "http://127.0.0.1:9/DordanorService", "DordanorDefaultTimeout", "5");
            DordanorFolders.WriteConfiguration(Root, "Application.config", "InstallBaseRequestTimeout", "20000", "DefaultLanguage", "en-US");
            Configuration.User = Path.Combine(Root, "User.config");
            Configuration.Dordanor = Path.Combine(Root, "Dordanor.config");
            Configuration.Application = Path.Combine(Root, "Application.config");
            File.WriteAllText(Path.Combine(Folder("Tables"), "ManufacturerIDTable.xml"),
                "<Manufacturers>\n<Manufacturer ID=\"0x0026\" Name=\"Acme Instruments\" />\n<Manufacturer ID=\"0x001A2B\" Name=\"Fieldbus Works\" />\n</Manufacturers>\n");

            // The upgrade service's incoming folder, which Upgrade Studio's upgrade bootstrap
            // registers.
            using (var settings = new RegistrySettings(RegistrySettings.RootPath, true))
            {
                if (settings.ReadValue<string>(UpgradeServiceId, IncomingFolder, string.Empty).Length == 0)
                {
                    settings.WriteValue(UpgradeServiceId, IncomingFolder, SettingsValueKind.String, Folder("UpgradeIncoming"));
                    _incomingFolderWritten = true;
                }
            }

            Container = new UpgradeStudio.MockBootstrapperFixture().Container;
            Manager = Container.Resolve<IOrchestratorManager>();
        }

        public string Root { get; }

        public IUnityContainer Container { get; }

        public IOrchestratorManager Manager { get; }

        public string Folder(string name)
        {
            var folder = Path.Combine(Root, name);
            Directory.CreateDirectory(folder);
            return folder;
        }

        public T Execute<T>(OrchestratorSpecifierBase specifier) where T : OrchestratorResultBase
        {
            specifier.ServiceRequestId = Guid.NewGuid();
            var result = Manager.ExecuteAsync(specifier, null, CancellationToken.None, null).Result;
            return Assert.IsType<T>(result);
        }

        /// <summary>
        /// The platform as the mock platform services see it: its registration file, with the
        /// given applications installed.
        /// </summary>
        public RegistrationFile Platform(params string[] applications)
        {
            var registrationFile = new RegistrationFile
            {
                SystemId = PlatformId,
                SystemAttributes = new SystemAttribute { Name = PlatformId, SerialNumber = Serial, PlatformType = "TREX" },
                Software = new Software { InstalledOs = new Os { OsName = "TREX OS", Build = "1.0" }, Applications = new List<Application>() },
                Swappables = new List<InPlant.Common.DataTransferObjects.Swappable>()
            };
            for (var i = 0; i < applications.Length; i += 2)
            {
                registrationFile.Software.Applications.Add(new Application { Id = applications[i], Name = applications[i], Version = applications[i + 1], Type = InPlant.Common.DataTransferObjects.Types.ContentType.Application });
            }

            registrationFile.ConvertObjectToXmlAndSaveToFile(Path.Combine(Folder("Platforms"), Serial + ".xml"));
            return registrationFile;
        }

        public RegistrationFile ReadPlatform()
        {
            return File.ReadAllText(Path.Combine(Folder("Platforms"), Serial + ".xml")).ConvertXmlToObject<RegistrationFile>();
        }

        /// <summary>
        /// A CMS package holding one content file, written into the folder.
        /// </summary>
        public string Package(string folder, string id, string version)
        {
            return DordanorFolders.Package(Root, folder, id, version);
        }

        /// <summary>
        /// Empties the folders a test fills, so that each test starts from its own data.
        /// </summary>
        public void Clear()
        {
            foreach (var folder in Directory.GetDirectories(Root))
            {
                if (Path.GetFileName(folder) != "Tables")
                {
                    Directory.Delete(folder, true);
                }
            }

            foreach (var repository in Repositories)
            {
                Folder(repository);
            }
        }

        public void Dispose()
        {
            Configuration.User = _user;
            Configuration.Dordanor = _dordanor;
            Configuration.Application = _application;
            if (_incomingFolderWritten)
            {
                using (var settings = new RegistrySettings(RegistrySettings.RootPath, true))
                {
                    settings.DeleteValue(UpgradeServiceId, IncomingFolder);
                }
            }

            Directory.Delete(Root, true);
        }
    }
}
