using Velledex.InPlant.Services.IPS.DORDANOR.Interfaces.Specifiers;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces
{
    /*!\ingroup IPS_Interfaces
        \brief   Provides an interface IDordanorRequestSpecifier
        \details This interface provides the base interface for any request specifier from any client.
        \endlink
    */

    public interface IDordanorRequestSpecifier
    {
        /// <summary>
        /// The header carries the request id, type and credentials, while the payload holds the
        /// operation-specific data.
        /// </summary>
        DordanorRequestHeader Header { get; set; }

        IDordanorRequestPayload Payload { get; set; }

    }
}
