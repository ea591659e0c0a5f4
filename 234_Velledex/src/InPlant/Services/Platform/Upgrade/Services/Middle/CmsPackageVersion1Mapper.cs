/*
 * Turns a version 1 CMS package into an install package by walking its contents in order. For each
 * content it adds a deploy step, and at most one reboot step. It also builds a manifest and picks
 * a content class and target folder by content type. Finally it attaches a new random signature.
 * The result keeps the package ID from the CMS package information.
 */
namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Middle
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Security.Cryptography;
    using Common;
    using CmsPackage = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.CmsPackageBase;
    using Cms = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;

    /// <summary>
    /// Maps a version 1 CMS package to an install package
    /// </summary>
    public static class CmsPackageVersion1Mapper
    {
        #region Constants

        private const string LicenseFolder = "NANDData\\License\\";

        /// <summary>
        /// PDF files go to the PDF folder of the storage card.
        /// </summary>
        private const string PdfFolder = "SDMemory\\PDF\\";

        private const int SignatureLength = 10;

        #endregion

        /// <summary>
        /// Maps a CMS package to an install package
        /// </summary>
        /// <param name="cmsPackage">The CMS package</param>
        /// <returns>The install package</returns>
        public static InstallPackage Map(CmsPackage cmsPackage)
        {
            // The contents and the install steps are built in the same order as the CMS contents.
            var contents = new List<Content>();
            var installSteps = new List<InstallStep>();
            // Keeps the package to a single reboot step, placed right after the deploy step of the
            // first Reboot content. For example, A (normal), B (Reboot), C (Reboot) gives Deploy
            // A, Deploy B, Reboot, Deploy C.
            bool rebootStepAdded = false;

            foreach (Cms.Content cmsContent in cmsPackage.Contents)
            {
                // The deploy step is named by the file name without its extension, so "setup.cab"
                // gives "setup".
                installSteps.Add(new DeployInstallStep(Path.GetFileNameWithoutExtension(cmsContent.FileName)));

                if (cmsContent.InstallType == Cms.InstallType.Reboot && !rebootStepAdded)
                {
                    rebootStepAdded = true;
                    installSteps.Add(new RebootInstallStep());
                }

                var manifest = new ContentManifest();
                manifest.Id = cmsContent.Id;
                manifest.Name = cmsContent.FileName;
                manifest.Description = cmsContent.Description;
                manifest.Publisher = cmsContent.Publisher;

                // new Version throws on a string it cannot parse, so a bad version string stops
                // the whole mapping.
                var version = new Version(cmsContent.Version);
                // Version reports -1 for Build and Revision when the string has fewer parts, and
                // Math.Max turns that into 0. For example, "2.1" becomes 2, 1, 0, 0.
                manifest.Version = new ContentVersion(Math.Max(version.Major, 0), Math.Max(version.Minor, 0), Math.Max(version.Build, 0), Math.Max(version.Revision, 0));
                // Starts as an empty array; only the Application and PcContent branch fills in
                // dependencies.
                manifest.Dependency = new ContentDependency[0];
                manifest.ContentType = cmsContent.ContentTypeDetail.ContentType.ToString();

                switch (cmsContent.ContentTypeDetail.ContentType)
                {
                    case Cms.ContentType.Application:
                    case Cms.ContentType.PcContent:
                        var dependencies = new List<ContentDependency>();

                        // Content and package references both become Software dependencies, and
                        // hardware references become Hardware ones. A null list is skipped, and
                        // the reference ID fills both ID arguments.
                        if (cmsContent.ContentDependency.ContentReferences != null)
                        {
                            foreach (var reference in cmsContent.ContentDependency.ContentReferences)
                            {
                                dependencies.Add(new ContentDependency(reference.Id, reference.Id, ContentDependencyType.Software));
                            }
                        }

                        if (cmsContent.ContentDependency.HardwareReferences != null)
                        {
                            foreach (var reference in cmsContent.ContentDependency.HardwareReferences)
                            {
                                dependencies.Add(new ContentDependency(reference.Id, reference.Id, ContentDependencyType.Hardware));
                            }
                        }

                        if (cmsContent.ContentDependency.PackageReferences != null)
                        {
                            foreach (var reference in cmsContent.ContentDependency.PackageReferences)
                            {
                                dependencies.Add(new ContentDependency(reference.Id, reference.Id, ContentDependencyType.Software));
                            }
                        }

                        manifest.Dependency = dependencies.ToArray();

                        var details = new List<ContentDetail>();
                        // IsCore always comes first, followed by the type detail items in their
                        // given order; duplicate keys are kept.
                        details.Add(new ContentDetail { Key = "IsCore", Value = cmsContent.IsCore.ToString() });

                        foreach (var item in cmsContent.ContentTypeDetail.Items)
                        {
                            details.Add(new ContentDetail { Key = item.Key, Value = item.Value });
                        }

                        manifest.Details = details.ToArray();

                        contents.Add(new ApplicationContent(cmsContent.Id, manifest, cmsContent.FileName, false));
                        break;

                    case Cms.ContentType.Activation:
                        contents.Add(new ActivationContent(cmsContent.Id, manifest, new[] { cmsContent.FileName }, LicenseFolder));
                        break;

                    case Cms.ContentType.DD:
                        // For DD content, both Details and Publisher replace the values set on the
                        // manifest above.
                        manifest.Details = Mappers.ContentDetailMapper.MapDdDetails(cmsContent.ContentTypeDetail.Items);
                        manifest.Publisher = Mappers.ContentDetailMapper.GetDdManufacturer(cmsContent.ContentTypeDetail.Items);
                        contents.Add(new DdContent(cmsContent.Id, manifest, Path.GetFileNameWithoutExtension(cmsContent.FileName)));
                        break;

                    case Cms.ContentType.Firmware:
                        // Stays 0 when no item has the key; if several have it, the last one wins.
                        int swappableId = 0;

                        foreach (var item in cmsContent.ContentTypeDetail.Items)
                        {
                            if (item.Key == "SwappableId")
                            {
                                // Convert.ToInt16 throws on a non-numeric value or one outside the
                                // Int16 range.
                                swappableId = Convert.ToInt16(item.Value);
                            }
                        }

                        // In an unchecked context the cast keeps only the low byte, so 300 becomes
                        // 44.
                        contents.Add(new SwappableFirmwareContent(cmsContent.Id, manifest, (byte)swappableId));
                        break;

                    case Cms.ContentType.License:
                        manifest.Details = Mappers.ContentDetailMapper.MapLicenseDetails(cmsContent.ContentTypeDetail.Items);
                        contents.Add(new LicenseContent(cmsContent.Id, manifest, new[] { cmsContent.FileName }, LicenseFolder));
                        break;

                    case Cms.ContentType.OS:
                        // The match on "FileType" and "Cab" is exact and case-sensitive; any one
                        // matching item is enough.
                        bool isCabFile = false;

                        foreach (var item in cmsContent.ContentTypeDetail.Items)
                        {
                            if (item.Key == "FileType" && item.Value == "Cab")
                            {
                                isCabFile = true;
                            }
                        }

                        if (isCabFile)
                        {
                            // A cab OS file is added as application content with the flag set to
                            // true; Application and PcContent pass false.
                            contents.Add(new ApplicationContent(cmsContent.Id, manifest, cmsContent.FileName, true));
                        }
                        else
                        {
                            contents.Add(new OsContent(cmsContent.Id, manifest, cmsContent.FileName));
                        }
                        break;

                    case Cms.ContentType.PdfFiles:
                        contents.Add(new CommonContent(cmsContent.Id, manifest, new List<string> { cmsContent.FileName }, PdfFolder));
                        break;

                    default:
                        // Any other content type is placed in the license folder, as activation
                        // and license content are.
                        contents.Add(new CommonContent(cmsContent.Id, manifest, new List<string> { cmsContent.FileName }, LicenseFolder));
                        break;
                }
            }

            // New random bytes are drawn on each call, so mapping the same CMS package twice gives
            // two different signatures.
            var signatureBytes = new byte[SignatureLength];

            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(signatureBytes);
            }

            var signature = new InstallPackageSignature(signatureBytes);
            var packageManifest = new InstallPackageManifest(signature, installSteps.ToArray());

            return new InstallPackage(cmsPackage.PackageInformation.PackageId, packageManifest, contents.ToArray());
        }
    }
}
