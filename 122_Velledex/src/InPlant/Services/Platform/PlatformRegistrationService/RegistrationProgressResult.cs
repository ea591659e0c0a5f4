/*
 * The value reported through the IProgress given to GenerateRegistrationFileAsync, pairing
 * completion with state.
 */
namespace Velledex.InPlant.Services.Platform.PlatformRegistrationService
{
    public class RegistrationProgressResult
    {
        public double PercentCompletedValue { get; set; }

        public PlatformRegistrationServiceState State { get; set; }

    }
}
