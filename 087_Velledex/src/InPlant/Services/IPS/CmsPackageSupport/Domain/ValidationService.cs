using System;
using System.IO;
using CmsPackage = Velledex.InPlant.Services.IPS.CmsPackageSupport.InformationModel.CmsPackage;
using ContentType =
    Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content.ContentType;
using VersionedCmsPackage = Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase;

namespace Velledex.InPlant.Services.IPS.CmsPackageSupport.Domain
{
    public static class ValidationService
    {
        /// <summary>
        /// Fields are checked in a fixed order and the first null found throws, so only one problem
        /// is reported per call. Only null is rejected; empty strings pass.
        /// </summary>
        public static void WriteChecker(CmsPackage.CmsPackageBase cmsPackage, string directoryName)
        {
            // Check for Valid entry in File name of package amd Version
            if (cmsPackage.PackageName == null)
            {
                // The string given here becomes the parameter name of the exception, not its
                // message.
                throw new ArgumentNullException("Null or Empty Package Name");
            }

            if (cmsPackage.Version == null)
            {
                throw new ArgumentNullException("Null or Empty Package Version");
            }

            // Check for Valid entry in Content Name, Location and Version

            if (cmsPackage.ContentItem.Name == null)
            {
                throw new ArgumentNullException("Null or Empty Content Name");
            }

            if (cmsPackage.ContentItem.Location == null)
            {
                throw new ArgumentNullException("Null orEmpty Content Location");
            }

            if (cmsPackage.ContentItem.Version == null)
            {
                throw new ArgumentNullException("Null orEmpty ContentVersion");
            }

            //Check for Valid entry in Company Name
            if (cmsPackage.ManifestData.ContactInformation.CompanyInformation.Name == null)
            {
                throw new ArgumentNullException("Null or Empty Company Name");
            }

            // Check whether the Directory where the deploy package is to be extracted exists or not. If does not exists
            // try to create new else throw an exception

            if (!Directory.Exists(directoryName))
            {
                try
                {
                    Directory.CreateDirectory(directoryName);
                }
                catch
                {
                    // The original exception is discarded, so the real cause (access denied, bad
                    // characters, too long) is lost.
                    throw new IOException("Invalid Path");
                }
            }

            // Check whether the Source file exists from where the package is to be created

            if (!File.Exists(cmsPackage.ContentItem.Location.LocalPath))
            {
                throw new ArgumentException("Invalid Content Location");
            }
        }

        /// <summary>
        /// Unlike the overload above, this one deletes an existing package file in the temporary
        /// folder, so running it is not free of side effects.
        /// </summary>
        public static void WriteChecker(VersionedCmsPackage.CmsPackageBase cmsPackage, string directoryName, string temporaryDirectoryName)
        {
            // Check for Valid entry in File name of package
            if (cmsPackage.PackageInformation.PackageFileName == null)
            {
                throw new ArgumentNullException("Null or Empty Package Name");
            }

            // Check whether the Directory where the deploy package is to be extracted exists or not. If does not exists
            // try to create new else throw an exception

            if (!Directory.Exists(directoryName))
            {
                try
                {
                    Directory.CreateDirectory(directoryName);
                }
                catch
                {
                    throw new IOException("Invalid Path");
                }
            }

            if (!Directory.Exists(temporaryDirectoryName))
            {
                try
                {
                    Directory.CreateDirectory(temporaryDirectoryName);
                }
                catch
                {
                    throw new IOException("Invalid Path");
                }
            }

            //  If similar Package is already present delete it and create a fresh one
            if (File.Exists(Path.Combine(temporaryDirectoryName, cmsPackage.PackageInformation.PackageFileName)))
            {
                try
                {
                    File.Delete(Path.Combine(temporaryDirectoryName, cmsPackage.PackageInformation.PackageFileName));
                }
                catch (Exception)
                {
                    // Any failure to delete, including a file lock, is reported as
                    // AccessViolationException without message or inner exception.
                    throw new AccessViolationException();
                }
            }

            // Check for Valid entry in Content Name, Location and Version

            foreach (VersionedCmsPackage.Content.Content contentItem in cmsPackage.Contents)
            {
                // Settings and Excel content need only a name and an existing file; other content
                // types also need a version.
                if (contentItem.ContentTypeDetail.ContentType == ContentType.SettingsFile ||
                    contentItem.ContentTypeDetail.ContentType == ContentType.Excel)
                {
                    if (contentItem.FileName == null)
                    {
                        throw new ArgumentNullException("Null or Empty Content Name");
                    }

                    if (contentItem.Location == null)
                    {
                        throw new ArgumentNullException("Null orEmpty Content Location");
                    }

                    if (!File.Exists(contentItem.Location))
                    {
                        throw new ArgumentException("Invalid Content Location");
                    }
                }
                else
                {
                    if (contentItem.FileName == null)
                    {
                        throw new ArgumentNullException("Null or Empty Content Name");
                    }

                    if (contentItem.Location == null)
                    {
                        throw new ArgumentNullException("Null orEmpty Content Location");
                    }

                    if (contentItem.Version == null)
                    {
                        throw new ArgumentNullException("Null orEmpty ContentVersion");
                    }

                    //Check for Valid entry in Company Name
                    if (contentItem.AuthorInformation != null &&
                        (contentItem.AuthorInformation.CompanyInformation != null &&
                         contentItem.AuthorInformation.CompanyInformation.Name == null))
                    {
                        throw new ArgumentNullException("Null or Empty Company Name");
                    }
                }

                // Runs for every content type, so settings and Excel items are checked for
                // existence twice.
                if (!File.Exists(contentItem.Location))
                {
                    throw new ArgumentException("Invalid Content Location");
                }
            }
        }

        /// <summary>
        /// Same as the first WriteChecker, without the version and company checks.
        /// </summary>
        public static void WriteActivationChecker(CmsPackage.CmsPackageBase cmsPackage, string directoryName)
        {
            // Check for Valid entry in File name of package
            if (cmsPackage.PackageName == null)
            {
                throw new ArgumentNullException("Null or Empty Package Name");
            }

            // Check for Valid entry in Content Name and Location

            if (cmsPackage.ContentItem.Name == null)
            {
                throw new ArgumentNullException("Null or Empty Content Name");
            }

            if (cmsPackage.ContentItem.Location == null)
            {
                throw new ArgumentNullException("Null orEmpty Content Location");
            }

            // Check whether the Directory where the deploy package is to be extracted exists or not. If does not exists
            // try to create new else throw an exception

            if (!Directory.Exists(directoryName))
            {
                try
                {
                    Directory.CreateDirectory(directoryName);
                }
                catch
                {
                    throw new IOException("Invalid Path");
                }
            }

            // Check whether the Source file exists from where the package is to be created

            if (!File.Exists(cmsPackage.ContentItem.Location.LocalPath))
            {
                throw new ArgumentException("Invalid Content Location");
            }
        }

        /// <summary>
        /// Paths are joined with a literal backslash, which matches Windows CE paths; a sourcePath
        /// ending in a separator gives a doubled one.
        /// </summary>
        public static void ReadChecker(string sourcePath, string extractPath, string packageName, bool isDeletingExisting = false)
        {
            // Check whether the Directory where package is present from where it is to be read exists or not. If does not exists
            // throw an exception
            if (!Directory.Exists(sourcePath))
            {
                throw new IOException("Invalid Source Path");
            }

            // Check wheteher the zip exists in the SourcePath or not

            if (!File.Exists(sourcePath + "\\" + packageName))
            {
                throw new FileNotFoundException("Invalid Zip Name");
            }
            // Check whether the Directory where the deploy package is to be extracted exists or not. If does not exists
            // try to create new else throw an exception

            if (extractPath == null) {
                return;
            }
            if (!Directory.Exists(extractPath))
            {
                try
                {
                    Directory.CreateDirectory(extractPath);
                }
                catch
                {
                    throw new IOException("Invalid Destination Path");
                }
            }

            // Check for existance of Folder with the same name as package before extracting. If exists then delete it
            // when requested, else throw an exception

            if (Directory.Exists(extractPath + "\\" + Path.GetFileNameWithoutExtension(packageName)))
            {
                if (isDeletingExisting)
                {
                    // Recursive delete removes everything below that folder and cannot be undone.
                    Directory.Delete(extractPath + "\\" + Path.GetFileNameWithoutExtension(packageName), true);
                }
                else
                {
                    // Refuses to extract over an existing folder unless the caller opts in with
                    // isDeletingExisting.
                    throw new ArgumentException("Invalid Destination Path");
                }
            }
        }
    }
}
