/*
 * Packs a CMS package object into an archive file. It first renames the package file to the
 * .cmspkg extension and runs the write check on the output and work folders. It then pairs every
 * content file and the certificate with a destination folder inside the archive, and serializes
 * the package object itself to XML as manifest.xml. The compression service receives all of this,
 * and the per-package work folder under the temporary directory is deleted afterwards.
 */
namespace Velledex.InPlant.Services.IPS.CmsPackageSupport
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using Common;

    using Domain;

    using VersionedInformationModel;
    using VersionedInformationModel.CmsPackageBase;

    /// <summary>
    /// Contains methods for cms package serialization and decompression.
    /// </summary>
    public class Converter
    {
        private ILogger _logger;

        /// <summary>
        /// The same separator builds both filesystem paths and the destination paths inside the
        /// archive.
        /// </summary>
        private readonly char _pds = Constants.PathDirectorySeparator;

        /// <summary>
        /// Initializes a new instance of the <see cref="Converter"/> class.
        /// </summary>
        public Converter()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Converter"/> class.
        /// </summary>
        public Converter(ILogger logger)
        {
            this._logger = logger;
        }

        /// <summary>
        /// Method to perform Write operation to cms package
        /// </summary>
        /// <param name="cmsPackage"></param>
        /// <param name="directoryName"></param>
        /// <param name="temporaryDirectoryName"></param>
        public string ConvertPackage(CmsPackageBase cmsPackage, string directoryName, string temporaryDirectoryName)
        {
            // For example, temporary folder "T", file "pkg.zip" and separator '\' give
            // "T\WriteCms\pkg\".
            var subDirectoryName = temporaryDirectoryName + this._pds + "WriteCms" + this._pds +
                                  (Path.GetFileNameWithoutExtension(cmsPackage.PackageInformation.PackageFileName)) +
                                  this._pds;
            // cms pkg extension
            cmsPackage.PackageInformation.PackageFileName = Path.ChangeExtension(cmsPackage.PackageInformation.PackageFileName, ".cmspkg");
            // The package object itself is changed, so the manifest serialized below records the
            // .cmspkg name too.
            var packageArchiveFileName = cmsPackage.PackageInformation.PackageFileName;

            // validate before starting the process
            ValidationService.WriteChecker(cmsPackage, directoryName, subDirectoryName);
            
            // These two lists are matched by position: entry i of one pairs with entry i of the
            // other, so every add must go to both.
            var contentItemPaths = new List<string>();
            var contentDestinationPaths = new List<string>();
            var versionString = string.Empty;
            var contentIds = string.Empty;

            foreach (var content in cmsPackage.Contents)
            {
                contentItemPaths.Add(content.Location);
                // A content with Id "A1" is placed under "Contents\A1".
                contentDestinationPaths.Add("Contents" + this._pds + content.Id);
               
                if (content.OtherFileLocations != null)
                {
                    // Extra files of a content go to the same folder as its main file.
                    for (var index = 0; index < content.OtherFileLocations.Count(); index++)
                    {                       
                        contentItemPaths.Add(content.OtherFileLocations[index]);
                        contentDestinationPaths.Add("Contents" + this._pds + content.Id);
                    }
                   
                    versionString += content.Version;
                    contentIds += content.Id;
                }
            }

            // add certificate
            contentItemPaths.Add(cmsPackage.Certificate.Location);
            // The empty destination keeps both lists aligned and puts the certificate outside the
            // Contents folders.
            contentDestinationPaths.Add("");

            // create manifest file
            var versions = new[] { typeof(CmsPackageVersion1) };
            // The package is serialized only after the rename, so the manifest holds the final
            // file name.
            var convertedCmsPackage = SerializationService.ConvertObjectToXml(cmsPackage, versions);

            Stream[] additionalStreams = { convertedCmsPackage };
            // The manifest stream and its name are matched by position.
            string[] manifestFileName = { "manifest.xml" };
            CompressionService.Compress(directoryName, subDirectoryName, packageArchiveFileName, contentItemPaths.ToArray(), contentDestinationPaths.ToArray(), additionalStreams, manifestFileName);
          
            // If Compress throws, this line is not reached and the work folder stays.
            DirectoryExtensions.DirectorySafeDelete(subDirectoryName);
            // Only the renamed file name is returned, not a full path.
            return packageArchiveFileName;
        }
        
    }
}
