namespace Velledex.PlatformComm.Infrastructure.LargeDataTrasfer
{
    /// <summary>
    /// What a server tells about one data item before its blocks are requested.
    /// </summary>
    public class DataDescriptor
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public long Size { get; set; }

        public override string ToString()
        {
            return string.Format("ID: {0}; Name: {1}; Size: {2}", Id, Name, Size);
        }
    }
}
