namespace Velledex.Dragon.FileTransferUtility.Plugin.Api.Platforms
{
    /// <summary>
    ///     Interface description of platform
    /// </summary>
    public interface IPlatform
    {
        string Id { get; }
        string Name { get; }

        /// <summary>
        /// Whether the platform is currently reachable for transfers.
        /// </summary>
        bool IsConnected { get; }
    }
}
