/*
 * Validates install requests, forwards them to the injected install service, and logs before and
 * after each call.
 */
using System;
using System.Collections.Generic;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Top;

namespace Velledex.InPlant.Services.Platform.Upgrade
{
    public class InstallLogic : IInstallLogic
    {
        private readonly ILog _log;
        private readonly IInstallService _installService;

        /// <summary>
        /// A null install service is logged and rejected, so the Install methods can use the field
        /// without checking it.
        /// </summary>
        public InstallLogic(IInstallService installService)
        {
            _log = LogManager.Logger;

            if (installService == null)
            {
                _log.Error("The install service is null");
                throw new ArgumentNullException("installService");
            }

            _installService = installService;
        }

        /// <summary>
        /// Rejects a null or empty uri, null content ids and a null interrupt request with argument
        /// exceptions before anything is installed. The restart and exit flags are whatever the
        /// install service reports for the listed content.
        /// </summary>
        public void Install(string uri, IEnumerable<string> contentIds, TaskInterruptRequest interruptRequest, out bool restartRequired, out bool exitRequired)
        {
            if (string.IsNullOrEmpty(uri))
            {
                _log.Error("The URI is null or empty");
                throw new ArgumentException("The URI cannot be empty", "uri");
            }

            if (contentIds == null)
            {
                _log.Error("The Content IDs is null");
                throw new ArgumentNullException("contentIds");
            }

            if (interruptRequest == null)
            {
                _log.Error("The interrupt request is null");
                throw new ArgumentNullException("interruptRequest");
            }

            _log.Trace("Installing content from {0}", uri);

            _installService.Install(uri, contentIds, out restartRequired, out exitRequired);

            _log.Trace("The content has been installed");
        }

        /// <summary>
        /// Installs everything available at the uri. Only the uri is validated, and the out flags
        /// come straight from the service; if the service throws, the completion trace is not
        /// written.
        /// </summary>
        public void Install(string uri, out bool restartRequired, out bool exitRequired)
        {
            if (string.IsNullOrEmpty(uri))
            {
                _log.Error("The URI is null or empty");
                throw new ArgumentException("The URI cannot be empty", "uri");
            }

            _log.Trace("Installing all available content from {0}", uri);

            _installService.Install(uri, out restartRequired, out exitRequired);

            _log.Trace("The available content has been installed");
        }
    }
}
