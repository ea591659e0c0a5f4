/*
 * Installs and uninstalls single contents of an install package through the content repository.
 * Both repositories are checked for null once, in the constructor. Install finds the content's
 * files under the package's extraction path and passes them on; uninstall hands the content
 * straight to the repository.
 */
namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Middle
{
    using System;
    using System.IO;
    using Velledex.Dragon.Utility.Log;
    using Common;
    using Repository;

    public class DeploymentService : IDeploymentService
    {
        #region Fields

        private readonly ILog _log;

        private readonly IContentRepository _contentRepository;

        private readonly ITemporaryFileRepository _temporaryFileRepository;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="contentRepository">The content repository</param>
        /// <param name="temporaryFileRepository">The temporary file repository</param>
        public DeploymentService(IContentRepository contentRepository, ITemporaryFileRepository temporaryFileRepository)
        {
            _log = LogManager.Logger;

            // The content repository is checked first, so when both arguments are null the error
            // names it.
            if (contentRepository == null)
            {
                _log.Error("The content repository is null");
                throw new ArgumentNullException("contentRepository");
            }
            if (temporaryFileRepository == null)
            {
                _log.Error("The temporary file repository is null");
                throw new ArgumentNullException("temporaryFileRepository");
            }

            _contentRepository = contentRepository;
            _temporaryFileRepository = temporaryFileRepository;
        }

        /// <summary>
        /// Installs a content
        /// </summary>
        /// <param name="installPackageId">The ID of the InstallPackage</param>
        /// <param name="content">The content to be installed</param>
        public void Install(string installPackageId, Content content)
        {
            _log.Trace("Installing a content. Install package ID: {0}", installPackageId);

            // This check must come before the path is built, since that reads content.Id.
            if (content == null)
            {
                _log.Error("The content is null");
                throw new ArgumentNullException("content");
            }

            // Content files sit under a "Contents" folder named by the content ID. For an
            // extraction path X and content ID "abc", this gives X\Contents\abc on Windows.
            var extractionPath = Path.Combine(Path.Combine(_temporaryFileRepository.GetExtractionPath(installPackageId), "Contents"), content.Id);

            _contentRepository.Install(content, extractionPath);

            _log.Trace("The content has been installed");
        }

        /// <summary>
        /// Uninstalls a content
        /// </summary>
        /// <param name="content">The content to be uninstalled</param>
        public void Uninstall(Content content)
        {
            _log.Trace("Uninstalling a content");

            // The content is passed on as given, with no null check in this method.
            _contentRepository.Uninstall(content);

            _log.Trace("The content has been uninstalled");
        }
    }
}
