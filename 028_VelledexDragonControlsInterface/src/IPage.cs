using System;
using System.Drawing;

namespace Velledex.Dragon.Controls.Interface
{
    /// <summary>
    /// Inherits the navigation callbacks from IPageNavigation; Obscured and Unobscured mirror the
    /// frame events of the same names.
    /// </summary>
    public interface IPage : IPageNavigation
    {
        event EventHandler Obscured;

        event EventHandler Unobscured;

        /// <summary>
        /// Gets or sets the name of the application.
        /// </summary>
        string ApplicationName { get; set; }

        /// <summary>
        /// Gets or sets the background image. This should always be at least 240 X 240 bitmaps address consequences.
        /// </summary>
        Bitmap Background { get; set; }

        bool Fullscreen { get; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string Name { get; set; }

        /// <summary>
        /// Read-only, unlike IPageContent.Size, so a page's size cannot be set through this
        /// interface.
        /// </summary>
        Size Size { get; }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// Sets the Sub title.
        /// </summary>
        string SubTitle { get; set; }

        void BringToFront();

        /// <summary>
        /// Hides this instance.
        /// </summary>
        void Hide();

        void SaveSnapshot();

        /// <summary>
        /// Sends to back.
        /// </summary>
        void SendToBack();

        /// <summary>
        /// Shows this instance.
        /// </summary>
        void Show();
    }
}
