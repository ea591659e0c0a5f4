namespace Velledex.Dragon.Shell.Interface
{
    using System;

    /// <summary>
    /// This class represents the event arguments the <see cref="IShellApplication" /> object can use when a
    /// shell application is launched.
    /// </summary>
    public sealed class ShellApplicationLaunchedEventArgs : EventArgs
    {
        #region Fields

        /// <summary>
        /// The shell launcher
        /// </summary>
        private IHomeLauncher launcher;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets or sets the shell launcher.
        /// </summary>
        /// <value>The shell launcher.</value>
        public IHomeLauncher ShellLauncher
        {
            // Returns the launcher given to the constructor; nothing checks it, so a null launcher
            // passed in comes back as null.
            get { return this.launcher; }
            // The setter is private, so the launcher is fixed once the args are built and handlers
            // cannot swap it.
            private set { this.launcher = value; }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ShellApplicationLaunchedEventArgs"/> class.
        /// </summary>
        /// <param name="launcher">The launcher.</param>
        public ShellApplicationLaunchedEventArgs(IHomeLauncher launcher)
        {
            // Goes through the property rather than the field so every assignment uses the one
            // private setter.
            this.ShellLauncher = launcher;
        }

        #endregion Constructors
    }

    /// <summary>
    /// A delegate for an event to launch a shell application.
    /// </summary>
    public delegate void ShellApplicationLaunchedEventHandler(object sender, ShellApplicationLaunchedEventArgs e);
}
