using System.Collections.Generic;
using Velledex.InPlant.Services.Platform.Upgrade.Common;

namespace Velledex.InPlant.Services.Platform.Upgrade
{
   /// <summary>
   /// Uninstaller's logic
   /// </summary>
   public interface IUninstallLogic : IProgressSupport
   {
      /// <summary>
      /// Uninstalls package(s) for specific hardware device, specified via contentIds.
      /// </summary>
      /// <param name="contentIds">Unique package ID list</param>
      /// <param name="restartRequired">if set to <c>true</c> Uninstalled content requires OS restart.</param>
      void Uninstall(IEnumerable<string> contentIds, out bool restartRequired);
   }
}
