namespace Velledex.Dragon.Utility.Settings
{
    /// <summary>
    /// Interface for settings tool enumeration settings functionality.
    /// </summary>
    public interface ISettingsEnumerator
    {
        /// <summary>
        /// Gets the sections.
        /// </summary>
        /// <returns>Settings section list.</returns>
        string[] GetSections();

        /// <summary>
        /// Gets the keys corresponding the given section.
        /// </summary>
        /// <param name="sectionName">Name of the section.</param>
        /// <returns>A List that contains Keys corresponding the given Section</returns>
        string[] GetKeys(string sectionName);
    }
}
