namespace Velledex.InPlant.Common.Configurations
{
    /// <summary>
    /// Provides an abstraction for retrieving settings.
    /// </summary>
    public interface ISettings
    {
        /// <summary>
        /// Gets the value from current configuration settings.
        /// </summary>
        /// <param name="key">The key for the value to retrieve.</param>
        /// <returns>The value of the specified key, or null if the key does not exist.</returns>
        string GetValue(object key);

        /// <summary>
        /// Refreshes the current configuration settings.
        /// </summary>
        void Refresh();
    }
}
