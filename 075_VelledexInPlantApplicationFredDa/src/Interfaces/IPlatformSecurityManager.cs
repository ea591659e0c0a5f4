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
    /// Reads and sets a platform's security type.
    /// </summary>
    public interface IPlatformSecurityManager
    {
        event Action<string> PlatformSecurityChanged;

        Task<TrexSecurityType> GetPlatformSecurity(string platformId);
        bool SetPlatformSecurityType(string platformId, ref TrexSecurityType securityType);
    }
}
