namespace Velledex.InPlant.Application.Fred.Common.Interfaces.Types
{
    /// <summary>
    /// How a content reaches its platform.
    /// </summary>
    public enum CommunicationProtocol
    {
        None,
        FTP,
        Filesystem,
        Internet
    }
}
