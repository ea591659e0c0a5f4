namespace Velledex.Dragon.Shell.Interface.Pages
{
    using System;
    using Velledex.Dragon.Shell.Interface.Settings;

    /// <summary>
    /// The IShortcutPage interface
    /// </summary>
    public interface IShortcutPage : IBaseShortcutPage
    {
        /// <summary>
        /// Occurs when [shortcut bar home click].
        /// </summary>
        event EventHandler<ShortcutBarEventArgs> ShortcutBarHomeClick;
    }
}
