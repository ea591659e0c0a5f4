namespace Velledex.Dragon.Device.Interface
{
    /// <summary>
    /// The processor the device reports.
    /// </summary>
    public interface IProcessorInfo
    {
        uint Clock { get; }
        string Name { get; }
        string Vendor { get; }
    }

    /// <summary>
    /// The battery states the status bar shows, by charge in steps of the icons.
    /// </summary>
    public enum BatteryLevel
    {
        Unknown = 0,
        Dead,
        TenPercent,
        TwentyPercent,
        FortyPercent,
        SixtyPercent,
        EightyPercent,
        Charged,
        Charging
    }
}
