/*
 * Handles a content delivery status request while disconnected from DORDANOR: it logs that sending
 * is not done, builds a response that echoes the request ID and install base, rewrites the
 * platform serial to its parent form, and saves the install base to the local content repository.
 * Any exception in that step is logged and swallowed, and the response is then marked complete
 * with a success status.
 */
namespace Velledex.InPlant.Services.IPS.DORDANOR.Disconnected.Tasks
{
   using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces;
   using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
   using Velledex.InPlant.Services.IPS.DORDANOR.LocalRepository;
   using Velledex.InPlant.Services.IPS.DORDANOR.Messages;
   using Unity;
   using System;
   using System.Diagnostics.CodeAnalysis;
   using System.Threading;
   using System.Threading.Tasks;
   public class UpdateContentDeliveryStatus : Interfaces.Tasks.IUpdateContentDeliveryStatus
   {
      private IDordanorLogger _logger;
      private string _infoId = string.Empty;
      public UpdateContentDeliveryStatus(IDordanorLogger logger)
      {
         this._logger = logger;
      }
      /// <summary>
      /// Gets the logger from the Unity container instead of having it passed in.
      /// </summary>
      public UpdateContentDeliveryStatus(IUnityContainer container)
      {
         this._logger = container.Resolve<IDordanorLogger>();
      }
      public async Task<DordanorResponse> ProcessTask(
         DordanorContentdeliveryStatusRequestSpecifier requestSpecifier, 
         DordanorUserContext userContext, 
         System.Threading.CancellationToken cancellationToken, 
         IProgress<DordanorRequestProgress> progress)
      {
         this._logger.LogInfo(this._infoId, string.Format("Sending ContentDeliveryStatus:{0}: Not implementated when Disconnected from DORDANOR.", requestSpecifier.ContentDeliveryStatusType));

         // Starts as incomplete with an empty ResponseId; IsComplete is set only after the save
         // attempt below.
         DordanorResponse dordanorResponse = new DordanorResponse()
         {
            Header = new DordanorResponseHeader()
            {
               ResponseId = Guid.Empty,
               RequestId = requestSpecifier.Header.RequestId,
               IsComplete = false
            },
            Payload = new DordanorContentdeliveryStatusResponsePayload()
            {
               InstallBase = requestSpecifier.Payload.InstallBase
            }
         };

         try
         {
            // serial of platform will be #####_S. We need to remove the _S.
            requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber = Helper.ResolveToParentSerialNumber(requestSpecifier.Payload.InstallBase.PlatformInformation.SerialNumber);

            DordanorContentRepo repo = new DordanorContentRepo();
            // Runs the synchronous repository save on the thread pool, and awaiting it brings any
            // exception back into the catch below.
            await Task.Run(() =>
            {
               repo.SaveRegistrationInformation(dordanorResponse.Payload.InstallBase);
            });
         }
         catch (Exception e)
         {
            // Errors are logged at info level and not rethrown, so the caller still gets a success
            // response.
            this._logger.LogInfo(this._infoId, e.Message);
         }

         dordanorResponse.Status = DordanorResponseMessages.SuccessfulMessageData();
         dordanorResponse.Header.IsComplete = true;

         return dordanorResponse;
      }
   }
}
