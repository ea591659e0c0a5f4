namespace Velledex.Dragon.Shell.Interface
{
    /// <summary>
    /// Enumeration for the power management timeouts, in seconds.
    /// </summary>
    public enum PowerManagemntTimeoutType
    {
        /// <summary>
        /// Never time out
        /// </summary>
        Never = 0,

        /// <summary>
        /// Time out after 30 seconds
        /// </summary>
        ThirtySeconds = 30,

        /// <summary>
        /// Time out after 60 seconds
        /// </summary>
        SixtySeconds = 60,

        /// <summary>
        /// Time out after 120 seconds
        /// </summary>
        OneHunderedTwentySeconds = 120,

        /// <summary>
        /// Time out after 180 seconds
        /// </summary>
        OneHunderedEightySeconds = 180,

        /// <summary>
        /// Time out after 240 seconds
        /// </summary>
        TwoHunderedFortySeconds = 240,

        /// <summary>
        /// Time out after 300 seconds
        /// </summary>
        ThreeHunderedSeconds = 300,

        /// <summary>
        /// Time out after 600 seconds
        /// </summary>
        SixHunderedSeconds = 600,

        /// <summary>
        /// Time out after 900 seconds
        /// </summary>
        NineHunderedSeconds = 900,

        /// <summary>
        /// Time out after 1800 seconds
        /// </summary>
        EighteenHunderedSeconds = 1800,

        /// <summary>
        /// Time out after 3600 seconds
        /// </summary>
        ThirtySixHunderedSeconds = 3600
    }
}
