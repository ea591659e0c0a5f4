/*
 * Builds the package model for the newer format, whose manifest deserializes polymorphically as
 * CmsPackageVersion1. When extracting, each content's files are found under Contents/<content Id>
 * in the working directory. The file matching FileName becomes Location and the rest become
 * OtherFileLocations. Otherwise only FileSize is filled in, read from the outer archive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.Domain;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase;

namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.FormatHandler
{
    internal class MultiContentHandler : IFormatHandler
    {
        private readonly string _packageFileName;
        private readonly string _directoryName;
        public MultiContentHandler(
            string packageFileName,
            string directoryName)
        {
            _packageFileName = packageFileName;
            _directoryName = directoryName;
        }

        public CmsPackageBase GetContentInfo(string absoluteFileName, bool isExtracting = false)
        {
            CmsPackageBase packageInfo;
            Type[] types;
            try
            {
                // Listing the known type lets the serializer resolve the root's xsi:type; any
                // failure becomes NotSupportedException.
                types = new Type[] { typeof(CmsPackageVersion1) };
                packageInfo = DeserializationService.ConvertXmlToObject<CmsPackageBase>(absoluteFileName, types);
            }
            catch (Exception)
            {
                throw new NotSupportedException("Incorrect Manifest Format");
            }
            foreach (var content in packageInfo.Contents)
            {
                if (isExtracting)
                {
                    // For example, working directory tmp/ReadCms/pkg and Id 7 give
                    // tmp/ReadCms/pkg/Contents/7.
                    var directoryPath = Path.Combine(_directoryName + Path.DirectorySeparatorChar + "Contents", content.Id);
                    var otherFileList = new List<string>();
                    foreach (var file in Directory.GetFiles(directoryPath))
                    {
                        if (Path.GetFileName(file) == content.FileName)
                        {
                            content.Location = file;
                        }
                        else
                        {
                            otherFileList.Add(file);
                        }
                    }

                    content.OtherFileLocations = otherFileList.ToArray();
                    // The size is taken from whatever Location holds after the scan; if no file
                    // matched, that is the deserialized value.
                    var info = new FileInfo(content.Location);
                    content.FileSize = info.Length;
                }
                else
                {
                    // Not extracting: OtherFileLocations is left as deserialized, and the size is
                    // looked up by FileName in the outer archive.
                    content.FileSize = CompressionService.GetFileSizeFromZip(_packageFileName, content.FileName);
                }
            }
            return packageInfo;
        }
    }
}
