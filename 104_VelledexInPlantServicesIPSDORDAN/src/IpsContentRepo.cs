using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Common.Configurations;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Common.Helpers;
using Velledex.InPlant.Services.IPS.DORDANOR.Common;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
using Content = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.Content;

namespace Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository
{
    /// <summary>
    /// The IPS content repository: one folder per platform serial number holding its CMS packages
    /// (IpsContentRepository in User.config), and the registration files of the platforms
    /// (IpsRegistrationFileRepository).
    /// </summary>
    public class IpsContentRepo
    {
        private const string _infoId = "IpsContentRepo";
        private static readonly DordanorLogger _logger = new DordanorLogger();

        public string ConnectionString { get; set; }
        public string RfConnectionString { get; set; }
        public string PlatformId { get; set; }

        public IpsContentRepo() : this(null)
        {
        }

        /// <summary>
        /// Reads the contents from another folder laid out like the repository (an export, for
        /// example); an empty location means the repository itself.
        /// </summary>
        public IpsContentRepo(string connectionString)
        {
            var settings = new AppConfigSettings(Configuration.User);
            ConnectionString = string.IsNullOrEmpty(connectionString) ? settings.GetValue("IpsContentRepository") : connectionString;
            RfConnectionString = settings.GetValue("IpsRegistrationFileRepository");
            Helper.VerifyDirectoryExist(ConnectionString);
        }

        /// <summary>
        /// The contents of every package in the platform's folder (when the id is empty, the
        /// folder's own and every platform's: the caller may name one platform's folder as the
        /// location); each content's location is its package.
        /// </summary>
        public async Task<IQueryable<Content>> GetAll(string platformId, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {
            return await GetContents(platformId, new List<string> { "*" + Helper.CmsPackageExtention }, cancellationToken, progress);
        }

        /// <summary>
        /// The contents of the platform's packages whose file names match one of the patterns
        /// ("*SUST*", for example).
        /// </summary>
        public async Task<IQueryable<Content>> GetContents(string platformId, List<string> fileNamePatterns, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress)
        {
            var folders = string.IsNullOrEmpty(platformId)
                ? new[] { ConnectionString }.Concat(Directory.GetDirectories(ConnectionString))
                : new[] { Path.Combine(ConnectionString, platformId) };
            var contents = new List<Content>();
            foreach (var file in folders.Where(Directory.Exists)
                         .SelectMany(folder => fileNamePatterns.SelectMany(pattern => Directory.GetFiles(folder, pattern)))
                         .Where(f => f.EndsWith(Helper.CmsPackageExtention, StringComparison.OrdinalIgnoreCase))
                         .Distinct())
            {
                cancellationToken.ThrowIfCancellationRequested();
                try
                {
                    contents.AddRange(await Helper.ReadCmsPackage(Path.GetFileName(file), Path.GetDirectoryName(file), Path.GetTempPath()));
                }
                catch (Exception ex)
                {
                    _logger.LogWarning(_infoId, string.Format("Unreadable package {0}: {1}", file, ex.Message));
                }
            }

            return contents.AsQueryable();
        }

        /// <summary>
        /// The registration files under the registration file folder, those of the platform (or of
        /// its swappables) when an id is given.
        /// </summary>
        public Task<IEnumerable<RegistrationFile>> GetAllRfs(string platformId)
        {
            return Task.Run(() => (IEnumerable<RegistrationFile>)ReadRegistrationFiles(RfConnectionString)
                .Where(rf => string.IsNullOrEmpty(platformId) || rf.SystemAttributes.SerialNumber == platformId || rf.SystemAttributes.ParentPlatformId == platformId)
                .ToList());
        }

        internal static List<RegistrationFile> ReadRegistrationFiles(string folder)
        {
            var result = new List<RegistrationFile>();
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                return result;
            }

            foreach (var file in Directory.GetFiles(folder, "*.xml", SearchOption.AllDirectories))
            {
                try
                {
                    var rf = XmlToolkit.ConvertXmlToObject<RegistrationFile>(File.ReadAllText(file));
                    if (rf.SystemAttributes == null)
                    {
                        continue;
                    }

                    rf.Location = file;
                    result.Add(rf);
                }
                catch (InvalidOperationException)
                {
                    // Not a registration file.
                }
            }

            return result;
        }

        public void SaveRegistrationFile(RegistrationFile registrationFile)
        {
            Helper.VerifyDirectoryExist(RfConnectionString);
            var path = Path.Combine(RfConnectionString, registrationFile.SystemAttributes.SerialNumber + ".xml");
            registrationFile.ConvertObjectToXmlAndSaveToFile(path);
            registrationFile.Location = path;
        }

        /// <summary>
        /// Copies a content's package into the platform's folder of the repository (PlatformId as
        /// it is at the call, or else the folder the file comes from), or a registration file into
        /// the registration file folder, and returns it with its new location. A file already there
        /// is kept unless overwrite is set.
        /// </summary>
        public Task<object> MoveObjectFileToIPS(object objectFile, string sourcePath, bool overwrite = true)
        {
            // PlatformId is read now, so a caller that changes it for its next file does not
            // reach a copy still waiting to run.
            var platformId = PlatformId;
            return Task.Run(() =>
            {
                var source = sourcePath;
                if (!File.Exists(source) && !string.IsNullOrEmpty(platformId) && File.Exists(source + "-" + platformId))
                {
                    // An exported package named for its platform: "name.cmspkg-serial".
                    source = source + "-" + platformId;
                }

                if (!File.Exists(source))
                {
                    throw new FileNotFoundException(DordanorLocalRepositoryMessages.FailedToReadFile, sourcePath);
                }

                var registrationFile = objectFile as RegistrationFile;
                string destination;
                if (registrationFile != null)
                {
                    destination = Path.Combine(RfConnectionString, Path.GetFileName(sourcePath));
                }
                else
                {
                    var platform = string.IsNullOrEmpty(platformId) ? Helper.GetLastFolderNameFromPath(sourcePath) : platformId;
                    destination = Path.Combine(ConnectionString, platform, Path.GetFileName(sourcePath));
                }

                Copy(source, destination, overwrite);
                if (registrationFile != null)
                {
                    registrationFile.Location = destination;
                }
                else
                {
                    ((Content)objectFile).Location = destination;
                }

                return objectFile;
            });
        }

        /// <summary>
        /// Copies a content's package or a registration file out of the repository to the target
        /// path and returns it with its new location.
        /// </summary>
        public Task<object> MoveObjectFileFromIPS(object objectFile, string targetPath, bool overwrite = true)
        {
            return Task.Run(() =>
            {
                var registrationFile = objectFile as RegistrationFile;
                var content = objectFile as Content;
                var source = registrationFile != null ? registrationFile.Location : content.Location;
                Copy(source, targetPath, overwrite);
                if (registrationFile != null)
                {
                    registrationFile.Location = targetPath;
                }
                else
                {
                    content.Location = targetPath;
                }

                return objectFile;
            });
        }

        private static void Copy(string source, string destination, bool overwrite)
        {
            if (File.Exists(destination) && !overwrite)
            {
                return;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(destination));
            FileHelper.Copy(source, destination, true);
        }
    }
}
