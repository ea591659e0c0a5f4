/*
 * Installs and uninstalls content items by handing them to a content repository. For an install,
 * the source folder is the extraction path that the temporary file repository reports for the
 * install package, extended with a Contents folder and the content's Id. Both repositories are
 * injected and null-checked once in the constructor, and the logger comes from the static
 * LogManager. Uninstall needs no package and forwards the content unchanged.
 */
using Velledex.InPlant.Services.Platform.Upgrade.Common;
using Velledex.Dragon.Utility.Log;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Repository;
using System;
using System.IO;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Middle
{
    public class DeploymentService : IDeploymentService
    {
        private readonly ILog _log;
        private readonly IContentRepository _contentRepository;
        private readonly ITemporaryFileRepository _temporaryFileRepository;

        public DeploymentService(IContentRepository contentRepository,
                                 ITemporaryFileRepository temporaryFileRepository)
        {
            // Assigned before the null checks so each rejected argument can be logged before the
            // exception is thrown.
            _log = LogManager.Logger;
            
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

        public void Install(string installPackageId, Content content)
        {
            _log.Trace("Installing a content. Install package ID: {0}", installPackageId);

            // Checked before the path is built, because building it reads content.Id.
            if (content == null)
            {
                _log.Error("The content is null");
                throw new ArgumentNullException("content");
            }

            // Example: an extraction path of C:\pkg and an Id of abc give C:\pkg\Contents\abc on
            // Windows.
            string fileSourcePath = Path.Combine(Path.Combine(
                                        _temporaryFileRepository.GetExtractionPath(installPackageId), "Contents"), content.Id);

            _contentRepository.Install(content, fileSourcePath);

            _log.Trace("The content has been installed");
        }

        public void Uninstall(Content content)
        {
            _log.Trace("Uninstalling a content");

            _contentRepository.Uninstall(content);

            _log.Trace("The content has been uninstalled");
        }
    }
}
