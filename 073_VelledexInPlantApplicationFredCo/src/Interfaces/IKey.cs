namespace Velledex.InPlant.Application.Fred.Common.Interfaces
{
    /// <summary>
    /// An activation key entered for a platform.
    /// </summary>
    public interface IKey
    {
        string Key { get; set; }
    }
}
