/*
 * Installs OS content by choosing a path from the file extension. A `.cab` file goes to an
 * AutoStartBasedOsContentRepository, which moves it into the updates directory. A `.nb0` image
 * goes to OsUpdater together with an image type taken from the file name's prefix. Any other
 * extension is only logged as an error and no exception is thrown, so Install returns normally
 * without having installed anything.
 */
using System;
using System.IO;

using Velledex.InPlant.Services.Platform.Upgrade.Common;
using Velledex.Dragon.Utility.Log;
using Velledex.Dragon.Utility.Settings;


namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Repository
{
    public class OsContentRepository : IOsContentRepository
    {
        #region Constants

        private const string InfrastructureFilesExtension = ".cab";
        private const string OsFilesExtension = ".nb0";

        #endregion Constants

        #region Private Fields

        private readonly ISettings _settings;
        private readonly IOsContentRepository _autoStartBasedOsContentRepository;
        private readonly ILog _log;

        #endregion Private Fields

        #region Constructors

        public OsContentRepository(ISettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            _log = LogManager.Logger;
            _settings = settings;
            // The inner repository is created here, so its settings reads happen once, at
            // construction.
            _autoStartBasedOsContentRepository = new AutoStartBasedOsContentRepository(_settings);
        }

        #endregion Constructors

        #region Public Methods

        public void Install(OsContent osContent, string sourceDirectory)
        {
            if (osContent == null)
            {
                throw new ArgumentNullException("osContent");
            }

            if (sourceDirectory == null)
            {
                throw new ArgumentNullException("sourceDirectory");
            }
            // The extension test is case-insensitive, so `UPDATE.CAB` takes this branch just like
            // `update.cab`.
            if (IsOsContentInfrastructureType(osContent))
            {
                _autoStartBasedOsContentRepository.Install(osContent, sourceDirectory);
            }
            else if (IsOsContentOsImageType(osContent))
            {
                var updater = new OsUpdater();
                // Unlike the `.cab` branch, this path does not check that the source directory
                // exists before calling the updater.
                string sourceFilePath = Path.Combine(sourceDirectory, osContent.OsFileName);
                updater.Update(sourceFilePath, GetImageType(osContent.OsFileName));
            }
            else
            {
                _log.Error("Unsupported OsContent type- {0}", osContent.OsFileName);
            }
        }
               
        #endregion Public Methods

        #region Private Methods

        private bool IsOsContentOsImageType(OsContent osContent)
        {
            string fileExtension = Path.GetExtension(osContent.OsFileName);
            // Path.GetExtension includes the dot, so for `NK.NB0` it returns `.NB0`, which
            // lowercases to `.nb0` and matches.
            if (fileExtension != null && fileExtension.ToLower() == OsFilesExtension)
            {
                return true;
            }
            return false;
        }

        private bool IsOsContentInfrastructureType(OsContent osContent)
        {
            string fileExtension = Path.GetExtension(osContent.OsFileName);
            if (fileExtension != null && fileExtension.ToLower() == InfrastructureFilesExtension)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// The prefixes are tested in order against the bare file name. `nk.nb0` gives IMAGE_NK,
        /// `EBOOT.nb0` gives IMAGE_EBOOT, and `ros.nb0` gives IMAGE_ROS. Any other name stays
        /// IMAGE_INVALID and is still passed to Update.
        /// </summary>
        private ImageType GetImageType(string imageFile)
        {
            ImageType imageType = ImageType.IMAGE_INVALID;

            if (imageFile.StartsWith("nk", StringComparison.OrdinalIgnoreCase)) imageType = ImageType.IMAGE_NK;
            else if (imageFile.StartsWith("eboot", StringComparison.OrdinalIgnoreCase)) imageType = ImageType.IMAGE_EBOOT;
            else if (imageFile.StartsWith("ros", StringComparison.CurrentCultureIgnoreCase)) imageType = ImageType.IMAGE_ROS;

            return imageType;
        }

        #endregion Private Functions
    }
}
