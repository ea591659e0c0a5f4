namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer
{
    /// <summary>
    /// A block of a data item that starts at Offset.
    /// </summary>
    public class DataResponseParameters
    {
        public string DataId { get; set; }

        public long Offset { get; set; }

        public byte[] DataBlock { get; set; }

        public override string ToString()
        {
            return string.Format("Data ID: {0}; Offset: {1}; Length: {2}", DataId, Offset, DataBlock == null ? 0 : DataBlock.Length);
        }
    }
}
