/*
 * Exposes init parameters as a mutable string-to-string Dictionary; the property is get-only, but
 * holders can still change its entries.
 */
namespace Velledex.Dragon.Common.Interface
{
    using System.Collections.Generic;

    public interface IDragonApplicationServiceContext
    {
        #region Public Properties

        /// <summary>
        ///   Gets ApplicationInitParams.
        /// </summary>
        Dictionary<string, string> ApplicationInitParams { get; }

        #endregion
    }
}
