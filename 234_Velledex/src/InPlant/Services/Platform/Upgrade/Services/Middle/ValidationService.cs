using System;
using System.IO;
using Velledex.Dragon.Utility.Settings;
using Velledex.InPlant.Services.Platform.Upgrade.Common;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Repository;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Middle;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Middle
{
    /// <summary>
    /// Provides an install package service implementation.
    /// </summary>
    public class ValidationService : IValidationService
    {
        #region Constants

        private const string OverrideModeKey = "OverrideMode";

        #endregion

        #region Private Fields

        private readonly ITemporaryFileRepository _temporaryFileRepository;

        private readonly bool _overrideMode;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationService"/> class.
        /// </summary>
        /// <param name="temporaryFileRepository">The file service.</param>
        /// <param name="settings">The platform update settings. The settings should have
        /// the OverrideMode value - a boolean parameter which defines whether
        /// negative version comparisons do match.</param>
        /// <exception cref="System.ArgumentNullException">
        /// Any of the parameters is null.
        /// </exception>
        /// <exception cref="System.ArgumentException">The settings does not have override
        /// mode value.</exception>
        public ValidationService(ITemporaryFileRepository temporaryFileRepository, ISettings settings)
        {
            if (temporaryFileRepository == null)
            {
                throw new ArgumentNullException("temporaryFileRepository");
            }

            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            _temporaryFileRepository = temporaryFileRepository;

            try
            {
                // A missing key must surface as KeyNotFoundException to be turned into the
                // ArgumentException; other read failures pass through unchanged.
                _overrideMode = settings.ReadValue<bool>(
                    "8EF8AA7D-07FA-45AD-ADA4-62341F0D1AA7", OverrideModeKey);
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                throw new ArgumentException(
                    "The settings should have OverrideMode value", "settings");
            }
        }
        #endregion

        #region IValidationService Members

        /// <summary>
        /// Validates an install package for compliance to the defined format.
        /// </summary>
        /// <param name="installPackage">The install package to validate.</param>
        /// <returns>
        /// A boolean value indicating whether the specified install package is valid. 
        /// <c>true</c> - the install package is valid; <c>false</c> - the install package is not valid.
        /// </returns>
        /// <exception cref="System.IO.DirectoryNotFoundException">The extraction folder or a content folder is not found.</exception>
        /// <exception cref="System.IO.FileNotFoundException">No manifest exists.</exception>
        public bool Validate(InstallPackage installPackage)
        {
            string extractionPath =
                _temporaryFileRepository.GetExtractionPath(installPackage.Id);

            if (!Directory.Exists(extractionPath))
            {
                throw new DirectoryNotFoundException(extractionPath);
            }
            
            // Paths are joined with a backslash, so the check depends on a Windows separator.
            string manifest = extractionPath + "\\manifest.xml";

            if (!File.Exists(manifest))
            {
                throw new FileNotFoundException(
                    string.Format(
                        "The manifest does not exist: {0}", manifest));
            }

            // Each content must have a folder named after its id under contents; an empty content
            // list passes.
            foreach (Content content in installPackage.Contents)
            {
                string contentFolder = extractionPath + "\\contents\\" + content.Id;

                if (!Directory.Exists(contentFolder))
                {
                    throw new DirectoryNotFoundException(
                        string.Format(
                            "The content folder does not exist: {0}", contentFolder));
                }
            }

            // Returns true or throws, never false.
            return true;
        }

        #endregion
    }
}
