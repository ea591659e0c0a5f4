/*
 * Sends text as a file to a folder on a target platform and returns the file's path there; one
 * overload also takes a source platform id.
 */
namespace Velledex.InPlant.Services.Platform.Upgrade
{
    public interface ITransferService
    {
        string TransferFile(string targetPlatformId, string fileText, string destinationFolder);
        string TransferFile(string targetPlatformId, string fileText, string destinationFolder, string sourcePlatformId);
    }
}
