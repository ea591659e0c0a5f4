/*
 * Decides recursively whether a content item's dependencies are met. The item is looked up through
 * the browse service with an id filter, and a missing item fails. Content dependencies are
 * required and are checked by calling this same method on the supplier id. Module dependencies act
 * as alternatives checked through the module checker, where one present module is enough.
 * Dependency types other than these two are ignored.
 */
namespace Velledex.Dragon.TOA.Implementation
{
    using System;
    using Velledex.Dragon.Swappable;
    using Velledex.Dragon.Utility.Log;
    using Velledex.InPlant.Services.Platform.Upgrade.Services.Top;

    public class DependencyChecking : IDependencyChecking
    {
        private readonly IBrowseService _browseService;
        private readonly IModuleChecking _moduleChecking;
        private readonly ILog _log;

        public DependencyChecking(IBrowseService browseService, IModuleChecking moduleChecking)
        {
            _log = LogManager.Logger;

            if(browseService == null)
            {
                _log.Error("The browse service is null");
                throw new ArgumentNullException("browseService");
            }

            if (moduleChecking == null)
            {
                _log.Error("The module checking is null");
                throw new ArgumentNullException("moduleChecking");
            }

            _browseService = browseService;
            _moduleChecking = moduleChecking;
        }

        public bool CheckDependencies(string id)
        {
            _log.Trace("Checking dependecies. Id: {0}", id);

            var isDependencySatisfied = true;

            var contents = _browseService.GetContents(new BrowseServiceFilterCriteriaById(id));

            if (contents.Length != 0)
            {
                // When several items match, only the first is examined.
                var targetContent = contents[0];
                    var isRequiredUnitPresent = true;
                    var isChoiceUnitPresent = false;
                    var hasChoiceUnit = false;

                if (targetContent.Manifest.Dependency.Length > 0)
                {
                    foreach (var depenency in targetContent.Manifest.Dependency)
                    {
                        var result = true;
                        switch (depenency.Type)
                        {
                            case Velledex.InPlant.Services.Platform.Upgrade.Common.ContentDependencyType.Content:
                                // Recursion goes as deep as the content dependency chain; the
                                // supplier's own dependencies must be satisfied too, not just its
                                // presence.
                                result = CheckDependencies(depenency.SupplierId);

                                if(result)
                                {
                                    continue;
                                }
                                isRequiredUnitPresent = false;
                                continue;

                            case Velledex.InPlant.Services.Platform.Upgrade.Common.ContentDependencyType.Module:
                                hasChoiceUnit = true;
                                // The supplier id must name a ModuleType member exactly, since the
                                // parse is case-sensitive; an unknown name makes Enum.Parse throw
                                // out of this method.
                                result = _moduleChecking.Check((ModuleType)Enum.Parse(typeof(ModuleType), depenency.SupplierId, false));

                                if (result)
                                {
                                    isChoiceUnitPresent = true;
                                }
                                continue;
                        }
                    }

                    // Example: Content A satisfied, Module X absent and Module Y present gives
                    // true; with only Module X absent, or with Content A failing, it gives false.
                    if(isRequiredUnitPresent && (isChoiceUnitPresent || !hasChoiceUnit))
                    {
                        isDependencySatisfied = true;
                    }
                    else
                    {
                        isDependencySatisfied = false;
                    }
                }
                else
                {
                    isDependencySatisfied = true;
                }
            }
            else
            {
                // An id with no matching content counts as unsatisfied, which also fails any item
                // that depends on it.
                _log.Trace("The unit with serial number: {0} isn't found", id);
                isDependencySatisfied = false;
            }

            _log.Trace("The dependency has been checked");
            return isDependencySatisfied;
        }
    }
}
