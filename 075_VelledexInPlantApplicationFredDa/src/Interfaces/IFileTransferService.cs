using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Application.Fred.Common.Interfaces;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.Progress;
using Velledex.InPlant.Application.Fred.Common.Interfaces.Models.States;

namespace Velledex.InPlant.Application.Fred.DataAccessServices.Interfaces
{
    /// <summary>
    /// File transfers to a platform through the file transfer utility's plug-ins.
    /// </summary>
    public interface IFileTransferService
    {
        event EventHandler<TransferResult> OnProgressReported;

        List<TransferOperator> GetOperators();
        Task<Velledex.InPlant.Common.Status.Status> Process(TransferOperator op, string platformId, EventHandler cancelEvent = null);
    }
}
