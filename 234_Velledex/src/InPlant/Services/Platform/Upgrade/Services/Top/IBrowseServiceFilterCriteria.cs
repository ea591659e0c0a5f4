using Velledex.InPlant.Services.Platform.Upgrade.Common;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Top
{
    /// <summary>
    /// An interface for Browse Service Filter Criteria.
    /// </summary>
    public interface IBrowseServiceFilterCriteria
    {
        /// <summary>
        /// Determines whether the specifed conditional is satified.
        /// </summary>
        /// <param name="content">The conditional.</param>
        /// <returns>
        ///   <c>True</c> if conditional is satisfied; otherwise, <c>false</c>.
        /// </returns>
        bool SatisfiesCondition(Content content);
    }
}
