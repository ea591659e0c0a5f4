/*
 * Declares the contract for an adapter that lists operators, runs one of them for a platform id,
 * and reports progress through an event.
 */
using Velledex.Dragon.FileTransferUtility.Plugin.Api;
using Velledex.InPlant.Common.Status;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velledex.InPlant.Services.IPS.FtuAdapter
{
    public interface IFTUAdapter
    {
        event EventHandler<ProgressResult> OnProgressReported;

        List<Operator> GetOperators();

        /// <summary>
        /// Runs asynchronously, takes a handler for cancellation and gives back a Status.
        /// </summary>
        Task<Status> Process(Operator op, string platformId, EventHandler cancelEvent);
    }
}
