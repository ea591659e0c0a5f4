namespace Velledex.InPlant.Application.Fred.Common.Interfaces.Models.DataTransferObjects
{
    /// <summary>
    /// The outcome of a PC component update check.
    /// </summary>
    public class ComponentUpdateServiceResult
    {
    }
}
