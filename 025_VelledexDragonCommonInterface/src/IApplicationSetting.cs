#region

using Velledex.Dragon.Controls.Interface;

#endregion

namespace Velledex.Dragon.Common.Interface
{
    /// <summary>
    /// Interface of application setting.
    /// </summary>
    public interface IApplicationSetting
    {
        #region Public Properties

        /// <summary>
        /// Gets the name of page.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the Page.
        /// </summary>
        IPage Page { get; }

        /// <summary>
        /// Gets the title of page.
        /// </summary>
        string Title { get; }

        #endregion
    }
}
