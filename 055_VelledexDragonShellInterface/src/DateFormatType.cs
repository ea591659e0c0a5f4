namespace Velledex.Dragon.Shell.Interface
{
    /// <summary>
    /// Enumeration for the various option of date display.
    /// </summary>
    public enum DateFormatType
    {
        /// <summary>
        /// Display the year, followed by the month, then day
        /// </summary>
        YearMonthDay, 

        /// <summary>
        /// Display the day, followed by the month, then year
        /// </summary>
        DayMonthYear
    }
}
