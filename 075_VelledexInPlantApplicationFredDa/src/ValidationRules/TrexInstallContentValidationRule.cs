/*
 * Checks a platform's entitled contents before install and returns one combined result. Three
 * checks run in order. The first finds duplicate entries with the same Id, content type and target
 * platform. The second finds DD packages whose Ids match once the last three characters are
 * dropped. The third finds firmware whose module id conflicts with the module found among the
 * swappables. Each failing check sets the error flag, which never goes back to false, and
 * overwrites the messages, so the returned text comes from the last failure found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Types;

namespace Velledex.InPlant.Application.Fred.DataAccessServices.ValidationRules
{
    public class TrexInstallContentValidationRule : IValidationRule<IPlatform>
    {
        /// <summary>
        /// Marker values that record which module kind the swappable scan found; 0 means neither.
        /// </summary>
        const int FcModule = 6;
        const int FcPlusModule = 7;
        /// <summary>
        /// Used as serial-number prefixes for swappables and as substrings looked for in firmware
        /// Ids.
        /// </summary>
        private const string FcModuleId = "2301";
        private const string FcPlusModuleId = "2302";

        public ValidationResult Validate(IPlatform args)
        {
            var isError = false;
            var isWarning = false;
            var message = string.Empty;
            var changeInfo = string.Empty;
            var name = string.Empty;

            try
            {

                //Same version
                foreach (var content in args.EntitledContents)
                {
                    //Logic to check if the updates in the list are not using the same version
                    var versionCounter = args.EntitledContents.FindAll(item => item.Id == content.Id
                                                                               && item.ContentType ==
                                                                               content.ContentType
                                                                               &&
                                                                               item.TargetPlatform ==
                                                                               content.TargetPlatform);
                    // FindAll includes the entry itself, so a count above 1 means at least one
                    // other entry shares its Id, type and target platform.
                    if (versionCounter.Count > 1)
                    {
                        isError = true;
                        changeInfo = LanguageResources.MainResources.ValidateInstallSameVersionFound;
                        message = LanguageResources.MainResources.ValidateInstallSameVersionChoose1;
                        name = "Content name and version.";
                    }
                }

                // Only DD packages take part in the revision check.
                var ddEntitledContents = args.EntitledContents.Where(item => item.ContentType == Content.DdPackage).ToList();

                // Remove drops the last three characters, so "PKG100001" and "PKG100002" both
                // become "PKG100" and count as two revisions of one package on the same platform.
                // An Id shorter than three characters throws, and the catch returns whatever was
                // found before that point.
                foreach (var content in args.EntitledContents.Where(item => item.ContentType == Content.DdPackage))
                {
                    //Logic to check if the updates in the list are not using the same revision
                    var versionCounter = ddEntitledContents.FindAll(item => item.Id.Remove(item.Id.Count() - 3, 3) ==
                                                                            content.Id.Remove(content.Id.Count() - 3, 3)
                                                                            &&
                                                                            item.TargetPlatform == content.TargetPlatform);

                    if (versionCounter.Count > 1)
                    {
                        isError = true;
                        changeInfo = LanguageResources.MainResources.ValidateInstallSameVersionFound;
                        message = LanguageResources.MainResources.ValidateInstallSameVersionChoose1;
                        name = "Content name and revision.";
                    }
                }

                // The swappable scan runs only when at least one firmware entry exists.
                if (args.EntitledContents.Any(item => item.ContentType == Content.Firmware))
                {
                    var swappableFirmware = 0;
                    var swappableType = "Communication Module";

                    // The last swappable whose serial starts with a known prefix decides the
                    // result. One serial cannot start with both prefixes, and matches later in the
                    // list overwrite earlier ones.
                    foreach (var swappable in args.Swappables)
                    {
                        if (swappable.SerialNumber.StartsWith(FcPlusModuleId))
                        {
                            swappableType = swappable.ModuleType;
                            swappableFirmware = FcPlusModule;
                        }
                        if (swappable.SerialNumber.StartsWith(FcModuleId))
                        {
                            swappableType = swappable.ModuleType;
                            swappableFirmware = FcModule;
                        }
                    }

                    foreach (var content in args.EntitledContents.Where(item => item.ContentType == Content.Firmware))
                    {
                        // Contains, not StartsWith, so the module id may appear anywhere in the
                        // firmware Id. Example: a swappable serial "2301..." sets FcModule, and
                        // then firmware whose Id contains "2302" fails. While swappableFirmware is
                        // still 0, neither branch can fail.
                        if (((content.Id.Contains(FcPlusModuleId)) && (swappableFirmware == FcModule)) ||
                            ((content.Id.Contains(FcModuleId)) && (swappableFirmware == FcPlusModule)))
                        {
                            isError = true;

                            // swappableType here is always the matched swappable's ModuleType.
                            // This branch needs a nonzero swappableFirmware, and that value is
                            // only ever set together with the type.
                            changeInfo = string.Format(LanguageResources.MainResources.ValidateInstallMatchFirmware, swappableType);
                            message = string.Format(LanguageResources.MainResources.ValidateInstallMatchFirmwareMessage, swappableType);
                            name = "Swappable type.";
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // ValidationMessage carries the change info and SuggestionMessage carries the advice
            // text. If an exception cut the checks short, the flags and messages set before it are
            // returned as they stood.
            return new ValidationResult()
            {
                IsError = isError,
                IsWarning = isWarning,
                SuggestionMessage = message,
                ValidationMessage = changeInfo,
                PropertyName = name
            };
        }
    }
}
