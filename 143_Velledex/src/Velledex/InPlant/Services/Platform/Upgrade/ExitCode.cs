namespace Velledex.InPlant.Services.Platform.Upgrade
{
    // Do not change this enum, updateShell depends on it
    enum ExitCode
    {
        Success = 0,
        InvalidArguments = 1,
        InternalError = 2,
        RestartRequired = 3,
    }
}
