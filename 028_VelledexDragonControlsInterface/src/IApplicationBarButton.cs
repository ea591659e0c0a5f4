using System;

namespace Velledex.Dragon.Controls.Interface
{
    /// <summary>
    /// Encapsulates the properties for an application bar button.
    /// </summary>
    public interface IApplicationBarButton
    {
        /// <summary>
        /// Gets the file path for the image source resource in string format.
        /// </summary>
        string ImageFromResx { get; }

        /// <summary>
        /// Gets the file path for the selected image source resource in string format.
        /// </summary>
        string ImageSelectedFromResx { get; }

        /// <summary>
        /// Gets the index of the button.
        /// </summary>
        int Index { get; }

        /// <summary>
        /// Gets or sets the page that will be navigated to when the button is selected.
        /// </summary>
        /// <value>
        /// The page that this <see cref="IApplicationBarButton"/> navigates to.
        /// </value>
        IPage Page { get; set; }

        /// <summary>
        /// Gets the button text.
        /// </summary>
        string Text { get; }
    }
}
