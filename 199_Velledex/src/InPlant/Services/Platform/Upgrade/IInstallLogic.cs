using System.Collections.Generic;

namespace Velledex.InPlant.Services.Platform.Upgrade
{
   /// <summary>
   /// Installer's logic
   /// </summary>
   public interface IInstallLogic
   {
      /// <summary>
      /// Installs specific package, or all packages in specific directory, or all cab files in specific directory for specific hardware device.
      /// </summary>
      /// <param name="uri">Package URI, or Directory URI.</param>
      /// <param name="contentIds">Unique model ID list</param>
      /// <param name="interruptRequest">The object to request interrupting of 
      ///   the asynchronously run method.</param>
      /// <param name="restartRequired">if set to <c>true</c> then installed content requires OS restart.</param>
      /// <param name="exitRequired">if set to <c>true</c> then installed content requires OmniECM exit.</param>
      void Install(string uri, IEnumerable<string> contentIds, TaskInterruptRequest interruptRequest, out bool restartRequired, out bool exitRequired);
      
      /// <summary>
      /// Installs specific package for specific hardware device.
      /// </summary>
      /// <param name="uri">Package URI</param>
      /// <param name="restartRequired">if set to <c>true</c> then installed content requires OS restart</param>
      /// <param name="exitRequired">if set to <c>true</c> then installed content requires OmniECM exit</param>
      void Install(string uri, out bool restartRequired, out bool exitRequired);
   }
}
