/*
 * Reads CMS package archives in one of two ways: pulling out only the manifest and certificate, or
 * unpacking everything. It then picks a format handler from the manifest, builds the package
 * model, and checks the certificate against the package id, version and content sizes. Both read
 * methods run under one static lock, so calls from every Reader instance are serialized. Extracted
 * folders that stay on disk are tracked per instance so that ClearExtractedPackages can delete
 * them later.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.Domain;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.FormatHandler;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase;

namespace Velledex.InPlant.Services.IPS.CmsPackageSupport
{
    public class Reader : IReader
    {
        /// <summary>
        /// Static, so the lock is shared by all Reader instances in the process.
        /// </summary>
        private static readonly Object Locker = new Object();
        private ILogger _logger;
        private readonly char _pds = Constants.PathDirectorySeparator;
        /// <summary>
        /// Folders left on disk by ReadAndExtractCmsPackage: the temporary folder when no
        /// destination is given, otherwise the copy under the destination.
        /// </summary>
        private List<string> _extractLocations = new List<string>();

        public Reader()
        {
        }

        public Reader(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Gets package metadata without unpacking the content: only the manifest and certificate
        /// go into a scratch folder, content sizes come from inside the archive, and the scratch
        /// folder is deleted before returning.
        /// </summary>
        public CmsPackageBase ReadCmsPackage(string sourceDirectoryName, string packageFileName, string temporaryDirectoryName, string manifestFileName = "manifest.xml",
            string destinationDirectoryName = null)
        {

            lock (Locker)
            {
                // The scratch folder is <temp>/ReadCms/<package name without extension>; while it
                // exists, "c" is appended, e.g. pkg, then pkgc, then pkgcc.
                string createLocation = temporaryDirectoryName + _pds + "ReadCms" + _pds +
                                               Path.GetFileNameWithoutExtension(packageFileName);
                // Joined with a literal backslash rather than _pds or Path.Combine.
                var completeFilepackage = string.Format("{0}\\{1}", sourceDirectoryName, packageFileName);
                while (Directory.Exists(createLocation))
                {
                    createLocation += "c";
                }
                ValidationService.ReadChecker(sourceDirectoryName, destinationDirectoryName, packageFileName, true);
                CompressionService.Extract(completeFilepackage, createLocation, manifestFileName);
                // The certificate entry extracted is named after the package file, e.g. Pkg.zip
                // gives Pkg.cmspkgCertificate.
                CompressionService.Extract(completeFilepackage, createLocation, Path.GetFileNameWithoutExtension(packageFileName) + ".cmspkgCertificate");

                var absolutemanifestName = Path.Combine(createLocation, manifestFileName);
                var handler = FormatProvider.DeterminePackageType(absolutemanifestName, createLocation, completeFilepackage);
                // isExtracting defaults to false, so the handlers take sizes from the archive
                // rather than from disk.
                var packageInfo = handler.GetContentInfo(absolutemanifestName);
                
                // The path has no extension and is built from the PackageFileName stored in the
                // manifest, not from the packageFileName argument. Key of the returned pair
                // becomes Certificate, and Value is the coded text decrypted below.
                var certificateDetails = CertificationService.GetCertificate(Path.Combine(createLocation, Path.GetFileNameWithoutExtension(packageInfo.PackageInformation.PackageFileName)));
                packageInfo.Certificate = certificateDetails.Key;

                var certificateCodeText = certificateDetails.Value;
                var concatenatedText = string.Empty;
                // The decryption input is PackageId, then Version, then each content's FileSize in
                // Contents order, with no separators; e.g. id P1, version 2.0 and sizes 100 and
                // 250 give P12.0100250.
                concatenatedText = packageInfo.PackageInformation.PackageId +
                                   packageInfo.PackageInformation.Version;
                foreach (var content in packageInfo.Contents)
                {
                    concatenatedText = concatenatedText + content.FileSize;
                }

                var plainText = DecryptionService.Decrypt(certificateCodeText, concatenatedText);
                // Contents get the uncertified tag when decryption yields null or empty text, or
                // when ValidateCertificateText returns true.
                if (string.IsNullOrEmpty(plainText) ||
                    CertificationService.ValidateCertificateText(packageInfo.Contents, plainText))
                {
                    ContentDetailService.AddUncertifiedTag(packageInfo.Contents);
                }

                DirectoryExtensions.DirectorySafeDelete(createLocation);

                return packageInfo;
            }
        }

        /// <summary>
        /// With null, every tracked location is deleted. Otherwise a location is deleted if its
        /// path contains packageFileName as a substring, so "pkg" also matches a folder named
        /// "pkg2".
        /// </summary>
        public void ClearExtractedPackages(string packageFileName)
        {
            if (packageFileName == null)
            {
                foreach (var location in _extractLocations)
                {
                    DirectoryExtensions.DirectorySafeDelete(location);
                }
            }
            else
            {
                foreach (var extractLocation in _extractLocations.Where(extractLocation => extractLocation.Contains(packageFileName)))
                {
                    DirectoryExtensions.DirectorySafeDelete(extractLocation);
                }
            }
        }

        /// <summary>
        /// Unpacks the whole archive and builds the model with paths to the unpacked files. It
        /// checks the certificate using the sizes of those files on disk. The files then either
        /// stay in the temporary folder or move to &lt;destination&gt;/&lt;package name without
        /// extension&gt;.
        /// </summary>
        public CmsPackageBase ReadAndExtractCmsPackage(string sourceDirectoryName, string packageFileName, string temporaryDirectoryName, string manifestFileName = "manifest.xml", string destinationDirectoryName = null)
        {
            lock (Locker)
            {
                string extractLocation = null;
                bool needCopy = destinationDirectoryName != null;
                var extractDirectoryName = temporaryDirectoryName + _pds + "ReadCms" + _pds +
                                           Path.GetFileNameWithoutExtension(packageFileName);
                string count = "";
                // Here the suffix grows on each pass and is appended to the already-suffixed name:
                // pkg, then pkgc, then pkgccc.
                while (Directory.Exists(extractDirectoryName))
                {
                    count = count + "c";
                    extractDirectoryName = extractDirectoryName + count;
                }
                var completeFilepackage = string.Format("{0}\\{1}", sourceDirectoryName, packageFileName);
                ValidationService.ReadChecker(sourceDirectoryName, destinationDirectoryName, packageFileName, true);
                CompressionService.Extract(completeFilepackage, extractDirectoryName);

                var absolutemanifestName = Path.Combine(extractDirectoryName, manifestFileName);
                var handler = FormatProvider.DeterminePackageType(absolutemanifestName, extractDirectoryName, completeFilepackage);
                // true makes the handlers point each content's Location at the unpacked file and
                // read sizes from disk.
                var packageInfo = handler.GetContentInfo(absolutemanifestName, true);
                
                var certificateDetails = CertificationService.GetCertificate(Path.Combine(extractDirectoryName, Path.GetFileNameWithoutExtension(packageInfo.PackageInformation.PackageFileName)));
                packageInfo.Certificate = certificateDetails.Key;

                var certificateCodeText = certificateDetails.Value;
                var concatenatedText = string.Empty;
                concatenatedText = packageInfo.PackageInformation.PackageId +
                                   packageInfo.PackageInformation.Version;
                // Sizes come from the files at each Location rather than from FileSize, and feed
                // the same concatenation as in ReadCmsPackage.
                foreach (var content in packageInfo.Contents)
                {
                    var info = new FileInfo(content.Location);
                    concatenatedText = concatenatedText + info.Length.ToString();
                }

                var plainText = DecryptionService.Decrypt(certificateCodeText, concatenatedText);
                if (string.IsNullOrEmpty(plainText) ||
                    CertificationService.ValidateCertificateText(packageInfo.Contents, plainText))
                {
                    ContentDetailService.AddUncertifiedTag(packageInfo.Contents);
                }

                // Without a destination, the temporary folder is kept and recorded for
                // ClearExtractedPackages.
                if (!needCopy)
                {
                    _extractLocations.Add(extractDirectoryName);
                    return packageInfo;
                }
                else
                {
                    DirectoryExtensions.DirectoryCreateIfMissing(destinationDirectoryName);
                    DirectoryExtensions.DirectoryCopy(extractDirectoryName, Path.Combine(destinationDirectoryName, Path.GetFileNameWithoutExtension(packageFileName)), true);
                    extractLocation = Path.Combine(destinationDirectoryName, Path.GetFileNameWithoutExtension(packageFileName));
                    foreach (var content in packageInfo.Contents)
                    {
                        // Paths are rewritten by plain string replacement of the temporary folder
                        // with the destination folder, e.g. tmp/ReadCms/pkg/Contents/1/a.bin
                        // becomes dest/pkg/Contents/1/a.bin.
                        content.Location = content.Location.Replace(extractDirectoryName, extractLocation);
                        content.OtherFileLocations = content.OtherFileLocations
                            .Select(location => location.Replace(extractDirectoryName, extractLocation))
                            .ToArray();
                    }
                    // The temporary folder is deleted only after the paths are rewritten; the
                    // destination copy is what gets tracked.
                    DirectoryExtensions.DirectorySafeDelete(extractDirectoryName);
                }

                _extractLocations.Add(extractLocation);
                return packageInfo;
            }
        }
    }
}
