namespace Velledex.Dragon.Controls.Interface
{
    /// <summary>
    /// Encapsulates the properties of and supporting events for a tile usercontrol used to display a parameter title with a
    /// major-minor-units display.
    /// </summary>
    /// <remarks>
    /// This is Title configuration 4 specified in figure 9 of the DDPA Display User Interface Design Specification.
    /// </remarks>
    public interface IDialogButtonTitle : IDialogBackTitle, IDialogMajorMinorTitle, IDialogTitle
    {
        /// <summary>
        /// Gets or sets the label for the edit button.
        /// </summary>
        string ButtonName { get; set; }
    }
}
