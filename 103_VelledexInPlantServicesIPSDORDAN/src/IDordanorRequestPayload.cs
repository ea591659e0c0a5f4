using Velledex.InPlant.InformationModel.Platform;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Interfaces
{
    /*!\ingroup IPS_Interfaces
        \brief   Provides an interface IDordanorRequestPayload
        \details This interface provides the base interface for any request payload from any client.
        \endlink
    */
    public interface IDordanorRequestPayload
    {
        /// <summary>
        /// Every request payload exposes the install base and platform type, so a sender can read
        /// them without knowing the concrete payload type.
        /// </summary>
        RegistrationInformation InstallBase { get; set; }
        string PlatformType { get; set; }

    }
}
