/*
 * Abstract input to GenerateRegistrationFileAsync, carrying the identifier of the platform.
 */
namespace Velledex.InPlant.Services.Platform.PlatformRegistrationService.Interface
{
    public abstract class PlatformRegistrationServiceSpecifierBase
    {
        public string PlatformId { get; set; }
    }
}
