/*
 * Adapts an FTU adapter to IFileTransferService by translating its operator types in both
 * directions and relaying its progress events. The constructor subscribes to the adapter's
 * progress event, so progress flows from the adapter through OnServiceProgressReported to
 * OnProgressReported subscribers.
 */
namespace Velledex.InPlant.Application.Fred.DataAccessServices
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Common.Interfaces.Models;
    using Interfaces;
    using Velledex.InPlant.Common.Status;
    using FtuAdapter = Velledex.InPlant.Services.IPS.FtuAdapter;

    public class FileTransferService : IFileTransferService
    {
        private readonly FtuAdapter.IFTUAdapter _ftuAdapter;

        public FileTransferService(FtuAdapter.IFTUAdapter ftupAdapter)
        {
            _ftuAdapter = ftupAdapter;
            // The handler is attached here and never detached in this class, so the adapter keeps
            // a reference to this service for as long as it lives.
            ftupAdapter.OnProgressReported += OnServiceProgressReported;
        }

        private void OnServiceProgressReported(object sender, Velledex.Dragon.FileTransferUtility.Plugin.Api.ProgressResult progressResult)
        {
            // A TransferResult is only built when someone is subscribed.
            if (OnProgressReported != null)
            {
                // State is mapped by name through ToString and Enum.Parse, so every adapter state
                // name must also exist in State, or Enum.Parse throws ArgumentException.
                var result = new TransferResult()
                {
                    Message = progressResult.Message,
                    State = (State)Enum.Parse(typeof(State), progressResult.State.ToString()),
                    TotalProgress = progressResult.TotalProgress,
                    AdditionalInformation = progressResult.AdditionalInformation
                };

                OnProgressReported(this, result);
            }
        }

        /// <summary>
        /// Occurs when [on progress reported].
        /// </summary>
        public event EventHandler<TransferResult> OnProgressReported; 

        /// <summary>
        /// Gets the operators.
        /// </summary>
        /// <returns></returns>
        public List<TransferOperator> GetOperators()
        {
            var result = _ftuAdapter.GetOperators();
            var transferOps = new List<TransferOperator>();

            // A null answer from the adapter yields an empty list rather than null.
            if (result != null)
            {
                transferOps.AddRange(result.Select(op => new TransferOperator()
                {
                    Destination = op.Destination, 
                    DisplayName = op.DisplayName,
                    Id = op.Id
                }));
            }

            return transferOps;
        }

        /// <summary>
        /// Processes the specified op.
        /// </summary>
        /// <param name="op">The op.</param>
        /// <param name="platformId">The platform id.</param>
        /// <param name="cancelEvent"> </param>
        /// <returns></returns>
        public Task<Status> Process(TransferOperator op, string platformId, EventHandler cancelEvent = null)
        {
            // FilePath is copied along with the other three fields, and the adapter's task is
            // returned without being awaited.
            var fileTransferOp = new FtuAdapter.Operator()
            {
                DisplayName = op.DisplayName,
                Destination = op.Destination,
                Id = op.Id,
                FilePath = op.FilePath
            };

            return _ftuAdapter.Process(fileTransferOp, platformId, cancelEvent);
        }
    }
}
