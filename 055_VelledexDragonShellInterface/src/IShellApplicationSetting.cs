namespace Velledex.Dragon.Shell.Interface
{
    using System.Collections.Generic;
    using Velledex.Dragon.Controls.Interface;

    /// <summary>
    /// Represents the interface that application setting must implement.
    /// </summary>
    public interface IShellApplicationSetting
    {
        /// <summary>
        /// Gets the setting.
        /// </summary>
        /// <value>The get setting.</value>
        List<ISettingItem> Settings { get; }

        /// <summary>
        /// Gets the pages.
        /// </summary>
        /// <value>
        /// The pages.
        /// </value>
        Dictionary<string, IPage> Pages { get; }

        /// <summary>
        /// Gets the setting.
        /// </summary>
        /// <param name="pageName">Name of the page.</param>
        /// <returns>The setting page</returns>
        IPage GetSetting(string pageName);
    }
}
