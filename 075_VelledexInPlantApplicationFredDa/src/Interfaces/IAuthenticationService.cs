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
    /// Signs a user in to DORDANOR.
    /// </summary>
    public interface IAuthenticationService
    {
        Task<AuthenticationServiceResult> AuthenticateUserAsync(IUserAccount userAccount, CancellationToken token, IProgress<AuthenticationProgressResult> progress);
    }
}
