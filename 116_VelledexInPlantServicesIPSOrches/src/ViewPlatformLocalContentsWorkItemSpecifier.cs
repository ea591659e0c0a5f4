/*
 * Input to the local-contents work item, naming the platform to query and where its contents are
 * stored.
 */
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;


namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    public class ViewPlatformLocalContentsWorkItemSpecifier : OrchestratorWorkItemSpecifierBase
    {
        #region Public Properties(s)
        /// <summary>
        /// Sent to the request sender as the platform's serial number.
        /// </summary>
        public string PlatformId { set; get; }

        /// <summary>
        /// Not sent with the request; copied unchanged into the result.
        /// </summary>
        public RegistrationFile RegistrationFile { set; get; }

        public string ContentSourceLocation { set; get; }

        #endregion  // Public Properties(s)
    }
}
