#region

using System.Collections.Generic;
using Velledex.Dragon.Controls.Interface;

#endregion

namespace Velledex.Dragon.Common.Interface
{
    /// <summary>
    /// Interface of Dragon application setting.
    /// </summary>
    public interface IDragonApplicationSetting
    {
        #region Public Properties

        /// <summary>
        /// Gets Assembly.
        /// </summary>
        string Assembly { get; }

        /// <summary>
        /// Gets Settings.
        /// </summary>
        List<IApplicationSetting> Settings { get; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the Application setting for specific page.
        /// </summary>
        /// <param name="pageName">
        /// The page Name.
        /// </param>
        /// <returns>
        /// Returns the page Name.
        /// </returns>
        IPage GetSetting(string pageName);

        #endregion
    }
}
