/*
 * Deletes content items one at a time through the delete service and reports overall progress
 * through the SimpleProgressSupport base. Each id counts as one equal step, and progress events
 * from the delete service are folded into the current step.
 */
using System;
using System.Linq;
using Velledex.Dragon.Utility;
using Velledex.Dragon.Utility.Log;
using Velledex.InPlant.Services.Platform.Upgrade.Common;
using Velledex.InPlant.Services.Platform.Upgrade.Services.Top;
using System.Collections.Generic;

namespace Velledex.InPlant.Services.Platform.Upgrade
{
    public class UninstallLogic : SimpleProgressSupport, IUninstallLogic
    {
        private readonly ILog _log;
        private readonly IDeleteService _deleteService;

        public UninstallLogic(IDeleteService deleteService)
        {
            _log = LogManager.Logger;

            if (deleteService == null)
            {
                _log.Error("The delete service is null");
                throw new ArgumentNullException("deleteService");
            }

            // The delete service must also implement IProgressSupport; otherwise the as-cast on
            // the next line yields null and the subscription throws.
            _deleteService = deleteService;
            (_deleteService as IProgressSupport).ProgressChanged += ProgressSupport_ProgressChanged;
        }


        public void Uninstall(IEnumerable<string> contentIds, out bool restartRequired)
        {
            _log.Trace("Deleting contents");

            if(contentIds == null)
            {
                _log.Error("Content names is null");
                throw new ArgumentNullException("contentIds");
            }

            restartRequired = false;

            // An array is reused as is, and other sequences are materialized once so the count and
            // the loop see the same items. Each id gets an equal share of 100; for example, four
            // ids give steps of 25.
            var contentIdArray = ( contentIds as string[] ) ?? contentIds.ToArray();
            Initialize( 100d / contentIdArray.Length );

            foreach (var contentId in contentIdArray)
            {
                bool requiresRestart;
                _deleteService.Delete(contentId, out requiresRestart);

                // If any single delete needs a restart, the whole call reports one, and the
                // remaining deletes still run.
                if (requiresRestart)
                {
                    restartRequired = true;
                }

                NextStep();
            }

            _log.Trace("The contents have been deleted");
        }
		
		/// <summary>
		/// Passes the delete service's own percentage for the current item to the base as progress
		/// within the current step.
		/// </summary>
		void ProgressSupport_ProgressChanged(object sender, EventArgs e)
        {
            AddProgressOfStep((_deleteService as IProgressSupport).GetPercentage());
        }
    }
}
