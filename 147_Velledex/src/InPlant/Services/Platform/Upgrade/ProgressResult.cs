namespace Velledex.InPlant.Services.Platform.Upgrade
{
    /// <summary>
    ///     Reports the state and the completion percentage of an Upgrade.
    /// </summary>
    public class ProgressResult
    {
        /// <summary>
        ///     Initializes a new instance of the ProgressResult class.
        /// </summary>
        /// <param name="state">The status of the Upgrade.</param>
        /// <param name="percentage">The percentage complete for the Upgrade.</param>
        public ProgressResult(UpgradeState state, double percentage)
        {
            // The percentage is stored as given and is not clamped or checked against a range; it
            // is the value the async operation reported with the state change.
            State = state;
            Percentage = percentage;
        }

        public UpgradeState State { get; private set; }
        public double Percentage { get; private set; }
    }
}
