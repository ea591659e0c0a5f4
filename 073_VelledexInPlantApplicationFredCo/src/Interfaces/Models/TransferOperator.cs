namespace Velledex.InPlant.Application.Fred.Common.Interfaces.Models
{
    /// <summary>
    /// A file transfer operation (FTU plug-in profile) the transfer screen offers.
    /// </summary>
    public class TransferOperator
    {
        public TransferOperator()
        {
        }

        public TransferOperator(string id, string destination, string displayName, string filePath)
        {
            Id = id;
            Destination = destination;
            DisplayName = displayName;
            FilePath = filePath;
        }

        public string Id { get; set; }
        public string DisplayName { get; set; }
        public string Destination { get; set; }
        public string FilePath { get; set; }
    }
}
