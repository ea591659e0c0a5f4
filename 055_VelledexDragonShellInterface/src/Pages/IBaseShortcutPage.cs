namespace Velledex.Dragon.Shell.Interface.Pages
{
    using System;
    using Velledex.Dragon.Controls.Interface;

    /// <summary>
    /// The IShortcutPage interface
    /// </summary>
    public interface IBaseShortcutPage
    {
        /// <summary>
        /// Occurs when [dithered overlay click].
        /// </summary>
        event EventHandler DitheredOverlayClick;

        /// <summary>
        /// Gets the return page.
        /// </summary>
        /// <value>
        /// The return page.
        /// </value>
        IPage ReturnPage { get; }

        /// <summary>
        /// Hides the operation.
        /// </summary>
        void HideOperation();

        /// <summary>
        /// Shows the operation.
        /// </summary>
        void ShowOperation();
    }
}
