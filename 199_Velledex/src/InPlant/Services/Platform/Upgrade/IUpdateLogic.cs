using System.Collections.Generic;
using Velledex.InPlant.Services.Platform.Upgrade.Common;

namespace Velledex.InPlant.Services.Platform.Upgrade
{
   #region UserInteractionResult enum
   /// <summary>
   /// The enumeration which defines the result of user interaction.
   /// </summary>
   public enum UserInteractionResult
   {
      /// <summary>
      /// Undefined value
      /// </summary>
      None = 0,

      /// <summary>
      /// The result of confirmation with [Yes] button.
      /// </summary>
      Yes,

      /// <summary>
      /// The result of confirmation with [No] button.
      /// </summary>
      No,

      /// <summary>
      /// The result of confirmation with [Cancel] button.
      /// </summary>
      Cancel,
   }
   #endregion

   /// <summary>
   /// Updater's logic
   /// </summary>
   public interface IUpdateLogic : IProgressSupport
   {
      /// <summary>
      /// Updates package(s) for specific hardware device, specified via contentIds.
      /// </summary>
      /// <param name="uri">URI of package or directory with packages</param>
      /// <param name="contentIds">Target packages to be updated</param>
      /// <param name="interruptRequest">The object to request interrupting of the asynchronously run method.</param>
      /// <param name="restartRequired">if set to <c>true</c> then installed content requires OS restart.</param>
      /// <param name="exitRequired">if set to <c>true</c> then installed content requires OmniECM exit.</param>
      void Update(string uri, IEnumerable<string> contentIds, 
        TaskInterruptRequest interruptRequest, out bool restartRequired, out bool exitRequired);

      /// <summary>
      /// Performs update of the specified package
      /// </summary>
      /// <param name="uri">package URI</param>
      /// <param name="restartRequired">if set to <c>true</c> then installed content requires OS restart.</param>
      /// <param name="exitRequired">if set to <c>true</c> then installed content requires OmniECM exit.</param>
      void Update(string uri, out bool restartRequired, out bool exitRequired);
   }
}
