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
    /// Reads and copies contents of a content repository.
    /// </summary>
    public interface IContentService
    {
        Task SetDataAsync(List<IContent> contents);
        Task<List<IContent>> GetDataAsync(List<Guid> contentIdList, IProgress<double> progress);
        Task<List<IContent>> GetDataAsync(IProgress<double> progress);
        Task<List<IContent>> GetDataAsyncOnLocation(string path, IProgress<double> progress);
        Task<TransferRequestResult> TransferData(TransferRequestSpecifier specifier, IProgress<double> progress);
        Task DeleteDataAsync(List<Guid> contentIdList);
    }
}
