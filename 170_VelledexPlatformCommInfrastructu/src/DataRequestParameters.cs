namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer
{
    /// <summary>
    /// Asks a server for Size bytes of a data item from Offset on.
    /// </summary>
    public class DataRequestParameters
    {
        public string DataId { get; set; }

        public long Offset { get; set; }

        public long Size { get; set; }

        public override string ToString()
        {
            return string.Format("Data ID: {0}; Offset: {1}; Size: {2}", DataId, Offset, Size);
        }
    }
}
