/*
 * Loads an install package by id: the constructor requires a temporary-file repository,
 * Instantiate asks it for the package's extraction directory, checks that the directory exists,
 * and then builds the package from the manifest inside it.
 */
namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Middle
{
    using System;
    using System.IO;

    using Velledex.InPlant.Services.Platform.Upgrade.Common;
    using Velledex.InPlant.Services.Platform.Upgrade.Services.Repository;

    public class OrmService : IOrmService
    {
        /// <summary>
        /// Supplies the extraction path for each package id.
        /// </summary>
        private readonly ITemporaryFileRepository _temporaryFileRepository;

        public OrmService(ITemporaryFileRepository temporaryFileRepository)
        {
            if (temporaryFileRepository == null)
            {
                throw new ArgumentNullException("temporaryFileRepository");
            }

            this._temporaryFileRepository = temporaryFileRepository;
        }

        public InstallPackage Instantiate(string installPackageId)
        {
            var extractionPath = this._temporaryFileRepository.GetExtractionPath(installPackageId);

            // Only the directory is checked here; the manifest file itself is not.
            if (!Directory.Exists(extractionPath))
            {
                throw new DirectoryNotFoundException(
                    string.Format("The path to the extraction directory is not found: {0}", extractionPath));
            }

            // A backslash separator is appended, e.g. extraction path "pkg" gives
            // "pkg\Manifest.xml".
            return InstallPackage.Create(extractionPath + @"\Manifest.xml");
        }
    }
}
