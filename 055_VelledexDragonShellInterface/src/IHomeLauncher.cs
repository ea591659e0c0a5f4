namespace Velledex.Dragon.Shell.Interface
{
    using Velledex.Dragon.Common.Interface;

    /// <summary>
    /// Represents the interface that dragon applications must implement when 
    /// running within the context of the shell launcher.
    /// </summary>
    public interface IHomeLauncher : IShellLauncher
    {
        /// <summary>
        /// Gets the arguments.
        /// </summary>
        /// <value>The arguments.</value>
        string Arguments { get; }

        /// <summary>
        /// Gets the kind.
        /// </summary>
        /// <value>The kind.</value>
        ApplicationType Kind { get; }

        /// <summary>
        /// Gets the focused image.
        /// </summary>
        /// <value>The focused image.</value>
        string FocusedImageFilename { get; }

        /// <summary>
        /// Gets the normal image.
        /// </summary>
        /// <value>The normal image.</value>
        string NormalImageFilename { get; }

        /// <summary>
        /// Gets the pressed image.
        /// </summary>
        /// <value>The pressed image.</value>
        string PressedImageFilename { get; }
    }
}
