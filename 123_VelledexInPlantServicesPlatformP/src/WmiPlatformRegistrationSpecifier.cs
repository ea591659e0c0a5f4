/*
 * Concrete subclass of PlatformRegistrationServiceSpecifierBase that adds no members of its own.
 */
using Velledex.InPlant.Services.Platform.PlatformRegistrationService.Interface;

namespace Velledex.InPlant.Services.Platform.PlatformRegistrationService.Test.Mock
{
    public class WmiPlatformRegistrationSpecifier : PlatformRegistrationServiceSpecifierBase
    {
    }
}
