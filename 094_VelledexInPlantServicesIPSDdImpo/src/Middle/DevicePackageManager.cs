/*
 * Builds CMS packages that wrap a single DD package for either a device or a dictionary. SaveDd
 * runs first in both flows: it writes a .devinfo metadata file beside the DD files and a
 * certificate marker file in the temp folder. It then has DevicePackageSupportAdapter build the
 * .ddpkg under DdTempPath\Devices. SaveDeviceCms and SaveDictionaryCms then describe that .ddpkg
 * as one core content entry, have the shared writer produce the CMS package in a DdToolTemp temp
 * folder, copy it to the output directory or to one subfolder per serial number, and delete the
 * temp copy. All package, content and file names come from the Determine* helpers, which start
 * with HART or FF according to the protocol.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Velledex.InPlant.Services.IPS.CmsPackageSupport;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase;

using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using Velledex.InPlant.Services.IPS.DdImportService.Models;
using Velledex.InPlant.Services.IPS.DdImportService.Middle;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.Domain;
using System.Diagnostics;
using Velledex.Dragon.DevicePackageSupport.DevicePackageIM;
using Velledex.Dragon.DevicePackageSupport.Common;
using DeviceInfo = Velledex.InPlant.Services.IPS.DdImportService.Models.DeviceInfo;


namespace Velledex.InPlant.Services.IPS.DdImportService.Middle
{
    /// <summary>
    /// Every member is static and the only state is the two static fields, so callers never create
    /// an instance.
    /// </summary>
    public class DevicePackageManager
    {
        /// <summary>
        /// One package writer shared by both CMS methods; it writes each package into the
        /// DdToolTemp folder that the callers then copy from.
        /// </summary>
        private static readonly IWriter _packageWriter = new Writer();

        /// <summary>
        /// Root folder handed to the DD package adapter, which adds a Devices subfolder; each
        /// content Location below is built under the same DdTempPath\Devices path, so the two must
        /// stay in step.
        /// </summary>
        private static readonly string DdTempPath = Path.Combine(Path.GetTempPath(), "DDtemp");

        /// <summary>
        /// Builds the DD package through SaveDd, wraps it as the single core content of a CMS
        /// package named from the device ids, then delivers the package. A null serialNumbers gives
        /// one copy in outputDirectory; otherwise each serial number gets its own subfolder copy.
        /// An empty list delivers nothing, but the temp package is still deleted.
        /// </summary>
        public static void SaveDeviceCms(DeviceInfo deviceInfoHex, string outputDirectory, List<string> serialNumbers)
        {
            // Must run first, because the content Location below points into the folder where this
            // call has the .ddpkg built.
            SaveDd(deviceInfoHex);

            PackageInformation packageInfo = new PackageInformation();
            // Id and file name both take the device CMS name, e.g. HART_000026_0010_03_1_02, and
            // no extension is appended here.
            packageInfo.PackageId = DetermineDeviceCmsPackageName(deviceInfoHex);
            packageInfo.PackageFileName = DetermineDeviceCmsPackageName(deviceInfoHex);
            // Version is "1." followed by the converted DD revision, so a revision converting to 2
            // gives "1.2"; the content entry repeats the same rule.
            packageInfo.Version = "1." + TypeMapper.HextoUlong(deviceInfoHex.DdRevision);

            var contents = new[]
				{
                    new Content()
                    {
                        // Content id uses the DD package name without the fixed "_1" segment, e.g.
                        // HART_000026_0010_03_02, which also names the .ddpkg file and its
                        // Location.
                        Id = DetermineDdPackageName(deviceInfoHex),
                        FileName = DetermineDdPackageName(deviceInfoHex) + ".ddpkg",
                        Description = deviceInfoHex.DeviceName,
                        IsUpdate = false,
                        IsCore = true,
                        Location = DdTempPath + Path.DirectorySeparatorChar + "Devices" + Path.DirectorySeparatorChar + DetermineDdPackageName(deviceInfoHex) + ".ddpkg",
                        Version = "1." + TypeMapper.HextoUlong(deviceInfoHex.DdRevision),
                        ContentTypeDetail = new ContentTypeDetail()
                        {
                            ContentType = ContentType.DD,
                            Items = new Data[]
					            {
                                    new Data("ManufacturerName",deviceInfoHex.ManufacturerName),
                                    new Data("DeviceName",deviceInfoHex.DeviceName),
                                    new Data("ManufacturerId",deviceInfoHex.ManufacturerId.ToUpper()),
						            new Data("DeviceType",deviceInfoHex.DeviceType.ToUpper()),
						            new Data("DeviceRevision",deviceInfoHex.DeviceRevision.ToUpper()),
						            new Data("DdRevision",deviceInfoHex.DdRevision.ToUpper()),
						            new Data("ProtocolName",deviceInfoHex.Protocol),
						            new Data("ProtocolRevision","0"),
						            new Data("CreationDate",DateTime.Now.ToString()),
						            new Data("Flag","Certificate"),
					            }
                        },
                        AuthorInformation = new AuthorInformation()
                        {
                            CompanyInformation = new CompanyInformation()
                            {
                                Name = deviceInfoHex.ManufacturerName,
                            },
                        },
                    },
				};
            // Version-1 package model that pairs the single content entry with the package
            // information; the file name is read back from it after writing.
            CmsPackageBase packageContent = new CmsPackageVersion1(contents, packageInfo);

            string packageSourceFileRepository = Path.Combine(Path.GetTempPath(), "DdToolTemp");

            string outFolder = outputDirectory;

            // Writes the package file into packageSourceFileRepository, where the copies below
            // look for it under its PackageFileName.
            _packageWriter.CreatePackage(packageContent, packageSourceFileRepository, Path.Combine(Path.GetTempPath(), "DdToolCreator"));
            string cmsfilename = packageContent.PackageInformation.PackageFileName;

            // Null means one delivery straight into outputDirectory; overwrite is on, so an
            // existing file of that name is replaced, and the temp file is removed before
            // returning.
            if (serialNumbers == null)
            {
                File.Copy(Path.Combine(packageSourceFileRepository, cmsfilename), Path.Combine(outFolder, cmsfilename), true);
                File.Delete(Path.Combine(packageSourceFileRepository, cmsfilename));
                return;
            }

            foreach (string serialnumber in serialNumbers)
            {
                // Subfolder name is the serial number with any extension stripped, so "SN100.txt"
                // becomes "SN100".
                string outfolder = Path.GetFileNameWithoutExtension(serialnumber);
                string outputcmsdirName = Path.Combine(outFolder, outfolder);
                if (!Directory.Exists(Path.Combine(outFolder, outfolder)))
                {
                    Directory.CreateDirectory(outputcmsdirName);
                }
                File.Copy(Path.Combine(packageSourceFileRepository, cmsfilename), Path.Combine(outFolder, outfolder, cmsfilename), true);
            }
            // The temp package is removed only after every copy has been made; if a copy throws,
            // the file remains in the temp folder.
            File.Delete(Path.Combine(packageSourceFileRepository, cmsfilename));
        }

        /// <summary>
        /// Same flow as SaveDeviceCms, but for a dictionary, with the version fixed at 1.0 and
        /// names built from the protocol prefix and DictionaryName. With a Protocol starting "F"
        /// and DictionaryName "X", the package file is FF_X_1_0.cmspkg and it holds content
        /// FF_X.ddpkg.
        /// </summary>
        public static void SaveDictionaryCms(DeviceInfo deviceInfoHex, string outputDirectory, List<string> serialNumbers)
        {
            SaveDd(deviceInfoHex);

            PackageInformation packageInfo = new PackageInformation();
            packageInfo.PackageId = DetermineDictionaryName(deviceInfoHex) + "_1_0";
            packageInfo.PackageFileName = DetermineDictionaryName(deviceInfoHex) + "_1_0.cmspkg";
            packageInfo.Version = "1.0";

            var contents = new[]
				{
                    new Content()
                    {
                        // The dictionary name form is used directly here, whereas the device flow
                        // goes through DetermineDdPackageName.
                        Id = DetermineDictionaryName(deviceInfoHex),
                        FileName = DetermineDictionaryName(deviceInfoHex) + ".ddpkg",
                        Description = deviceInfoHex.DictionaryName,
                        IsUpdate = false,
                        IsCore = true,
                        Location = DdTempPath + Path.DirectorySeparatorChar + "Devices" + Path.DirectorySeparatorChar + DetermineDictionaryName(deviceInfoHex) + ".ddpkg",
                        Version = "1.0",
                        ContentTypeDetail = new ContentTypeDetail()
                        {
                            ContentType = ContentType.DD,
                            Items = new Data[]
					            {
                                    new Data("DictionaryName",deviceInfoHex.DictionaryName),
                                    new Data("DeviceName",deviceInfoHex.DeviceName),
                                    new Data("ManufacturerName",deviceInfoHex.ManufacturerName.ToUpper()),
						            new Data("ProtocolName",deviceInfoHex.Protocol),
						            new Data("CreationDate",DateTime.Now.ToString()),
						            new Data("Flag","Certificate"),
					            }
                        },
                        AuthorInformation = new AuthorInformation()
                        {
                            CompanyInformation = new CompanyInformation()
                            {
                                Name = "Velledex Process Management",
                            },
                        },
                    },
				};
            CmsPackageBase packageContent = new CmsPackageVersion1(contents, packageInfo);

            string packageSourceFileRepository = Path.Combine(Path.GetTempPath(), "DdToolTemp");

            string outFolder = outputDirectory;

            // Writes into the same DdToolTemp folder as the device flow; delivery and cleanup
            // below mirror it step for step.
            _packageWriter.CreatePackage(packageContent, packageSourceFileRepository, Path.Combine(Path.GetTempPath(), "DdToolCreator"));
            string cmsfilename = packageContent.PackageInformation.PackageFileName;

            if (serialNumbers == null)
            {
                File.Copy(Path.Combine(packageSourceFileRepository, cmsfilename), Path.Combine(outFolder, cmsfilename), true);
                File.Delete(Path.Combine(packageSourceFileRepository, cmsfilename));
                return;
            }

            foreach (string serialnumber in serialNumbers)
            {
                string outfolder = Path.GetFileNameWithoutExtension(serialnumber);
                string outputcmsdirName = Path.Combine(outFolder, outfolder);
                if (!Directory.Exists(Path.Combine(outFolder, outfolder)))
                {
                    Directory.CreateDirectory(outputcmsdirName);
                }
                File.Copy(Path.Combine(packageSourceFileRepository, cmsfilename), Path.Combine(outFolder, outfolder, cmsfilename), true);
            }
            File.Delete(Path.Combine(packageSourceFileRepository, cmsfilename));
        }

        /// <summary>
        /// Builds the .ddpkg in four steps. It writes a .devinfo metadata file next to the DD files
        /// and a certificate marker file in the temp folder. It then passes the file names,
        /// certificate, author info and a fresh DeviceInfo to the adapter, and finally deletes the
        /// .devinfo. Requires at least one entry in DdFiles and a non-null Protocol.
        /// </summary>
        private static void SaveDd(DeviceInfo deviceInfoHex)
        {
            // All DD files are taken to sit in the folder of the first one; the adapter receives
            // this folder as the source of the listed file names.
            string tempPath = Path.GetDirectoryName(deviceInfoHex.DdFiles[0]);
            DeviceInfo deviceMetaData = new DeviceInfo();

            var ddObjectBaseName = string.Empty;

            // This branch is chosen by DictionaryName being set, while the names and the
            // DeviceInfo built further down follow IsDictionary.
            if (deviceInfoHex.DictionaryName != null)
            {
                deviceMetaData.DictionaryName = deviceInfoHex.DictionaryName;
                deviceMetaData.IsDictionary = true;
                if (deviceInfoHex.DeviceName != null)
                {
                    deviceMetaData.DeviceName = deviceInfoHex.DeviceName;
                }
                // A dictionary's metadata file is named after its package, e.g. FF_X.devinfo when
                // IsDictionary is set.
                ddObjectBaseName = DetermineDdPackageName(deviceInfoHex);
            }
            else
            {
                if (deviceInfoHex.ManufacturerId != null)
                {
                    // Hex ids get a 0x prefix and the whole string is then uppercased, so "1a"
                    // becomes "0X1A".
                    deviceMetaData.ManufacturerId = string.Format("0x{0}", deviceInfoHex.ManufacturerId).ToUpper();
                }

                if (deviceInfoHex.DeviceType != null)
                {
                    deviceMetaData.DeviceType = string.Format("0x{0}", deviceInfoHex.DeviceType).ToUpper();
                }

                if (deviceInfoHex.DeviceRevision != null)
                {
                    deviceMetaData.DeviceRevision = string.Format("0x{0}", deviceInfoHex.DeviceRevision).ToUpper();
                }

                if (deviceInfoHex.DeviceName != null)
                {
                    deviceMetaData.DeviceName = deviceInfoHex.DeviceName;
                }
                if (deviceInfoHex.DdRevision != null)
                {
                    deviceMetaData.DdRevision = string.Format("0x{0}", deviceInfoHex.DdRevision).ToUpper();
                }

                // The device metadata file name joins the raw revision strings, so DeviceRevision
                // "03" and DdRevision "02" give 0302.devinfo.
                ddObjectBaseName = deviceInfoHex.DeviceRevision + deviceInfoHex.DdRevision;
            }

            // Protocol is reduced to "H" or "F" by its first letter; any other start leaves it
            // unset in the metadata.
            if (deviceInfoHex.Protocol.StartsWith("H"))
            {
                deviceMetaData.Protocol = "H";
            }

            if (deviceInfoHex.Protocol.StartsWith("F"))
            {
                deviceMetaData.Protocol = "F";
            }

            if (deviceInfoHex.ManufacturerName != null)
            {
                deviceMetaData.ManufacturerName = deviceInfoHex.ManufacturerName;
            }

            Type[] propertyTypes = new Type[] { typeof(DeviceMetaData) };

            // Serializes the metadata to XML in the DD file folder, passing DeviceMetaData as the
            // extra type; the file must exist before the adapter runs because it is listed among
            // the package files.
            SerializationService.ConvertObjectToXml(deviceMetaData, tempPath + Path.DirectorySeparatorChar + ddObjectBaseName + ".devinfo", propertyTypes);

            // Only bare file names go to the adapter, which gets tempPath separately as their
            // folder.
            var ddfiles = deviceInfoHex.DdFiles.Select(Path.GetFileName).ToList();
            ddfiles.Add(ddObjectBaseName + ".devinfo");

            // Certificate marker sits in the temp folder under the DD package name; any existing
            // file is deleted, and a new one is written with a single marker line.
            string certificatefile = (Path.GetTempPath()  + Path.DirectorySeparatorChar + DetermineDdPackageName(deviceInfoHex) + ".ddpkgCertificate");
            if (File.Exists(certificatefile))
            {
                File.Delete(certificatefile);
            }

            using (StreamWriter sw = File.CreateText(certificatefile))
            {
                sw.WriteLine("DevicePackageVelledexCertified");
            }

            DevicePackageCertificate devicePackageCertificate = new DevicePackageCertificate(Path.GetFileName(certificatefile), Path.GetDirectoryName(certificatefile));

            var devicePackageAuthorInfo = new DevicePackageAuthorInfo()
            {
                Author = "Velledex Process Management"
            };

            DeviceInfo deviceInfo;
            // This copy keeps the raw hex strings without the 0x prefix, because the helper parses
            // them with int.Parse and NumberStyles.HexNumber, which rejects a 0x prefix.
            if (deviceInfoHex.IsDictionary)
            {
                deviceInfo = new DeviceInfo()
                {
                    DictionaryName = deviceInfoHex.DictionaryName,
                    Protocol = deviceInfoHex.Protocol,
                    ManufacturerName = deviceInfoHex.ManufacturerName,
                    DeviceName = deviceInfoHex.DeviceName,
                    IsDictionary = true,
                };
            }
            else
            {
                deviceInfo = new DeviceInfo()
                {
                    ManufacturerId = deviceInfoHex.ManufacturerId,
                    ManufacturerName = deviceInfoHex.ManufacturerName,
                    DeviceType = deviceInfoHex.DeviceType,
                    DeviceRevision = deviceInfoHex.DeviceRevision,
                    DeviceName = deviceInfoHex.DeviceName,
                    DdRevision = deviceInfoHex.DdRevision,
                    Protocol = deviceInfoHex.Protocol,
                };
            }

            // The adapter builds the DD package under DdTempPath\Devices from the listed files in
            // tempPath.
            DevicePackageSupportAdapter.CreateDdPackage(
                    DdTempPath,
                    ddfiles,
                    tempPath,
                    devicePackageCertificate,
                    devicePackageAuthorInfo,
                    deviceInfo);

            // The .devinfo is only needed while the package is built; if the adapter throws, this
            // line is not reached and the file stays behind.
            FileHelper.Delete(tempPath + Path.DirectorySeparatorChar + ddObjectBaseName + ".devinfo");
        }

        /// <summary>
        /// Chooses the dictionary name form when IsDictionary is set and the device form otherwise;
        /// this name is used for the .ddpkg, the certificate file and a dictionary's .devinfo.
        /// </summary>
        private static string DetermineDdPackageName(DeviceInfo deviceInfoHex)
        {
            if (!deviceInfoHex.IsDictionary)
                return DetermineDeviceName(deviceInfoHex);
            return DetermineDictionaryName(deviceInfoHex);
        }

        /// <summary>
        /// Builds the device CMS name from the protocol prefix, then manufacturer id, device type,
        /// device revision, a fixed 1 and the DD revision. Each id is converted by
        /// TypeMapper.HextoUlong and written as zero-padded lowercase hex of 6, 4, 2 and 2 digits.
        /// Converted values 38, 16, 3 and 2 with a HART protocol give HART_000026_0010_03_1_02.
        /// </summary>
        private static string DetermineDeviceCmsPackageName(DeviceInfo deviceInfoHex)
        {
            string ddPackageName = null;

            // Only a Protocol starting with uppercase H yields HART; every other value yields FF.
            if (deviceInfoHex.Protocol.StartsWith("H"))
            {
                ddPackageName = "HART";
            }
            else
            {
                ddPackageName = "FF";
            }

            ddPackageName = ddPackageName + string.Format("_{0:x6}_{1:x4}", TypeMapper.HextoUlong(deviceInfoHex.ManufacturerId), TypeMapper.HextoUlong(deviceInfoHex.DeviceType));
            ddPackageName = ddPackageName + string.Format("_{0:x2}_1_{1:x2}", TypeMapper.HextoUlong(deviceInfoHex.DeviceRevision), TypeMapper.HextoUlong(deviceInfoHex.DdRevision));

            return ddPackageName;
        }

        /// <summary>
        /// Same as the CMS name without the fixed 1 segment, so the same values give
        /// HART_000026_0010_03_02; this names the .ddpkg and its content id.
        /// </summary>
        private static string DetermineDeviceName(DeviceInfo deviceInfoHex)
        {
            string ddPackageName = null;

            if (deviceInfoHex.Protocol.StartsWith("H"))
            {
                ddPackageName = "HART";
            }
            else
            {
                ddPackageName = "FF";
            }

            ddPackageName = ddPackageName + string.Format("_{0:x6}_{1:x4}", TypeMapper.HextoUlong(deviceInfoHex.ManufacturerId), TypeMapper.HextoUlong(deviceInfoHex.DeviceType));
            ddPackageName = ddPackageName + string.Format("_{0:x2}_{1:x2}", TypeMapper.HextoUlong(deviceInfoHex.DeviceRevision), TypeMapper.HextoUlong(deviceInfoHex.DdRevision));

            return ddPackageName;
        }

        /// <summary>
        /// Dictionary form is the protocol prefix joined to DictionaryName, e.g. FF_X; a null
        /// DictionaryName formats as empty, leaving just FF_ or HART_.
        /// </summary>
        private static string DetermineDictionaryName(DeviceInfo deviceInfoHex)
        {
            string ddPackageName = null;

            if (deviceInfoHex.Protocol.StartsWith("H"))
            {
                ddPackageName = "HART";
            }
            else
            {
                ddPackageName = "FF";
            }

            ddPackageName = ddPackageName + string.Format("_{0}", deviceInfoHex.DictionaryName);

            return ddPackageName;
        }
    }
}
