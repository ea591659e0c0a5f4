namespace Velledex.Dragon.Controls.Interface
{
    /// <summary>
    /// Encapsulates the properties of and supporting events for a tile usercontrol used to display a parameter title with a
    /// major-minor-units display.
    /// </summary>
    public interface IDialogMajorMinorTitle : IDialogTitle
    {
        /// <summary>
        /// Gets or sets the title of the control.
        /// </summary>
        /// <value>
        /// The title of the control.
        /// </value>
        string TitleMajor { get; set; }

        /// <summary>
        /// Gets or sets the minor title of the control.
        /// </summary>
        /// <value>
        /// The minor title of the control.
        /// </value>
        string TitleMinor { get; set; }

        /// <summary>
        /// Gets or sets the units title of the control.
        /// </summary>
        /// <value>
        /// The units title of the control.
        /// </value>
        string ScrollableTitle { get; set; }

        /// <summary>
        /// Gets or sets the minor title color.
        /// </summary>
        /// <value>
        /// The minor title color.
        /// </value>
        bool TitleMinorHighlight { get; set; }

        /// <summary>
        /// Gets or sets the flag indicating whether to turn off size restrictions for the title label.
        /// </summary>
        bool FullTitleScrollable { get; set; }
    }
}
