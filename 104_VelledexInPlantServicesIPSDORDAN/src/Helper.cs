using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Velledex.InPlant.InformationModel.Platform;
using Velledex.InPlant.Services.IPS.CmsPackageSupport;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using Velledex.InPlant.Services.IPS.DORDANOR.Common;
using Velledex.InPlant.Services.IPS.DORDANOR.Messages;

namespace Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository
{
    /// <summary>
    /// File, name and serial number helpers shared by the DORDANOR tasks and repositories. Local
    /// repositories hold one folder per platform serial number with its packages inside.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// The AppId a platform activation key carries (keys pad it to 10 characters).
        /// </summary>
        public const string ActivationDefaultAppId = "ACTIVATION";

        public const string CmsPackageExtention = ".cmspkg";

        public const string CmsContentInfoFileExtention = ".cipkg";

        public const string LicenseFileExtension = ".dat";

        /// <summary>
        /// A platform's sub-serial such as "123456789012_S" (a swappable or slot) belongs to the
        /// platform before the underscore.
        /// </summary>
        public static string ResolveToParentSerialNumber(this string serialNumber)
        {
            if (string.IsNullOrEmpty(serialNumber))
            {
                return serialNumber;
            }

            var index = serialNumber.IndexOf('_');
            return index > 0 ? serialNumber.Substring(0, index) : serialNumber;
        }

        /// <summary>
        /// A serial number is letters and digits only; with validateFeaturePackages a sub-serial
        /// ("serial_S") is judged by its parent serial.
        /// </summary>
        public static bool ValidateSerialNumber(string serialNumber, bool validateFeaturePackages)
        {
            if (string.IsNullOrWhiteSpace(serialNumber))
            {
                return false;
            }

            var serial = validateFeaturePackages ? ResolveToParentSerialNumber(serialNumber) : serialNumber;
            return serial.All(char.IsLetterOrDigit);
        }

        /// <summary>
        /// Throws the invalid platform message when the platform has no valid serial number.
        /// </summary>
        public static void ValidateSerialNumber(PlatformInformation platformInformation, bool validateFeaturePackages)
        {
            if (platformInformation == null || !ValidateSerialNumber(platformInformation.SerialNumber, validateFeaturePackages))
            {
                throw new Exception(DordanorResponseMessages.ParseCode(DordanorResponseMessages.InvalidPlatform) + " " +
                                    (platformInformation == null ? string.Empty : platformInformation.SerialNumber));
            }
        }

        public static bool DordanorStringContains(this string sourceString, string whatToFind)
        {
            return DordanorServicesHelper.DordanorStringContains(sourceString, whatToFind);
        }

        public static bool DordanorStringContains<T>(T sourceString, string whatToFind)
        {
            return DordanorServicesHelper.DordanorStringContains(sourceString, whatToFind);
        }

        /// <summary>
        /// License files are named "serial_appId" (the callers add the license extension).
        /// </summary>
        public static string GetLicenseContentName(string platformId, string appId)
        {
            return string.Format("{0}_{1}", platformId, appId);
        }

        public static string GetActivationContentName(string platformId)
        {
            return GetLicenseContentName(platformId, ActivationDefaultAppId) + LicenseFileExtension;
        }

        /// <summary>
        /// "2.1.0" gives "2_1_0", the form package file names carry their version in.
        /// </summary>
        public static string GetPackageFilenameVersion(string version)
        {
            return version.Replace('.', '_');
        }

        /// <summary>
        /// The name the DORDANOR service knows a content by.
        /// </summary>
        public static string MapContentName(Content content)
        {
            return content.Id;
        }

        public static string GetFileNameFromPath(string path)
        {
            return Path.GetFileName(path);
        }

        /// <summary>
        /// The folder a file lies in, e.g. the platform folder of a repository package.
        /// </summary>
        public static string GetLastFolderNameFromPath(string path)
        {
            return Path.GetFileName(Path.GetDirectoryName(path));
        }

        public static void VerifyDirectoryExist(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new DirectoryNotFoundException(DordanorLocalRepositoryMessages.NullOrEmptyLocalRepoConfig);
            }

            Directory.CreateDirectory(path);
        }

        public static string ReadAllText(string path)
        {
            return File.ReadAllText(path);
        }

        public static void CreateTextFile(string path, string text, bool overwrite)
        {
            if (File.Exists(path) && !overwrite)
            {
                return;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        /// <summary>
        /// Copies a file to the target path, creating its folder.
        /// </summary>
        public static void InsertToTargetLoaction(string sourcePath, string targetPath, bool overwrite)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(targetPath));
            Velledex.InPlant.Common.Helpers.FileHelper.Copy(sourcePath, targetPath, overwrite);
        }

        public static DateTime ParseToDateTime(string date)
        {
            DateTime result;
            return DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.None, out result) ? result : DateTime.MinValue;
        }

        /// <summary>
        /// Packs one content into a CMS package in destinationDirectory and returns the package's
        /// file name.
        /// </summary>
        public static Task<string> CreateCmsPackage(Content content, string platformId, string destinationDirectory, string temporaryDirectory)
        {
            return Task.Run(() =>
            {
                Directory.CreateDirectory(destinationDirectory);
                var version = string.IsNullOrEmpty(content.Version) ? "1.0" : content.Version;
                var package = new CmsPackageVersion1(new[] { content },
                    new PackageInformation(Path.GetFileNameWithoutExtension(content.FileName) + CmsPackageExtention, content.Id, version));
                return new Writer().CreatePackage(package, destinationDirectory, temporaryDirectory);
            });
        }

        /// <summary>
        /// Reads the contents a package describes; each content's location is the package itself.
        /// </summary>
        public static Task<List<Content>> ReadCmsPackage(string packageFileName, string sourceDirectory, string temporaryDirectory)
        {
            return Task.Run(() =>
            {
                CmsPackageBase package = new Reader().ReadCmsPackage(sourceDirectory, packageFileName, temporaryDirectory);
                var contents = package.Contents.ToList();
                foreach (var content in contents)
                {
                    content.Location = Path.Combine(sourceDirectory, packageFileName);
                    content.FileName = content.FileName ?? packageFileName;
                }

                return contents;
            });
        }
    }
}
