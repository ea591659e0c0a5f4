using Velledex.InPlant.Services.IPS.CmsPackageSupport.VersionedInformationModel.CmsPackageBase.Content;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces
{
    /*!\ingroup IPS_Interfaces
        \brief   Provides an interface IContentListHandler
        \details This interface provides an operation that processes the content list
                  of the given platform asynchronously.
        \endlink
    */
    public interface IContentListHandler
    {
        /// <summary>
        /// Takes a platform id and a content list and returns the resulting list asynchronously, so
        /// callers must await the task before using the result.
        /// </summary>
        Task<List<Content>> SetListException(string platformId, List<Content> contents);
    }
}
