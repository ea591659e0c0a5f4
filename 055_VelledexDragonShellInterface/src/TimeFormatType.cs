namespace Velledex.Dragon.Shell.Interface
{
    /// <summary>
    /// Enumeration for the various option of time display.
    /// </summary>
    public enum TimeFormatType
    {
        /// <summary>
        /// Display the format for twelve hours day, AM/PM
        /// </summary>
        TwelveHour = 12, 

        /// <summary>
        /// Display the format for twenty-four hours days
        /// this is the default for the system
        /// </summary>
        TwentyFourHour = 24
    }
}
