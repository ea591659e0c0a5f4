namespace Velledex.Dragon.Shell.Interface
{
    using Velledex.Dragon.Common.Interface;

    /// <summary>
    /// Represents a home application.
    /// </summary>
    public interface IHomeTask
    {
        /// <summary>
        /// Gets the application kind.
        /// </summary>
        /// <value>The kind of the application.</value>
        ApplicationType ApplicationKind { get; }

        /// <summary>
        /// Gets the arguments.
        /// </summary>
        /// <value>
        /// The arguments.
        /// </value>
        string Arguments { get; }

        /// <summary>
        /// Gets the name of the assembly.
        /// </summary>
        /// <value>
        /// The name of the assembly.
        /// </value>
        string Assembly { get; }

        /// <summary>
        /// Gets the display.
        /// </summary>
        /// <value>
        /// The display.
        /// </value>
        string Display { get; }

        /// <summary>
        /// Gets the focused image.
        /// </summary>
        /// <value>
        /// The focused image.
        /// </value>
        string FocusedImage { get; }

        /// <summary>
        /// Gets the normal image.
        /// </summary>
        /// <value>
        /// The normal image.
        /// </value>
        string NormalImage { get; }

        /// <summary>
        /// Gets the pressed image.
        /// </summary>
        /// <value>
        /// The pressed image.
        /// </value>
        string PressedImage { get; }

        /// <summary>
        /// Gets the path.
        /// </summary>
        /// <value>
        /// The path.
        /// </value>
        string Path { get; }
    }
}
