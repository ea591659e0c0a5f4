/*
 * Filter criteria that accept every content, rejecting only a null one with ArgumentNullException.
 */
using System;
using Velledex.InPlant.Services.Platform.Upgrade.Common;

namespace Velledex.InPlant.Services.Platform.Upgrade.Services.Top
{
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
