/*
 * Filter criteria that accepts every non-null content, so GetContents returns the registry's whole
 * enumeration; null content throws.
 */
namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Top
{
	using System;

	using Velledex.InPlant.Services.Platform.Upgrade.Common;

	[Serializable]
	public class BrowseServiceFilterCriteriaStub : IBrowseServiceFilterCriteria
	{
		public bool SatisfiesCondition(Content content)
		{
			if (content == null)
			{
				throw new ArgumentNullException("content");
			}

			return true;
		}
	}
}
