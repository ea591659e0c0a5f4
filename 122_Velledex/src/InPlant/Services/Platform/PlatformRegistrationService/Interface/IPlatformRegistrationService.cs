using System;
using System.Threading;
using System.Threading.Tasks;

namespace Velledex.InPlant.Services.Platform.PlatformRegistrationService.Interface
{
    /// <summary>
    /// Contract for producing a registration file asynchronously; callers may cancel through the
    /// token and receive progress reports, while failures are reported through the returned result.
    /// </summary>
    public interface IPlatformRegistrationService
    {
        /// <summary>
        /// Generates a registation file for platform registration.
        /// </summary>
        /// <param name="specifier">The registation file specifier.</param>
        /// <returns>The generated registration file.</returns>
        Task<PlatformRegistrationServiceResult> GenerateRegistrationFileAsync(
            PlatformRegistrationServiceSpecifierBase specifier, CancellationToken cancellationToken, IProgress<RegistrationProgressResult> progress);
    }
}
