using System.Diagnostics.CodeAnalysis;

namespace Velledex.InPlant.Services.Platform.Upgrade.Common
{
    /// <summary>
    /// Enumerate content dependency type.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1717:OnlyFlagsEnumsShouldHavePluralNames")]
    public enum ContentDependencyType
    {
        /// <summary>
        /// Software dependency.
        /// </summary>
        Software,
        /// <summary>
        /// Hardware dependency.
        /// </summary>
        Hardware,
        /// <summary>
        /// Dependency on another content, named by its identifier.
        /// </summary>
        Content,
        /// <summary>
        /// Dependency on a swappable module, named by its module type.
        /// </summary>
        Module
    }
}
