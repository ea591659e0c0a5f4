using System;
using System.Threading;
using System.Threading.Tasks;
using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces
{
    /*!\ingroup IPS_Interfaces
        \brief   Provides an interface IDordanorRequestSender
        \details This interface provides a mechanism to sends a request.
        \endlink
    */
    public interface IDordanorRequestSender
    {
        /// <summary>
        /// A cancellation token and a progress sink travel with each request, so long sends can be
        /// stopped and tracked while the response is awaited.
        /// </summary>
        Task<DordanorResponse> ProcessRequest(IDordanorRequestSpecifier requestSpecifier, CancellationToken cancellationToken, IProgress<DordanorRequestProgress> progress);
    }
}
