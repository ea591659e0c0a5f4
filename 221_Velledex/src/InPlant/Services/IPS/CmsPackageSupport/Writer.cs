/*
 * Builds .cmspkg package files from in-memory package models. The older-model overload validates,
 * maps the package to manifest data, and zips the content files plus a serialized content-specific
 * stream into an inner .cipkg archive. It then zips that archive with a manifest and an encrypted
 * certificate into the outer package in a temp folder, copies it to the target directory and
 * removes the temporaries. The versioned overload gathers each content's files under Contents
 * subfolders, adds a certificate and an XML manifest, and compresses straight into the target
 * directory. Update and delete return false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.InformationModel.Content;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.Domain;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.InformationModel;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.InformationModel.CmsPackage;
using ManifestData = Velledex.InPlant.Services.IPS.CmsPackageSupport.InformationModel.ManifestData;

namespace Velledex.InPlant.Services.IPS.CmsPackageSupport
{
    public class Writer : IWriter
    {
        private ILogger _logger;
        /// <summary>
        /// Separator used when building the per-package temporary path in the versioned overload.
        /// </summary>
        private readonly char _pds = Constants.PathDirectorySeparator;
        public Writer()
        {
        }

        /// <summary>
        /// The parameterless constructor leaves this logger null.
        /// </summary>
        public Writer(ILogger logger)
        {
            _logger = logger;
        }

        public string CreatePackage(CmsPackageBase cmsPackage, string directoryName)
        {
            // Activation content of either version uses its own validation routine and all other
            // types use the general checker; both run before any mapping or file work.
            if (cmsPackage.ContentItem.ContentType == ContentType.Activation || cmsPackage.ContentItem.ContentType == ContentType.Activation20)
            {
                ValidationService.WriteActivationChecker(cmsPackage, directoryName);
            }
            else
            {
                ValidationService.WriteChecker(cmsPackage, directoryName);
            }

            ContentItem contentItem = cmsPackage.ContentItem;


            // The UTC creation time is stored as a string on the content item before the package
            // is mapped below.
            DateTime creationTime = DateTime.UtcNow;
            contentItem.CreationDate = creationTime.ToString();

            ManifestData manifestData = MappingService.MapCmsObjectToXmlObject(cmsPackage);

            // adds the redundancy to the contentItem object (props that already exist in contentTypeDetail object)
            ContentDetailService.AddContentRedundancy(cmsPackage.ContentSpecific.ContentTypeDetail, cmsPackage.ContentItem);

            // This XML stream is written inside the inner archive as cipkgmanifest.xml.
            MemoryStream contentSpecificStream = SerializationService.ConvertObjectToXml<ContentSpecific>(cmsPackage.ContentSpecific);

            // The inner archive is named after the content id, so content id 42 gives 42.cipkg.
            manifestData.ContentInformation.ContentName = string.Concat(cmsPackage.ContentItem.ContentId, ".cipkg");

            List<string> pathList = new List<string>();

            // Software file paths are added only when other file locations exist too; if
            // OtherFileLocations is null, neither list is added. The main content file is always
            // appended last.
            if (cmsPackage.ContentItem.OtherFileLocations != null && manifestData.SoftwareInformation != null)
            {
                pathList.AddRange(cmsPackage.ContentItem.OtherFileLocations);
                pathList.AddRange(manifestData.SoftwareInformation.CmsSoftwareFilePaths);
            }
            else if (cmsPackage.ContentItem.OtherFileLocations != null)
            {
                pathList.AddRange(cmsPackage.ContentItem.OtherFileLocations);
            }

            pathList.Add(cmsPackage.ContentItem.Location.LocalPath);
            
            // Two separate temporary folders under the system temp path are created and handed to
            // the compressor for the inner archive.
            string temporaryWriteDirectory = SafePathCache.CreateSafePathCache((new[] { Path.GetTempPath() }));
            string temporaryZippedSubDirectory = SafePathCache.CreateSafePathCache(new[] { Path.GetTempPath() });

            // Returns the inner archive's path, which becomes an entry of the outer archive and is
            // deleted once the outer package has been copied.
            string ipsPackageFileName = CompressionService.Compress(temporaryWriteDirectory,  temporaryZippedSubDirectory, 
                manifestData.ContentInformation.ContentName, pathList.ToArray(), new string[] {  }, new Stream[] { contentSpecificStream }, 
                new string[] { "cipkgmanifest.xml" });

            // The manifest is serialized only now, after ContentName was set, so it carries the
            // inner archive's name.
            MemoryStream manifestStream = SerializationService.ConvertObjectToXml<ManifestData>(manifestData);

            var cmsPackageFileName = cmsPackage.PackageName;       

            // A PackageName of test gives test.cmspkg.
            string cmsFileName = cmsPackageFileName + ".cmspkg";

            string temporaryCmsSubDirectory = SafePathCache.CreateSafePathCache(new[] { Path.GetTempPath(), "WriteCms" });
            
            string fullLocation = Path.Combine(temporaryCmsSubDirectory, cmsFileName);

            Stream[] streams = new Stream[] { manifestStream };
            string[] fileNames = new string[] { "manifest.xml" };
            var contentLocations = new List<string>();
            var contentLocationSubDirectory = new List<string>();
            contentLocations.Add(ipsPackageFileName);
            // An empty subdirectory places the inner archive at the root of the outer archive.
            contentLocationSubDirectory.Add("");

            CertificationService certificationService = new CertificationService(Path.GetTempPath());

            string certificatePhrase = string.Empty;

            // The phrase is package id then version, with the content file's size in bytes
            // appended; id P1, version 2 and a 1024-byte file give P121024.
            certificatePhrase = String.Concat(cmsPackage.PackageId, cmsPackage.Version);

            string fileLocation;

            // For UNC locations the URI text with the file: scheme removed is used to find the
            // file instead of LocalPath.
            if (cmsPackage.ContentItem.Location.IsUnc)
            {
                fileLocation = cmsPackage.ContentItem.Location.ToString().Replace("file:", "");
            }
            else
            {
                fileLocation = cmsPackage.ContentItem.Location.LocalPath;
            }

            // FileInfo.Length throws FileNotFoundException when the file is missing, so the
            // content file must exist here.
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(fileLocation);

            certificatePhrase += fileInfo.Length.ToString();

            string cryptData = EncryptionService.Encrypt(CertificationService.CreateCertificateText(cmsPackage.ContentItem), certificatePhrase);

            // The certificate is named after the package name without extension and goes under the
            // certificate service's root subdirectory in the archive.
            contentLocations.Add(certificationService.CreateCertificate(Path.GetFileNameWithoutExtension(cmsPackage.PackageName), cryptData).Location);
            contentLocationSubDirectory.Add(certificationService.CertificateRootDirectory);

            // The outer archive is built in the WriteCms temp folder from manifest.xml, the inner
            // package and the certificate.
            CompressionService.Compress(temporaryCmsSubDirectory, Path.GetTempPath(), cmsFileName, contentLocations.ToArray(), contentLocationSubDirectory.ToArray(),
                streams.ToArray(), fileNames.ToArray());

            // The temporary inner and outer archives are deleted only after the copy into the
            // target directory.
            FileExtensions.FileSafeCopy(fullLocation, Path.Combine(directoryName, cmsFileName), null);

            FileExtensions.FileSafeDelete(ipsPackageFileName);
            FileExtensions.FileSafeDelete(fullLocation);

            certificationService.Cleanup();

            // Returns only the file name, not its path inside directoryName.
            return String.Concat(cmsPackageFileName, ".cmspkg");
        }

        /// <summary>
        /// This API takes in a cmsPackage object and the directory where you want to create a package into.
        /// Example: cmsPackage object with packagename = test.cmspkg, directoryName = C:\TEMP\
        /// creates C:\TEMP\test.cmspkg and returns the package file name test.cmspkg
        /// </summary>
        public string CreatePackage(VersionedInformationModel.CmsPackageBase.CmsPackageBase cmsPackage, string directoryName, string temporaryDirectoryName)
        {
            // The temp folder is per package: C:\Tmp with PackageFileName pkg.zip gives
            // C:\Tmp\WriteCms\pkg\.
            string tempWriteDirectory = temporaryDirectoryName + _pds + "WriteCms" + _pds + Path.GetFileNameWithoutExtension(cmsPackage.PackageInformation.PackageFileName) + _pds;

            // Forces the .cmspkg extension and writes it back into the model, so both the
            // serialized manifest and the returned name use it.
            cmsPackage.PackageInformation.PackageFileName = Path.ChangeExtension(cmsPackage.PackageInformation.PackageFileName, ".cmspkg");
            string fileName = cmsPackage.PackageInformation.PackageFileName; 

            ValidationService.WriteChecker(cmsPackage, directoryName, tempWriteDirectory);

            var contentLocations = new List<string>();
            var contentLocationSubDirectory = new List<string>();

            // Each main file goes to Contents\<id>, and extra files keep their folder relative to
            // the main file's folder: main C:\src\a.bin and extra C:\src\img\b.png with id 7 map
            // to Contents\7\img.
            foreach(VersionedInformationModel.CmsPackageBase.Content.Content content in cmsPackage.Contents)
            {    
                contentLocations.Add(content.Location);
                contentLocationSubDirectory.Add("Contents" + _pds + content.Id );

                if (content.OtherFileLocations != null)
                {
                    for (int counter = 0; counter < content.OtherFileLocations.Count(); counter++)
                    {
                        contentLocations.Add(content.OtherFileLocations[counter]);
                        contentLocationSubDirectory.Add("Contents" + _pds + content.Id + Path.GetDirectoryName(content.OtherFileLocations[counter]).Replace(Path.GetDirectoryName(content.Location), ""));
                    }
                }
            }

            string certificatePhrase = string.Empty;
            // The phrase is package id and version, followed by each content file's size in
            // content order; every content file must exist for its length to be read.
            certificatePhrase = String.Concat(cmsPackage.PackageInformation.PackageId, cmsPackage.PackageInformation.Version);
            foreach(VersionedInformationModel.CmsPackageBase.Content.Content contents in cmsPackage.Contents )
            {
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(contents.Location);
                certificatePhrase += fileInfo.Length.ToString();
            }
            
            CertificationService certificationService = new CertificationService(temporaryDirectoryName);
            // The certificate text is built from all contents, and the certificate is assigned to
            // the model before the manifest is serialized below.
            string cryptData = EncryptionService.Encrypt(CertificationService.CreateCertificateText(cmsPackage.Contents), certificatePhrase);
            cmsPackage.Certificate = certificationService.CreateCertificate(Path.GetFileNameWithoutExtension(cmsPackage.PackageInformation.PackageFileName), cryptData);

            contentLocations.Add(cmsPackage.Certificate.Location);
            // An empty subdirectory puts the certificate at the archive root.
            contentLocationSubDirectory.Add("");

            // CmsPackageVersion1 is passed as an extra type for serializing through the base type.
            Type[] types = { typeof (VersionedInformationModel.CmsPackageVersion1) };
            MemoryStream manifestStream = SerializationService.ConvertObjectToXml<VersionedInformationModel.CmsPackageBase.CmsPackageBase>(cmsPackage, types);

            Stream[] streams = new Stream[] { manifestStream };
            string[] fileNames = new string[] { "manifest.xml" };

            // The archive is written directly into directoryName, with the per-package folder as
            // temporary space, so no copy step follows.
            CompressionService.Compress(directoryName, tempWriteDirectory, fileName, contentLocations.ToArray(), contentLocationSubDirectory.ToArray(), streams, fileNames);

            certificationService.Cleanup();

            // Removes the per-package temp folder after the certificate service cleanup.
            DirectoryExtensions.DirectorySafeDelete(tempWriteDirectory);

            return fileName;
        }

        /// <summary>
        /// Returns false without changing anything.
        /// </summary>
        public bool UpdatePackage(CmsPackageBase cmsPackage, string directoryName)
        {
            return false;
        }
 
        /// <summary>
        /// Returns false without deleting anything.
        /// </summary>
        public bool DeletePackage(string fileName, string directoryName)
        {
            return false;
        }
    }
}
