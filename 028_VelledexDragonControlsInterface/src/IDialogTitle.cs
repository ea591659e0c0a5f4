using System;
using System.Collections.Generic;
using System.Drawing;

namespace Velledex.Dragon.Controls.Interface
{
    /// <summary>
    /// Encapsulates the properties of and supporting events for a usercontrol to provide a standard top title area in MineProbe.
    /// </summary>
    public interface IDialogTitle
    {
        /// <summary>
        /// Signals a need to display help to the user.
        /// </summary>
        event EventHandler HelpButtonClickedEvent;

        /// <summary>
        /// Gets the data source.
        /// </summary>
        /// <value>
        /// This dependency property indicates the source to use for initializing the data-bound controls contained in this usercontrol.
        /// </value>
        IDictionary<string, object> DataSource { get; }

        /// <summary>
        /// Gets or sets a value indicating whether to allow the user to access the help display.
        /// </summary>
        /// <value>
        ///     <c>true</c> if help visible; otherwise, <c>false</c>.
        /// </value>
        bool HelpVisible { get; set; }

        /// <summary>
        /// Gets the size of the control.
        /// </summary>
        Size Size { get; }

        /// <summary>
        /// Gets or sets the location of the control.
        /// </summary>
        Point Location { get; set; }

        /// <summary>
        /// Displays the specified data source.
        /// </summary>
        /// <param name="dataSource">The data source for the control.</param>
        void Display(IDictionary<string, object> dataSource);
    }
}
