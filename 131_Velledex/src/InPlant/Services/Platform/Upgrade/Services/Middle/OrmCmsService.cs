/*
 * Builds an InstallPackage from a package that has already been extracted to disk. Instantiate
 * asks the temporary file repository for the package's extraction folder, checks that it exists
 * and deserializes its manifest.xml as CmsPackageBase with CmsPackageVersion1 supplied as an extra
 * type. The result is then handed to CmsPackageVersion1Mapper. Extraction must therefore be done
 * before Instantiate is called, and only a manifest that yields CmsPackageVersion1 is accepted.
 */
using System;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Repository;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase;
using Velledex.InPlant.Services.Platform.Upgrade.Common;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel;
using Velledex.InPlant.Services.IPS.CmsPackageSupport.Domain;
using System.IO;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Middle
{
    public class OrmCmsService : IOrmService
    {
        /// <summary>
        /// The constructor rejects null, so this field is never null once an instance exists.
        /// </summary>
        private readonly ITemporaryFileRepository _temporaryFileRepository;

        public OrmCmsService(ITemporaryFileRepository temporaryFileRepository)
        {
            if (temporaryFileRepository == null)
            {
                throw new ArgumentNullException("temporaryFileRepository");
            }
            _temporaryFileRepository = temporaryFileRepository;
        }

        /// <summary>
        /// Fails with DirectoryNotFoundException for a missing folder, ArgumentException for a
        /// missing or unreadable manifest and FormatException for an unsupported manifest type;
        /// exceptions from the mapper pass through unchanged.
        /// </summary>
        public InstallPackage Instantiate(string installPackageId)
        {
            var extractionPath = _temporaryFileRepository.GetExtractionPath(installPackageId);
            if (!Directory.Exists(extractionPath))
            {
                throw new DirectoryNotFoundException(string.Format("The path to the extraction directory is not found: {0}", extractionPath));
            }
            // The manifest name is fixed as manifest.xml at the root of the extraction folder.
            var cmsPackage = CreateCmsPackage(Path.Combine(extractionPath, "manifest.xml"));
            return MapCmsPackageToInstallPackage(cmsPackage);
        }

        private CmsPackageBase CreateCmsPackage(string fileName)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }
            if(!File.Exists(fileName))
            {
                throw new ArgumentException("The specified file is not found", "fileName");
            }
            CmsPackageBase cmsPackageInformation;
            // CmsPackageVersion1 is passed with the base type so the deserialized result can be
            // that derived type, which the mapping step requires.
            Type[] extraTypes = { typeof(CmsPackageVersion1) };
            try
            {
                cmsPackageInformation = DeserializationService.ConvertXmlToObject<CmsPackageBase>(fileName, extraTypes);
                
            }
            catch (Exception)
            {
                // Any deserialization failure becomes an ArgumentException with the message
                // "IncorrectManifestFormat"; the original exception is not attached as an inner
                // exception.
                throw new ArgumentException("IncorrectManifestFormat");
            }
            return cmsPackageInformation;
        }
        
        /// <summary>
        /// Only CmsPackageVersion1 is mapped; the base type, any other derived type or null leaves
        /// installPackage null and ends in a FormatException.
        /// </summary>
        private InstallPackage MapCmsPackageToInstallPackage(CmsPackageBase cmsPackage)
        {
            InstallPackage installPackage = null;
            if(cmsPackage is CmsPackageVersion1)
            {
                installPackage = CmsPackageVersion1Mapper.Map(cmsPackage);
            }
            if(installPackage == null)
            {
                throw new FormatException("Invalid CMS-Package format.");
            }

            return installPackage;
        }
    }
}
