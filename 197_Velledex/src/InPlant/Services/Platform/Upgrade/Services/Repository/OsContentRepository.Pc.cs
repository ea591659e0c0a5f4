namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Repository
{
    using System;

    using Dragon.Utility.Log;
    using Dragon.Utility.Settings;
    using Common;

    /// <summary>
    /// Provides content level services for Pc.
    /// </summary>
    public class OsContentRepositoryPc : IOsContentRepository
    {
        #region Fields

        private readonly ISettings _settings;
        private readonly ILog _log;


        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="OsContentRepositoryPc"/> class.
        /// </summary>
        /// <param name="settings">The Settings interface.</param>
        /// <exception cref="ArgumentNullException">settings is null.</exception>
        public OsContentRepositoryPc(ISettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }
            // The logger comes from the static LogManager rather than the constructor, so only
            // settings is checked for null.
            this._log = LogManager.Logger;
            this._settings = settings;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Installs the specified OS contents 
        /// for a PC.
        /// </summary>
        /// <param name="osContent">The content to install.</param>
        /// <param name="sourceDirectory">Source directory path.</param>
        /// <exception cref="ArgumentNullException">
        /// osContent contains null.
        /// </exception>
        public void Install(OsContent osContent, string sourceDirectory)
        {
            if (osContent == null)
            {
                throw new ArgumentNullException("osContent");
            }
            // Only null is rejected; an empty or nonexistent directory path gets through to the
            // exception below.
            if (sourceDirectory == null)
            {
                throw new ArgumentNullException("sourceDirectory");
            }

            // Logs first so the attempt is still recorded if the caller swallows the exception.
            this._log.Info("Installing Os content for PC is not implemented now");            
            // Every call that gets past the argument checks ends here with
            // NotImplementedException, so callers must handle it and not treat Install as a
            // successful no-op.
            throw new NotImplementedException("Installing Os content for PC is not implemented now");
        }
        #endregion
    }
}
