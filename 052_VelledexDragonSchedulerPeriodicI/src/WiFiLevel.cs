namespace Velledex.Dragon.Scheduler.Periodic.Interface
{
    /// <summary>
    /// Signal values above Disconnected are spaced on a 0 to 100 scale.
    /// </summary>
    public enum WiFiLevel
    {
        Off = 0,
        Disconnected = 1,
        Poor = 30,
        Good = 60,
        Excellent = 100
    } // end of enum
} // end of namespace
