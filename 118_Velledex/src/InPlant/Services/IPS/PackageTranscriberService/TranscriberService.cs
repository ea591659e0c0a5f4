/*
 * Unpacks, converts and removes installation packages on disk. Unpack copies each nested .zip
 * entry of an outer archive into a per-platform folder under the repository directory read from
 * user app settings, and DeleteDirectory removes that same folder, so both depend on the same
 * setting and platform name. Revise has the package Reader extract a CMS package into a temp
 * folder named with a fresh GUID, passes the result to the Converter, which writes to the output
 * directory, and then clears the extracted copy. DeleteItem removes one file, and ReadKnoxvilleXml
 * deserializes an install-package XML file.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Xml;
using System.Xml.Serialization;
using Velledex.Dragon;
using Velledex.InPlant.Common.Configurations;
using Velledex.InPlant.Services.IPS.CmsPackageSupport;
using Velledex.InPlant.Services.IPS.PackageTranscriberService.Interface;
using Velledex.InPlant.Services.Platform.Upgrade.Common;

namespace Velledex.InPlant.Services.IPS.PackageTranscriberService
{
    public class TranscriberService : ITranscriberService
    {
        public string Unpack(string absoluteFileName, string platformName)
        {
            if (absoluteFileName == null)
            {
                throw new ArgumentNullException("absoluteFileName");
            }

            if (platformName == null)
            {
                throw new ArgumentNullException("platformName");
            }

            // Only the exact suffixes ".zip" and ".ZIP" pass, so a name like "pkg.Zip" is
            // rejected.
            if (!absoluteFileName.EndsWith(".zip") && !absoluteFileName.EndsWith(".ZIP"))
            {
                throw new ArgumentException("absoluteFileName");
            }

            string zipFile = null;

            ISettings settings = new AppConfigSettings(Configuration.User);
            string repositoryDirectory = settings.GetValue("IpsTranscribedPackagesRepository");
            // The setting and the platform name are joined without a separator, so "C:\Repo\" plus
            // "P1" gives "C:\Repo\P1" only if the setting ends with one.
            string tmpDirectoryName = repositoryDirectory + @platformName;
            using (ZipArchive archive = ZipFile.OpenRead(@absoluteFileName))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    // Directory entries have an empty Name and are skipped, as is every entry not
                    // ending in .zip or .ZIP.
                    if (entry.Name.EndsWith(".zip") || entry.Name.EndsWith(".ZIP"))
                    {
                        // The folder is created only when the first nested zip is found, so an
                        // archive without one creates nothing and the method returns null.
                        if (!Directory.Exists(@tmpDirectoryName))
                        {
                            Directory.CreateDirectory(@tmpDirectoryName);
                        }
                        string destinationFileName = Path.Combine(@tmpDirectoryName, entry.FullName);
                        // An entry such as "..\x.zip" resolves outside the folder and stops the
                        // whole unpack, while files already extracted stay on disk.
                        if (!IsInsideDirectory(@tmpDirectoryName, destinationFileName))
                        {
                            throw new InvalidDataException("Archive entry is outside the target directory: " + entry.FullName);
                        }
                        // An existing file with the same name is overwritten.
                        entry.ExtractToFile(destinationFileName, true);
                        // Each match replaces the previous value, so with several nested zips the
                        // path of the last one is returned.
                        zipFile = tmpDirectoryName + "\\" + entry.FullName;
                    }
                }
            }
            return zipFile;
        }

        /// <summary>
        /// Appending the separator keeps "C:\Repo\P1" from matching "C:\Repo\P10\a.zip", and the
        /// comparison ignores case.
        /// </summary>
        private static bool IsInsideDirectory(string directory, string path)
        {
            string basePath = Path.GetFullPath(directory);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        public string Revise(string cmsPackageAbsoluteFileName, string outputDirectoryName)
        {
            if (cmsPackageAbsoluteFileName == null)
            {
                throw new ArgumentNullException("cmsPackageAbsoluteFileName");
            }

            // One GUID names both the read and the write temp folders, so concurrent calls do not
            // share working files.
            string uniqueIdentifier = Guid.NewGuid().ToString();
            char pathSeparator = Path.DirectorySeparatorChar;

            string cmsPackageExtractedDirectory = Path.GetTempPath() + pathSeparator + "IpsTranscriberRead" + pathSeparator + uniqueIdentifier + pathSeparator;
            string cmsPackageExtractionManifestFileName = "manifest.xml";

            string cmsPackageFileName = Path.GetFileName(cmsPackageAbsoluteFileName);
            string cmsPackageFilePath = Path.GetDirectoryName(cmsPackageAbsoluteFileName);
            //ReadAndExtractCmsPackage
            CmsPackageSupport.Reader reader = new CmsPackageSupport.Reader();
            CmsPackageSupport.VersionedInformationModel.CmsPackageBase.CmsPackageBase cmsPackage = reader.ReadAndExtractCmsPackage(
                cmsPackageFilePath,
                cmsPackageFileName,
                cmsPackageExtractedDirectory,
                cmsPackageExtractionManifestFileName,
                null);

            CmsPackageSupport.Converter converter = new CmsPackageSupport.Converter();
            // The third argument is a scratch folder under the temp path. The converted package
            // goes to outputDirectoryName.
            converter.ConvertPackage(cmsPackage, outputDirectoryName, Path.GetTempPath() + pathSeparator + "IpsTranscriberWrite" + pathSeparator + uniqueIdentifier);

            // Cleanup runs only after ConvertPackage has returned.
            reader.ClearExtractedPackages(null);

            // The returned path joins the output folder with the file name recorded in the package
            // information.
            return outputDirectoryName + pathSeparator + cmsPackage.PackageInformation.PackageFileName;
        }

        public void DeleteDirectory(string platformName)
        {
            if(platformName == null)
            {
                throw new ArgumentNullException("platformName");
            }

            var settings = new AppConfigSettings(Configuration.User);
            string directory = settings.GetValue("IpsTranscribedPackagesRepository");
            string tmpDirectoryName = directory + platformName;
            // The folder is deleted recursively, and Directory.Delete throws if it does not exist.
            Directory.Delete(@tmpDirectoryName, true);
        }

        public void DeleteItem(string contentLocation)
        {
            if(contentLocation == null)
            {
                throw new ArgumentNullException("contentLocation");
            }

            // File.Delete does not throw when the file is already missing.
            File.Delete(contentLocation); 
        }

        public void ReadKnoxvilleXml(string absoluteFileName)
        {
            if (absoluteFileName == null)
            {
                throw new ArgumentNullException("absoluteFileName");
            }

            if (!File.Exists(absoluteFileName))
            {
                throw new ArgumentException("The specified file is not found", "absoluteFileName");
            }
            
            // Listing these derived step and content types lets the serializer read elements typed
            // as their subclasses.
            var overrides = new[]{
                typeof(DeployInstallStep),
                typeof(RebootInstallStep),
                typeof(ExitInstallStep),
                typeof(Content),
                typeof(ApplicationContent),
                typeof(CommonContent),
                typeof(DdContent),
                typeof(UpgradeUtilityContent),
                typeof(OsContent),
                typeof(LicenseContent),
                typeof(ActivationContent)
            };

            XmlSerializer serializer = new XmlSerializer(typeof(InstallPackage), overrides);
            // Prohibiting DTDs makes a document with a DOCTYPE fail, and the null resolver stops
            // external resources from being fetched.
            var xmlReaderSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (FileStream reader = File.OpenRead(absoluteFileName))
            using (XmlReader xmlReader = XmlReader.Create(reader, xmlReaderSettings))
            {
                // A malformed document makes Deserialize throw InvalidOperationException.
                InstallPackage knoxvilleDocument = (InstallPackage)serializer.Deserialize(xmlReader);
            }
        }
    }
}
