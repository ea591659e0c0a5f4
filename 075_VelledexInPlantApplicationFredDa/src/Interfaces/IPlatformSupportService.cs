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
    /// Platform service (support) contracts: read from DORDANOR or the local repository, cached,
    /// shown and sent to the platform.
    /// </summary>
    public interface IPlatformSupportService
    {
        List<ServiceContractDetailsList> ServiceContractList { get; set; }
        ServiceContractDetailsList GetServiceContractFromCache(string platformId);
        Task GetPlatformServiceContractFromDordanor(string platformId);
        Task<List<ServiceContractDetails>> GetServiceContractFromLocal(List<string> platformIds);
        Task<Tuple<ServiceContractDetails, bool>> RefreshPlatformServiceContract(IPlatform platform);
        string SetServiceContractText(ServiceContractDetails serviceContractDetails);
        bool IsAlertExpiration(ServiceContractDetails serviceContractDetails, int alertExpirationDays);
        Task SendServiceContractToTrex(IPlatform connectedPlatform);
        Task<IContent> GetServiceContractEntitlement(string platformId);
        void AddServiceContractToCache(ServiceContractDetailsList scd);
    }
}
