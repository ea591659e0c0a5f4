using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Common.Configurations;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Helpers;
using Velledex.InPlant.InformationModel.Platform;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Content = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.Content;

namespace Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository
{
    /// <summary>
    /// The local DORDANOR repository: the contents held for the platforms while disconnected, one
    /// folder per serial number (DordanorLocalContentRepository in User.config), the product
    /// picklist (DordanorProductRepository), and the install bases and registration files waiting
    /// to be synchronized with DORDANOR (DordanorInstallBaseRepository).
    /// </summary>
    public class DordanorContentRepo
    {
        private const string RegistrationFilesFolder = "RegistrationFiles";
        private static readonly object Locker = new object();

        public string ConnectionString { get; set; }
        public string InstallBaseConnectionString { get; set; }
        public string ProductConnectionString { get; set; }
        public string PlatformId { get; set; }

        public DordanorContentRepo() : this(null)
        {
        }

        /// <summary>
        /// Takes the contents from the given folder instead of the repository.
        /// </summary>
        public DordanorContentRepo(string connectionString)
        {
            var settings = new AppConfigSettings(Configuration.User);
            ConnectionString = string.IsNullOrEmpty(connectionString) ? settings.GetValue("DordanorLocalContentRepository") : connectionString;
            InstallBaseConnectionString = settings.GetValue("DordanorInstallBaseRepository");
            ProductConnectionString = settings.GetValue("DordanorProductRepository");
        }

        public async Task<IQueryable<Content>> GetAll(string platformId, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {
            var contents = new List<Content>();
            var folder = Path.Combine(ConnectionString, platformId ?? string.Empty);
            if (Directory.Exists(folder))
            {
                foreach (var file in Directory.GetFiles(folder, "*" + Helper.CmsPackageExtention))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    contents.AddRange(await Helper.ReadCmsPackage(Path.GetFileName(file), folder, Path.GetTempPath()));
                }
            }

            return contents.AsQueryable();
        }

        /// <summary>
        /// The default components offered for a platform: the contents of the product packages.
        /// </summary>
        public async Task<IEnumerable<Content>> GetAllPicklist()
        {
            var contents = new List<Content>();
            if (!string.IsNullOrEmpty(ProductConnectionString) && Directory.Exists(ProductConnectionString))
            {
                foreach (var file in Directory.GetFiles(ProductConnectionString, "*" + Helper.CmsPackageExtention))
                {
                    contents.AddRange(await Helper.ReadCmsPackage(Path.GetFileName(file), ProductConnectionString, Path.GetTempPath()));
                }
            }

            return contents;
        }

        /// <summary>
        /// Copies a content's package from this repository into the IPS content repository, under
        /// the platform's folder, or at the repository's root for a file shared by all platforms,
        /// and returns the content with its new location.
        /// </summary>
        public Task<Content> MoveContentsToIPSRepo(Content content, bool isRootFile)
        {
            return Task.Run(() =>
            {
                var source = File.Exists(content.Location)
                    ? content.Location
                    : Path.Combine(ConnectionString, PlatformId ?? string.Empty, Path.GetFileName(content.Location ?? content.FileName));
                if (!File.Exists(source))
                {
                    throw new FileNotFoundException(Messages.DordanorResponseMessages.ParseCode(Messages.DordanorResponseMessages.FailedToMoveContent), source);
                }

                var ips = new IpsContentRepo();
                var platform = string.IsNullOrEmpty(PlatformId) ? Helper.GetLastFolderNameFromPath(source) : PlatformId;
                var destination = isRootFile
                    ? Path.Combine(ips.ConnectionString, Path.GetFileName(source))
                    : Path.Combine(ips.ConnectionString, platform, Path.GetFileName(source));
                Helper.InsertToTargetLoaction(source, destination, true);
                content.Location = destination;
                return content;
            });
        }

        /// <summary>
        /// The registration files waiting to be sent to DORDANOR (all of them for an empty id).
        /// </summary>
        public Task<IEnumerable<RegistrationFile>> GetAllRfs(string platformId)
        {
            return Task.Run(() => (IEnumerable<RegistrationFile>)IpsContentRepo.ReadRegistrationFiles(Path.Combine(InstallBaseConnectionString, RegistrationFilesFolder))
                .Where(rf => string.IsNullOrEmpty(platformId) || rf.SystemAttributes.SerialNumber == platformId)
                .ToList());
        }

        /// <summary>
        /// The install bases whose content statuses wait to be sent to DORDANOR.
        /// </summary>
        public Task<IEnumerable<RegistrationInformation>> GetAllRis(string platformId)
        {
            return Task.Run(() =>
            {
                var result = new List<RegistrationInformation>();
                if (!Directory.Exists(InstallBaseConnectionString))
                {
                    return (IEnumerable<RegistrationInformation>)result;
                }

                foreach (var file in Directory.GetFiles(InstallBaseConnectionString, "*.xml"))
                {
                    var ri = ReadRegistrationInformation(file);
                    if (ri != null && (string.IsNullOrEmpty(platformId) || ri.PlatformInformation.SerialNumber == platformId))
                    {
                        result.Add(ri);
                    }
                }

                return result;
            });
        }

        public void SaveRegistrationFile(RegistrationFile registrationFile)
        {
            var folder = Path.Combine(InstallBaseConnectionString, RegistrationFilesFolder);
            Helper.VerifyDirectoryExist(folder);
            var path = Path.Combine(folder, registrationFile.SystemAttributes.SerialNumber + ".xml");
            registrationFile.ConvertObjectToXmlAndSaveToFile(path);
        }

        public void SaveRegistrationFile(List<RegistrationFile> registrationFiles)
        {
            registrationFiles.ForEach(SaveRegistrationFile);
        }

        /// <summary>
        /// Deletes the waiting registration files of the platforms, once DORDANOR has them.
        /// </summary>
        public void DeleteFile(List<string> serialNumbers)
        {
            foreach (var serialNumber in serialNumbers)
            {
                var path = Path.Combine(InstallBaseConnectionString, RegistrationFilesFolder, serialNumber + ".xml");
                if (File.Exists(path))
                {
                    FileHelper.Delete(path);
                }
            }
        }

        /// <summary>
        /// Adds the install base's contents to the ones already waiting for its platform (the
        /// repository's PlatformId, or else the install base's serial number).
        /// </summary>
        public void SaveRegistrationInformation(RegistrationInformation registrationInformation)
        {
            lock (Locker)
            {
                Helper.VerifyDirectoryExist(InstallBaseConnectionString);
                var serialNumber = string.IsNullOrEmpty(PlatformId) ? registrationInformation.PlatformInformation.SerialNumber : PlatformId;
                var path = Path.Combine(InstallBaseConnectionString, serialNumber + ".xml");
                var saved = File.Exists(path) ? ReadRegistrationInformation(path) : null;
                var contents = saved == null || saved.Contents == null ? new List<Content>() : saved.Contents;
                contents.AddRange(registrationInformation.Contents ?? new List<Content>());
                var toSave = new RegistrationInformation
                {
                    SystemId = registrationInformation.SystemId,
                    TimeStamp = registrationInformation.TimeStamp,
                    PlatformInformation = registrationInformation.PlatformInformation,
                    Contents = contents
                };
                toSave.ConvertObjectToXmlAndSaveToFile(path);
            }
        }

        private static RegistrationInformation ReadRegistrationInformation(string file)
        {
            try
            {
                var ri = XmlToolkit.ConvertXmlToObject<RegistrationInformation>(File.ReadAllText(file));
                ri.Location = file;
                return ri.PlatformInformation == null ? null : ri;
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }
    }
}
