/*
 * Implements IOrchestratorService with members that throw NotImplementedException when called, so
 * any path that executes a request or forwards a progress event through this class ends in that
 * exception.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.Progress;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Types;
using Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces;

namespace Velledex.InPlant.Application.Fred.DataAccessServices.Test.Mocks
{
    public class FileOrchestrator : IOrchestratorService
    {

        #region IOrchestratorService Implementation

        #region IOrchestratorService Methods
        public Task<ServiceRequestResult> ExecuteOrchestratorAsync(ServiceRequestSpecifier requestSpecifier)
        {
            throw new NotImplementedException();
        }

        public Task<ServiceRequestResult> ExecuteOrchestratorAsync(ServiceRequestSpecifier requestSpecifier, CancellationToken cancellationToken,
            IProgress<ServiceRequestProgressResult> progress)
        {
            throw new NotImplementedException();
        }

        public void ProgressEventHandler(object sender, EventArgs e)
        {
            throw new NotImplementedException();
        }
        #endregion
        #region IOrchestratorService Events
        /// <summary>
        /// The three events are declared for the interface, but nothing in this class raises them,
        /// so handlers attached here are never invoked by it.
        /// </summary>
        public event EventHandler ProgressChanged;
        public event Action<Guid> OnExecuteRequestStarted;
        /// <summary>
        /// Completion handlers receive a Guid and the ServiceRequestState reached.
        /// </summary>
        public event Action<Guid, ServiceRequestState> OnExecuteRequestCompleted;
        #endregion
        #endregion
    }
}
