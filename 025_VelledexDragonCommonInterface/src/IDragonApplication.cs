namespace Velledex.Dragon.Common.Interface
{
    using Velledex.Dragon.Controls.Interface;

    /// <summary>
    /// The four lifecycle methods have the EventHandler&lt;T&gt; shape, so they can be subscribed
    /// directly to the matching IApplicationLifecycle events.
    /// </summary>
    public interface IDragonApplication
    {
        #region Public Properties

        /// <summary>
        ///   Gets the assembly guid.
        /// </summary>
        string AssemblyGuid { get; }

        /// <summary>
        ///   Gets the name of the assembly.
        /// </summary>
        string AssemblyName { get; }

        /// <summary>
        ///   Gets the assembly path.
        /// </summary>
        string AssemblyPath { get; }

        /// <summary>
        ///   Gets the root frame.
        /// </summary>
        IFrame RootFrame { get; }

        /// <summary>
        ///   Gets or sets the root visual.
        /// </summary>
        IPage RootVisual { get; set; }

        /// <summary>
        /// Signature must stay (object, LaunchingEventArgs) to match
        /// EventHandler&lt;LaunchingEventArgs&gt;; the same holds for the three handlers below.
        /// </summary>
        void ApplicationLaunching(object sender, LaunchingEventArgs e);

        void ApplicationActivated(object sender, ActivatedEventArgs e);

        void ApplicationDeactivated(object sender, DeactivatedEventArgs e);

        void ApplicationClosing(object sender, ClosingEventArgs e);
        IPage GetPage(string pageType);
        #endregion
    }
}
