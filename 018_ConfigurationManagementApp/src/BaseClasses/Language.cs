/*
 * Pairs a culture tag, such as "en-US", with its localized description.
 */
namespace ConfigurationManagementApp.BaseClasses
{
    public class Language
    {
        public string Tag { get; set; }
        public string Description { get; set; }
    }
}
