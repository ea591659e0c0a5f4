/*
 * Result returned by the local-contents work item, holding the mapped content list and the
 * registration file copied from the specifier.
 */
using Velledex.InPlant.Common.DataTransferObjects;
using Velledex.InPlant.Services.IPS.OrchestratorWorkItem.Interfaces;

namespace Velledex.InPlant.Services.IPS.OrchestratorWorkItem
{
    public class ViewPlatformLocalContentsWorkItemResult : OrchestratorWorkItemResultBase
    {
        #region Public Properties(s)
        /// <summary>
        /// Never null when built by the work item; empty when nothing was found.
        /// </summary>
        public Content[] Contents
        {
            get;
            set;
        }

        public RegistrationFile RegistrationFile
        {
            get;
            set;
        }

        #endregion  // Public Properties(s)
    }
}
