/*
 * Lists four content task kinds: Import, Export, Download and DownloadAndLicense.
 */
namespace Velledex.InPlant.Services.IPS.DORDANOR.Common
{
    public enum GetContents_Tasks
    {
        Import,
        Export,
        Download,
        DownloadAndLicense
    }
}
