using System;
using System.IO;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.Domain;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase;
using Velledex.InPlant.Services.Platform.Upgrade.Common;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Middle.Mappers;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Repository;
using System.Linq;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Middle
{
    /// <summary>
    /// Provides a cms service implementation using the 'Object-Relational Mapper' design pattern.
    /// </summary>
    public class OrmCmsService : IOrmService
    {
        #region Private Fields

        private readonly ITemporaryFileRepository _temporaryFileRepository;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OrmCmsService"/> class.
        /// </summary>
        /// <param name="temporaryFileRepository">The temporary file repository.</param>
        /// <exception cref="System.ArgumentNullException">The temporary file repository is null.</exception>
        public OrmCmsService(ITemporaryFileRepository temporaryFileRepository)
        {
            if (temporaryFileRepository == null)
            {
                throw new ArgumentNullException("temporaryFileRepository");
            }

            _temporaryFileRepository = temporaryFileRepository;
        }

        #endregion

        #region IOrmService Members
        
        /// <summary>
        /// Instantiates an install package object from the extraction folder specified by the 
        /// specified install package id.
        /// </summary>
        /// <param name="installPackageId">The ID of the install package to instantiate from.</param>
        /// <returns>
        /// The instantiated install package object.
        /// </returns>
        /// <exception cref="System.IO.DirectoryNotFoundException">
        /// The path to the extraction folder is not found.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// The manifest is not found or is not correctly formatted.
        /// </exception>
        /// <exception cref="System.FormatException">
        /// The manifest is not of a supported CMS-Package format.
        /// </exception>
        public InstallPackage Instantiate(string installPackageId)
        {
            // The extraction folder must already hold the unpacked manifest, so UnpackingService
            // must run first.
            string extractionPath = _temporaryFileRepository.GetExtractionPath(installPackageId);

            if (!Directory.Exists(extractionPath))
            {
                throw new DirectoryNotFoundException(
                    string.Format(
                        "The path to the extraction directory is not found: {0}", extractionPath));
            }

            // The manifest is expected at the root of the extraction folder under this exact file
            // name.
            CmsPackageBase cmsPackage = CreateCmsPackage(Path.Combine(extractionPath, "manifest.xml"));

            return MapCmsPackageToInstallPackage(cmsPackage);
        }

        #endregion

        #region Private Methods

        private CmsPackageBase CreateCmsPackage(string fileName)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }

            if (!(File.Exists(fileName)))
            {
                throw new ArgumentException("The specified file is not found", "fileName");
            }

            CmsPackageBase result;

            // Only the types listed here can be deserialized; a new manifest version must be added
            // both here and in MapCmsPackageToInstallPackage.
            Type[] knownTypes = new[] 
            { 
                typeof(CmsPackageVersion1)
            };

            // Every deserialization failure is turned into the same ArgumentException, and the
            // inner exception is dropped.
            try
            {
                result = DeserializationService.ConvertXmlToObject<CmsPackageBase>(fileName,
                                                                                   knownTypes);
            }
            catch (Exception)
            {
                // get rid of all bad manifests 
                throw new ArgumentException("IncorrectManifestFormat");
            }

            return result;
        }

        private InstallPackage MapCmsPackageToInstallPackage(CmsPackageBase cmsPackage)
        {
            InstallPackage result = null;
            
            // An unrecognized subtype leaves result null, and that ends in the FormatException
            // below.
            if (cmsPackage is CmsPackageVersion1)
            {
                result = CmsPackageVersion1Mapper.Map(cmsPackage);
            }

            if (result == null)
            {
                throw new FormatException("Invalid CMS-Package format.");
            }

            return result;
        }

        #endregion
    }
}
