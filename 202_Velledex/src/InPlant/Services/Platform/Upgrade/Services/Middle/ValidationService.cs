namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Middle
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Velledex.Dragon.Utility.Settings;
    using Velledex.InPlant.Services.Platform.Upgrade.Common;
    using Repository;

    /// <summary>
    /// <see cref="IValidationService"/>
    /// </summary>
    public class ValidationService : IValidationService
    {
        /// <summary>
        /// The override mode key
        /// </summary>
        private const string OverrideModeKey = "OverrideMode";

        /// <summary>
        /// The temporary file repository
        /// </summary>
        private readonly ITemporaryFileRepository _temporaryFileRepository;

        /// <summary>
        /// The override mode
        /// </summary>
        private readonly bool _overrideMode;

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationService" /> class.
        /// </summary>
        /// <param name="temporaryFileRepository">The temporary file repository.</param>
        /// <param name="settings">The settings.</param>
        /// <exception cref="System.ArgumentNullException">
        /// temporaryFileRepository
        /// or
        /// settings
        /// </exception>
        /// <exception cref="System.ArgumentException">The settings should have OverrideMode value;settings</exception>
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

            this._temporaryFileRepository = temporaryFileRepository;

            // A missing OverrideMode entry is reported as a bad settings argument, so the service
            // cannot be built without that value.
            try
            {
                this._overrideMode = settings.ReadValue<bool>(
                    "8EF8AA7D-07FA-45AD-ADA4-62341F0D1AA7", OverrideModeKey);
            }
            catch (KeyNotFoundException)
            {
                throw new ArgumentException("The settings should have OverrideMode value", "settings");
            }
        }

        /// <summary>
        /// Validates the specified extracted install package.
        /// </summary>
        /// <param name="installPackage">The install package.</param>
        /// <returns>
        /// True if validation is succeeded otherwise false
        /// </returns>
        public bool Validate(InstallPackage installPackage)
        {
            // The path comes from the repository by package Id, so installPackage must not be
            // null.
            string extractionPath = this._temporaryFileRepository.GetExtractionPath(installPackage.Id);

            // The package must already be unpacked; checking the folder first gives a clearer
            // error than a failed manifest lookup.
            if (!Directory.Exists(extractionPath))
            {
                throw new DirectoryNotFoundException(extractionPath);
            }

            // The manifest must sit directly under the extraction folder; a missing manifest fails
            // the whole check by throwing, never by returning false.
            string manifestPath = extractionPath + "\\manifest.xml";
            if (!File.Exists(manifestPath))
            {
                throw new FileNotFoundException(string.Format("The manifest does not exist: {0}", manifestPath));
            }

            // Each listed content needs its own folder under "Contents", named by its Id, as the
            // packages and the deployment service spell it; an empty Contents list passes once the
            // manifest exists.
            foreach (Content content in installPackage.Contents)
            {
                string contentPath = extractionPath + "\\Contents\\" + content.Id;
                if (!Directory.Exists(contentPath))
                {
                    throw new DirectoryNotFoundException(string.Format("The content folder does not exist: {0}", contentPath));
                }
            }

            // Every failure above throws, so this method only ever returns true; callers must
            // catch the exceptions to detect an invalid package.
            return true;
        }
    }
}
