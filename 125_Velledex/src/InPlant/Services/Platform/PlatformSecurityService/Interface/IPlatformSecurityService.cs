namespace Velledex.InPlant.Services.Platform.PlatformSecurityService.Interface
{
    /// <summary>
    /// Reads and sets the security of a platform for the current user.
    /// </summary>
    public interface IPlatformSecurityService
    {
        GetPlatformSecurityResult GetPlatformSecurity(string platformId);

        SetPlatformSecurityResult SetPlatformSecurity(string platformId, PlatformSecurityType newPlatformSecurityType);
    }
}
