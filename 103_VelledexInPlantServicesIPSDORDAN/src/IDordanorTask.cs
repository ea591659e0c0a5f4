using System;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;
using System.Threading;
using System.Threading.Tasks;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces
{
    /*!\ingroup IPS_Interfaces
        \brief   Provides an interface IDordanorTask<TSpecifier>
        \details This interface provides the base interface for any task from any client.
                 This interface uses the Task Parallel Library to respond to calls from
                 any client. All responses are dispatched asynchronously.
        \endlink
    */

    public interface IDordanorTask<in TSpecifier> where TSpecifier : IDordanorRequestSpecifier
    {
        /// <summary>
        /// TSpecifier is contravariant (in), so a task written for a base specifier type can be
        /// used where a task for a more derived specifier is expected. The user context is passed
        /// separately from the specifier.
        /// </summary>
        Task<DordanorResponse> ProcessTask(TSpecifier requestSpecifier, DordanorUserContext userContext, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress);
    }
}
