/*
 * Browse-service filter that accepts a content item only when its Id matches the one id given at
 * construction; the comparison itself is done by the Cmp extension on the stored id.
 */
namespace Velledex.Dragon.TOA.Implementation
{
    using System;
    using Velledex.Dragon.Utility;
    using Velledex.InPlant.Services.Platform.Upgrade.Common;
    using Velledex.InPlant.Services.Platform.Upgrade.Services.Top;

    public class BrowseServiceFilterCriteriaById : IBrowseServiceFilterCriteria
    {
        private readonly string _id;

        public BrowseServiceFilterCriteriaById(string id)
        {
            // Empty ids are rejected as well as null ones.
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentNullException("id");
            }

            _id = id;
        }

        public bool SatisfiesCondition(Content deploymentUnit)
        {
            if (deploymentUnit == null)
            {
                throw new ArgumentNullException("deploymentUnit");
            }

            return _id.Cmp(deploymentUnit.Id);
        }
    }
}
