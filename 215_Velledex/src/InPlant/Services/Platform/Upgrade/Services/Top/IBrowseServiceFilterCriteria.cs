/*
 * Predicate contract deciding which contents a browse call keeps.
 */
namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Top
{
    using Velledex.InPlant.Services.Platform.Upgrade.Common;

	public interface IBrowseServiceFilterCriteria
	{
		bool SatisfiesCondition(Content content);
	}
}
