using System;
using System.Drawing;

namespace Velledex.Dragon.Controls.Interface
{
    /// <summary>
    /// Hosts a page through Show(page); unlike IPage, its Size and Location are settable.
    /// </summary>
    public interface IPageContent
    {
        event EventHandler ContentClick;

        event EventHandler ContentLostFocus;

        event EventHandler Exit;

        /// <summary>
        /// Gets or sets the size.
        /// </summary>
        Size Size { get; set; }

        /// <summary>
        /// Gets or sets the location.
        /// </summary>
        Point Location { get; set; }

        /// <summary>
        /// Shows the specified page.
        /// </summary>
        /// <param name="page">The page.</param>
        void Show(IPage page);

        /// <summary>
        /// Hides this instance.
        /// </summary>
        void Hide();
    }
}
