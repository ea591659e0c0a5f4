namespace EvreRex.Gauge
{
    /// <summary>
    /// Helper enum for paint additional scale (like pieassements or isOutOfRange).
    /// </summary>
    internal enum OutOfRangeType
    {
        /// <summary>
        /// Value lies within the scale's minimum and maximum, so no out-of-range indication is
        /// drawn.
        /// </summary>
        InRange,
        BelowMinValue,
        AboveMaxValue
    }

    /// <summary>
    /// Helper enum for paint Ticks on the scale.
    /// </summary>
    internal enum TickTypes
    {
        /// <summary>
        /// Tick kinds are listed in increasing prominence: minor, major, then label.
        /// </summary>
        Minor,
        Major,
        Label
    }
}
