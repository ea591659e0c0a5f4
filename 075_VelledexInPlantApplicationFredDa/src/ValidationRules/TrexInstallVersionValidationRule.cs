/*
 * Compares each selected entitled content with every installed content of the same identity. It
 * warns when the installed version is newer than or equal to the one offered. DD packages match
 * when their Ids agree after dropping the last three characters; other types need identical Ids.
 * One result object is updated across all pairs, so it reflects the last pair that changed it.
 */
using System;
using System.Linq;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Types;

namespace Velledex.InPlant.Application.Fred.DataAccessServices.ValidationRules
{
    public class TrexInstallVersionValidationRule : IValidationRule<IPlatform>
    {
        public ValidationResult Validate(IPlatform args)
        {
            var result = new ValidationResult();

            try
            {
                foreach (var entitled in args.EntitledContents)
                {
                    if (entitled.IsSelected)
                    {
                        foreach (var installed in args.InstalledContents)
                        {
                            var compareDdModified = false;

                            if (entitled.ContentType == Content.DdPackage && installed.ContentType == Content.DdPackage)
                            {
                                // Example: "PKG100003" offered and "PKG100001" installed both
                                // reduce to "PKG100" and match. Substring throws for Ids under
                                // three characters, which ends the whole check through the catch.
                                compareDdModified = entitled.Id.Substring(0, entitled.Id.Count() - 3).Equals(installed.Id.Substring(0, installed.Id.Count() - 3));
                            }

                            else
                            {
                                compareDdModified = entitled.Id.Equals(installed.Id);
                            }


                            if (compareDdModified)
                            {
                                // An empty or null version counts as 0.0. A malformed string makes
                                // the Version constructor throw, which also ends the check.
                                var version = new Version(string.IsNullOrEmpty(entitled.Version) ? "0.0" : entitled.Version);
                                var blockVersion = new Version(string.IsNullOrEmpty(installed.Version) ? "0.0" : installed.Version);
                                // Positive when the installed version is newer. Installed 2.1
                                // against offered 2.0 gives 1 and a lower-version warning.
                                var comparity = blockVersion.CompareTo(version);

                                if (comparity > 0)
                                {
                                    result.IsError = false;
                                    result.IsWarning = true;
                                    result.PropertyName = "Version";
                                    result.ValidationMessage = string.Format(LanguageResources.MainResources.ValidateInstallLowerVersion, entitled.Name);
                                    result.SuggestionMessage = string.Format(LanguageResources.MainResources.ValidateInstallLowerVersionMessage, entitled.Name);
                                }
                                if (comparity == 0)
                                {
                                    result.IsError = false;
                                    result.IsWarning = true;
                                    result.PropertyName = "Version";
                                    result.ValidationMessage = string.Format(LanguageResources.MainResources.ValidateInstalledSameVersion, entitled.Name);
                                    result.SuggestionMessage = string.Format(LanguageResources.MainResources.ValidateInstalledSameVersionMessage, entitled.Name);
                                }
                                // An upgrade only clears IsError and sets the property. IsWarning
                                // keeps whatever an earlier pair set, so one warning survives
                                // later upgrades in the same run.
                                if (blockVersion < version)
                                {
                                    result.IsError = false;
                                    result.PropertyName = "Version";
                                }

                                // Master license types never warn, even when the installed version
                                // is equal or newer. This runs last so it overrides any warning
                                // set just above.
                                if(entitled.ContentType == Content.MasterLicense || entitled.ContentType == Content.MasterLicense2)
                                {
                                    result.IsError = false;
                                    result.IsWarning = false;
                                    result.PropertyName = "Version";
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // With no matching pair, the result is returned as it was constructed.
            return result;
        }
    }
}
