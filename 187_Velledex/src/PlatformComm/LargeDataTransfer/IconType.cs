namespace Velledex.PlatformComm.LargeDataTransfer
{
    /// <summary>
    /// Ids of the shell icons the transfer request receiver shows while a transfer runs.
    /// </summary>
    public static class IconType
    {
        public const int Progress = 0;
    }
}
