/*
 * A concrete specifier that adds no members, so callers can create one and set PlatformId.
 */
using Velledex.InPlant.Services.Platform.PlatformRegistrationService.Interface;

namespace Velledex.InPlant.Services.Platform.PlatformRegistrationService
{
    public class PlatformRegistrationServiceSpecifier : PlatformRegistrationServiceSpecifierBase
    {
    }
}
