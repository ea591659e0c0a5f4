namespace Velledex.InPlant.Common.UserManager.Models
{
    /// <summary>
    /// The parameterless constructor leaves Key and Value null until they are set.
    /// </summary>
    public class FileEntry
    {
        /// <summary>
        /// The key
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// The value
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileEntry" /> class.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public FileEntry(string key, string value)
        {
            // Stored as given without checks, so null or empty strings are kept.
            this.Key = key;
            this.Value = value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileEntry" /> class.
        /// </summary>
        public FileEntry()
        {
        }
    }
}
