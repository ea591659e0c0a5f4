/*
 * Converts a deserialized CMS package into an InstallPackage. Each content entry in order adds a
 * deploy step, builds a ContentManifest from its metadata and version, and is wrapped in a content
 * object chosen by its content type; device-description and license details are delegated to
 * ContentDetailMapper. At most one reboot step is added to the whole package. Each call gives the
 * package a fresh random 10-byte signature, so mapping the same input twice yields different
 * signatures. Mapping PdfDocument content also creates a folder relative to the current directory
 * as a side effect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using Velledex.InPlant.Services.Platform.Upgrade.Common;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Middle.Mappers;
using Content = Velledex.InPlant.Services.Platform.Upgrade.Common.Content;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Middle
{
    public static class CmsPackageVersion1Mapper
    {
        /// <summary>
        /// Reads only Contents and PackageInformation from the base type; steps and contents come
        /// out in the same order as cmsPackage.Contents.
        /// </summary>
        public static InstallPackage Map(Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.CmsPackageBase cmsPackage)
        {
            var contents = new List<Content>();

            var steps = new List<InstallStep>();
            // Guards against a second reboot: only the first Immediate entry gets one, placed
            // right after its deploy step. Entries A (Immediate), B (Immediate), C give Deploy A,
            // Reboot, Deploy B, Deploy C.
            var rebootCompleted = false; 
            
            foreach (var c in cmsPackage.Contents)
            {
                // The step is named by file name without extension, so "app.cab" becomes "app".
                steps.Add(new DeployInstallStep(Path.GetFileNameWithoutExtension(c.FileName)));
                if (c.InstallType == InstallType.Immediate && !rebootCompleted)
                {
                    rebootCompleted = true;
                    steps.Add(new RebootInstallStep());
                }

                // System.Version reports -1 for components the string omits, and the "> 0" checks
                // turn those into 0: "2.5" gives Major 2, Minor 5, Build -1 and Revision -1, so
                // the result is 2.5.0.0. A null or unparsable version string throws from the
                // Version constructor. Dependency starts empty and Details unset, and only some
                // cases below replace them.
                var manifest = new ContentManifest
                    {
                        Id = c.Id,
                        Name = c.FileName,
                        Description = c.Description,
                        Publisher = c.Publisher,
                        Version = new ContentVersion(new System.Version(c.Version).Major > 0 ? new System.Version(c.Version).Major : 0, new System.Version(c.Version).Minor > 0 ? new System.Version(c.Version).Minor : 0,
                                                          new System.Version(c.Version).Build > 0 ? new System.Version(c.Version).Build : 0, new System.Version(c.Version).Revision > 0 ? new System.Version(c.Version).Revision : 0),
                        Dependency = new ContentDependency[]
                            {
                            },
                        ContentType = c.ContentTypeDetail.ContentType.ToString()
                    };

                // Application and Template share one branch; Activation, Firmware, Os and
                // PdfDocument keep the empty dependency list and unset Details from above.
                switch (c.ContentTypeDetail.ContentType)
                {
                    case ContentType.Application:
                    case ContentType.Template:
                        var dependencies = new List<ContentDependency>();
                        // Each of the three reference lists may be null and is then skipped,
                        // leaving dependencies empty if all are null.
                        if (c.ContentDependency.ContentReferences != null)
                        {
                            foreach (var contentReference in c.ContentDependency.ContentReferences)
                            {
                                // The reference id is passed as both the first and second
                                // constructor argument.
                                dependencies.Add(new ContentDependency(contentReference.Id, contentReference.Id, ContentDependencyType.Application));
                            }
                        }
                        if (c.ContentDependency.HardwareReferences != null)
                        {
                            foreach (var hardwareReference in c.ContentDependency.HardwareReferences)
                            {
                                dependencies.Add(new ContentDependency(hardwareReference.Id, hardwareReference.Id, ContentDependencyType.Hardware));
                            }
                        }
                        if (c.ContentDependency.PackageReferences != null)
                        {
                            foreach (var packageReference in c.ContentDependency.PackageReferences)
                            {
                                // Package references are recorded with
                                // ContentDependencyType.Application, the same kind as content
                                // references.
                                dependencies.Add(new ContentDependency(packageReference.Id, packageReference.Id, ContentDependencyType.Application));
                            }
                        }
                        manifest.Dependency = dependencies.ToArray();
                        var applicationDetails = new List<ContentDetail>();

                        // The IsCore detail always comes first, followed by the entry's own items
                        // in their original order.
                        var isCore = new ContentDetail { Key = "IsCore", Value = c.IsCore.ToString() };
                        applicationDetails.Add(isCore);
                        
                        foreach (var detail in c.ContentTypeDetail.Items)
                        {
                            var applicationDetail = new ContentDetail { Key = detail.Key, Value = detail.Value };
                            applicationDetails.Add(applicationDetail);
                        }
                        manifest.Details = applicationDetails.ToArray();
                        // The last argument is false here and true for Os content packed as a cab
                        // below; that flag is the only difference between the two
                        // ApplicationContent constructions.
                        contents.Add(new ApplicationContent(c.Id, manifest, c.FileName, false));
                        break;
                    case ContentType.Activation:
                        // Activation, License and unrecognized content types all target the
                        // NANDData\License\ folder.
                        contents.Add(new ActivationContent(c.Id, manifest, new List<string>() { c.FileName }, "NANDData\\License\\"));
                        break;
                    case ContentType.DeviceDescription:
                        // Publisher is replaced by the manufacturer string from the details, which
                        // is empty when either the manufacturer name or id is missing, so the
                        // entry's own Publisher is overwritten even then.
                        manifest.Details = ContentDetailMapper.MapDdDetails(c.ContentTypeDetail.Items);
                        manifest.Publisher = ContentDetailMapper.GetDdManufacturer(c.ContentTypeDetail.Items);
                        contents.Add(new DdContent(c.Id, manifest, Path.GetFileNameWithoutExtension(c.FileName)));
                        break;
                    case ContentType.Firmware:
                        // Stays 0 when no SwappableId item exists; if several exist the last one
                        // wins. A non-numeric value throws FormatException and one outside Int16
                        // range throws OverflowException. The byte cast keeps the low 8 bits, so
                        // "300" becomes 44 in the default unchecked context.
                        var swappableId = 0;
                        foreach (var detail in c.ContentTypeDetail.Items)
                        {
                            if (detail.Key == "SwappableId")
                                swappableId = Convert.ToInt16(detail.Value);
                        }
                        contents.Add(new SwappableFirmwareContent(c.Id, manifest, (byte)swappableId));
                        break;
                    case ContentType.License:
                        manifest.Details = ContentDetailMapper.MapLicenseDetails(c.ContentTypeDetail.Items);
                        contents.Add(new LicenseContent(c.Id, manifest, new List<string>() { c.FileName }, "NANDData\\License\\"));
                        break;
                    case ContentType.Os:
                        var cabContainsOs = false;
                        foreach (var detail in c.ContentTypeDetail.Items)
                        {
                            // Matching is exact and case-sensitive, and any one matching item is
                            // enough to set the flag.
                            if (detail.Key == "FileType" && detail.Value == "Cab")
                            {
                                cabContainsOs = true;
                            }
                        }
                        // Os entries marked as a cab go through ApplicationContent with the flag
                        // set; all others become OsContent.
                        if (cabContainsOs)
                        {
                            contents.Add(new ApplicationContent(c.Id, manifest, c.FileName, true));
                        }
                        else
                        {
                            contents.Add(new OsContent(c.Id, manifest, c.FileName));
                        }
                        break;
                    case ContentType.PdfDocument:
                        contents.Add(new CommonContent(c.Id, manifest, new List<string>() { c.FileName }, "SDMemory\\PDF\\"));
                        // The relative path resolves against the process's current directory, and
                        // the folder is created after the content has been added.
                        if (!Directory.Exists(@"SDMemory\PDF\"))
                        {
                           Directory.CreateDirectory(@"SDMemory\PDF\");
                        }
                        break;
                    // Any content type not listed above becomes CommonContent aimed at the license
                    // folder.
                    default:
                        contents.Add(new CommonContent(c.Id, manifest, new List<string>() { c.FileName }, "NANDData\\License\\"));
                        break;
                }
            }

            // A new Random is created per call, so the signature is random bytes and is not
            // derived from the package contents.
            var random = new System.Random();
            int index;
            int signatureLength = 10;
            var signatureBytes = new byte[signatureLength];
            // Fills the array from the end: index starts at 10 and is decremented before each
            // write, so indices 9 down to 0 are set.
            for (index = signatureLength; index > 0;)
            {
                index--;
                // Next(0, 256) returns 0 to 255 inclusive, so the byte cast never truncates.
                signatureBytes[index] = (byte)random.Next(0, 256);
            }
            var packageSignature = new InstallPackageSignature(signatureBytes);
            var packageManifest = new InstallPackageManifest(packageSignature, steps.ToArray());
            return new InstallPackage(cmsPackage.PackageInformation.PackageId,packageManifest, contents.ToArray());
        }
    }
}
