using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.Platform.PlatformUpdateService.Interface;

namespace Velledex.InPlant.Services.Platform.PlatformUpdateService.Test.Mock
{
    /// <summary>
    /// Uninstalls contents through the uninstall logic, registers their removal on the platform,
    /// and marks the contents removed.
    /// </summary>
    public class FileUninstallService : IUninstallService
    {
        private readonly IUninstallLogic _uninstallLogic;

        public FileUninstallService(IUninstallLogic uninstallLogic)
        {
            _uninstallLogic = uninstallLogic;
        }

        public async Task<UninstallServiceResult> UninstallAsync(UninstallServiceSpecifier specifier, CancellationToken cancellationToken, IProgress<UninstallProgressResult> progress)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var contents = specifier.Contents.ToList();
            var applicationIds = contents.Select(content => content.Id).ToList();

            var result = await _uninstallLogic.Uninstall(specifier.PlatformId, applicationIds, progress);
            if (result.IsSuccessful)
            {
                result = await _uninstallLogic.Register(specifier.PlatformId, applicationIds, progress);
            }

            if (result.IsSuccessful)
            {
                contents.ForEach(content => content.ContentStatus = ContentStatus.Removed);
            }

            return result;
        }

        public void Dispose()
        {
        }
    }
}
