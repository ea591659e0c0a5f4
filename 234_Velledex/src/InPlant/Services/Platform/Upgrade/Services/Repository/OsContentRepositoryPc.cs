/*
 * Implements the content repository for PC. It requires settings and takes the shared logger. On
 * install it checks its arguments, logs that PC installation is unsupported and throws, so no
 * content is ever changed.
 */
using System;
using Velledex.InPlant.Services.Platform.Upgrade.Common;
using Velledex.Dragon.Utility.Settings;
using Velledex.Dragon.Utility.Log;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Repository
{
    public class OsContentRepositoryPc : IOsContentRepository
    {

        #region Private Fields

        private readonly ISettings _settings;

        private readonly ILog _log;

        #endregion
        
        #region Constructor

        public OsContentRepositoryPc(ISettings settings)
        {
            // Settings are mandatory, while the logger comes from LogManager rather than a
            // parameter.
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            _log = LogManager.Logger;
            _settings = settings;
        }

        #endregion

        #region IOsContentRepository implementation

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

            // Null arguments raise ArgumentNullException first. Any valid call logs this message
            // and then throws NotSupportedException.
            _log.Info("Installing Os content for PC is not implemented now");
            throw new NotSupportedException("Installing Os content for PC is not implemented now");
        }

        #endregion
    }
}
