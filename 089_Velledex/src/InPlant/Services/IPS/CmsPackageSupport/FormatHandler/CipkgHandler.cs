/*
 * Builds the package model for the older format, where each content has its own inner archive
 * carrying a cipkgmanifest.xml. GetContentInfo maps the top-level manifest first. Then, for each
 * content, it either unpacks that content's inner archive from the working directory or pulls
 * files from the inner .cipkg entry of the package. It reads the inner manifest to fill in name,
 * details, dependencies and install type, and records the size and the companion file paths. Both
 * modes write into the one working directory given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.Domain;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.InformationModel;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.InformationModel.CmsPackage;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using CmsPackageBase = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.CmsPackageBase;
using ManifestData = Velledex.InPlant.Services.IPS.CmsPackageSupport.InformationModel.ManifestData;

namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.FormatHandler
{
    internal class CipkgHandler : IFormatHandler
    {
        /// <summary>
        /// Path of the outer package archive; only the non-extracting branches use it.
        /// </summary>
        private readonly string _packageFileName;
        /// <summary>
        /// Working directory that holds the extracted manifest; inner files are unpacked here and
        /// every content path is built from it.
        /// </summary>
        private readonly string _directoryName;

        public CipkgHandler(
            string packageFileName,
            string directoryName)
        {
            _packageFileName = packageFileName;
            _directoryName = directoryName;
        }

        public CmsPackageBase GetContentInfo(string absoluteFileName, bool isExtracting = false)
        {
            CmsPackageBase packageInfo;
            ManifestData xmlPackageInfo;
            try
            {
                // Any failure in reading or mapping becomes a FormatException, which reports that
                // the manifest may be in the newer format.
                xmlPackageInfo = DeserializationService.ConvertXmlToObject<ManifestData>(absoluteFileName);
                packageInfo = MappingService.MapXmlObjectToNewCmsObject(xmlPackageInfo);
            }
            catch (Exception)
            {
                throw new FormatException("Package might be using the new format. This serializer uses the old format.");
            }
            foreach (var content in packageInfo.Contents)
            {
                List<string> extractFiles;
                var otherFileList = new List<string>();
                if (isExtracting)
                {
                    // In extract mode the inner archive is looked for in the working directory
                    // under the name from the top-level manifest, and its files are unpacked next
                    // to it.
                    var innerFileName = Path.Combine(_directoryName, content.FileName);
                    content.Location = innerFileName;
                    extractFiles = CompressionService.Extract(innerFileName, _directoryName);
                }
                else
                {
                    extractFiles = CompressionService.ExtractFromInnerZip(_packageFileName, _directoryName, ".cipkg", "cipkgmanifest.xml");
                }

                foreach (var extractFile in extractFiles)
                {
                    // The inner manifest is always read from <working
                    // directory>/cipkgmanifest.xml, whichever content is being processed.
                    if (extractFile == "cipkgmanifest.xml")
                    {
                        try
                        {
                            var specificManifest = DeserializationService.ConvertXmlToObject<ContentSpecific>(Path.Combine(_directoryName, "cipkgmanifest.xml"));
                            AddContentSpecificDetails(content, specificManifest, isExtracting);
                        }
                        catch
                        {
                            // Any error in this step, including a missing ContentName entry inside
                            // AddContentSpecificDetails, surfaces as NotSupportedException.
                            throw new NotSupportedException("Incorrect Manifest Format");
                        }
                    }
                }

                // This runs after the manifest step, so the compare uses the FileName taken from
                // ContentName; every other extracted name becomes a full path in
                // OtherFileLocations.
                foreach (var extractFile in extractFiles.Where(extractFile => extractFile != content.FileName && extractFile != "cipkgmanifest.xml"))
                {
                    otherFileList.Add(Path.Combine(_directoryName, extractFile));
                }

                if (isExtracting)
                {
                    // Uses Location, which AddContentSpecificDetails may have re-pointed to the
                    // ContentName file.
                    var info = new FileInfo(content.Location);
                    content.FileSize = info.Length;
                }
                else
                {
                    content.FileSize = CompressionService.GetFileSizeFromInnerZip(_packageFileName, ".cipkg", content.FileName);
                }
                content.OtherFileLocations = otherFileList.ToArray();
            }
            return packageInfo;
        }

        /// <summary>
        /// Overwrites FileName with the ContentName entry (First throws if there is none) and
        /// re-points Location in extract mode. It copies the details with redundancy removed, plus
        /// the dependencies. InstallType becomes Reboot only when the InstallType entry is exactly
        /// "Reboot"; any other value leaves the mapped InstallType unchanged.
        /// </summary>
        private void AddContentSpecificDetails(Content content, ContentSpecific specificManifest, bool isExtracting)
        {
            content.FileName = specificManifest.ContentTypeDetail.Items.First(x => x.Key == "ContentName").Value;
            if (isExtracting)
            {
                content.Location = Path.Combine(_directoryName, content.FileName);
            }
            content.ContentTypeDetail = specificManifest.ContentTypeDetail;
            content.ContentTypeDetail = ContentDetailService.RemoveContentRedundancy(content.ContentTypeDetail);
            content.ContentDependency = specificManifest.ContentDependency;

            if (content.ContentTypeDetail.Items.ToList().Find(f => f.Key == "InstallType") != null)
            {
                var value = content.ContentTypeDetail.Items.ToList().Find(f => f.Key == "InstallType").Value;
                if (value == "Reboot")
                {
                    content.InstallType = InstallType.Reboot;
                }
            }
        }
    }
}
