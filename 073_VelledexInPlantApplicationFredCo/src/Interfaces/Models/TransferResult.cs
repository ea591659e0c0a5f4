namespace Velledex.InPlant.Application.Fred.Common.Interfaces.Models
{
    /// <summary>
    /// Progress of a file transfer, as reported by the transfer plug-in.
    /// </summary>
    public class TransferResult
    {
        public string Message { get; set; }
        public State State { get; set; }
        public double TotalProgress { get; set; }
        public string AdditionalInformation { get; set; }
    }
}
