/*
 * Admits a log entry when any one of its categories equals the configured category, compared
 * ordinally, so case and culture are not folded.
 */
using System;

namespace Velledex.Dragon.CcsStyle.Common.Logging
{
    public class CategoryRule : ILoggingRule
    {
        public CategoryRule(string category)
        {
            Category = category;
        }

        public bool ShouldAllow(LogEntry entry)
        {
            foreach (var cat in entry.Categories)
            {
                if (String.Compare(cat, Category, StringComparison.Ordinal) == 0)
                    return true;
            }
            // An entry with no categories, or none equal to Category, is rejected.
            return false;
        }

        public override string ToString()
        {
            return $"(Category == '{Category}')";
        }

        public string Category { get; set; }
    }
}
