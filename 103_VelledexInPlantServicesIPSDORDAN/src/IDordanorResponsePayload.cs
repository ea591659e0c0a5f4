using Velledex.InPlant.InformationModel.Platform;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces
{
    /*!\ingroup IPS_Interfaces
        \brief   Provides an interface IDordanorResponsePayload
        \details This interface provides the base interface for any response payload class.
        \endlink
    */
    public interface IDordanorResponsePayload
    {
        /// <summary>
        /// Gets installbase
        /// </summary>
        RegistrationInformation InstallBase { get; set; }

    }
}
