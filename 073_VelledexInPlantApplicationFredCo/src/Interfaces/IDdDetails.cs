namespace Velledex.InPlant.Application.Fred.Common.Interfaces
{
    /// <summary>
    /// Device description details of a DD package content.
    /// </summary>
    public interface IDdDetails
    {
        string Protocol { get; set; }
        string DeviceModelInfo { get; set; }
        string DdRevision { get; set; }
    }
}
