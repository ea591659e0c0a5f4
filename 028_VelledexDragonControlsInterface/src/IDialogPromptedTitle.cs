namespace Velledex.Dragon.Controls.Interface
{
    /// <summary>
    /// Encapsulates the properties of and supporting events for a tile usercontrol used to display a parameter title with an
    /// embedded variant prompt.
    /// </summary>
    /// <remarks>
    /// This is Title configuration 3 specified in figure 9 of the DDPA Display User Interface Design Specification.
    /// </remarks>
    public interface IDialogPromptedTitle : IDialogTitle
    {
        /// <summary>
        /// Gets or sets the prompt string.
        /// </summary>
        /// <value>
        /// The prompt string.
        /// </value>
        string Prompt { get; set; }
    }
}
