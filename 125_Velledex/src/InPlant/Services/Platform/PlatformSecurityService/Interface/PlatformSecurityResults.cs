namespace Velledex.InPlant.Services.Platform.PlatformSecurityService.Interface
{
    /// <summary>
    /// The security of a platform, or why it could not be read or set.
    /// </summary>
    public enum PlatformSecurityType
    {
        None,
        Administrator,
        Supervisor,
        Ssl,
        All,
        NoPlatformCertificate,
        NoSecurityEnforced,
        UndefinedOrBuiltInSid,
        FailedSet,
        Invalid,
        Error
    }

    public class GetPlatformSecurityResult
    {
        public string PlatformId { get; set; }

        public PlatformSecurityType CurrentSecurityType { get; set; }
    }

    public class SetPlatformSecurityResult
    {
        public string PlatformId { get; set; }

        public PlatformSecurityType NewSecurityType { get; set; }
    }
}
