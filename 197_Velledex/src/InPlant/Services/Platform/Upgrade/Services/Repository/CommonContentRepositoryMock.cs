namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Repository
{
    using System;

    using Dragon.Utility.Log;
    using Common;

    /// <summary>
    /// The PC edition has no license or common-content store: these contents are registered and
    /// audited, but no file is copied.
    /// </summary>
    public class CommonContentRepositoryMock : ICommonContentRepository
    {
        private readonly ILog _log;

        public CommonContentRepositoryMock()
        {
            _log = LogManager.Logger;
        }

        public void Install(CommonContent commonContent, string sourceDirectory)
        {
            if (commonContent == null)
            {
                throw new ArgumentNullException("commonContent");
            }

            _log.Info("The common content {0} is not deployed on the PC", commonContent.Id);
        }

        public void Uninstall(CommonContent commonContent)
        {
            if (commonContent == null)
            {
                throw new ArgumentNullException("commonContent");
            }

            _log.Info("The common content {0} has nothing to remove on the PC", commonContent.Id);
        }
    }
}
