/*
 * Combines two logging rules so an entry passes only when both allow it, and prints the pair as a
 * parenthesized AND expression.
 */
namespace Velledex.Dragon.CcsStyle.Common.Logging
{
    public class AndRule : ILoggingRule
    {
        public AndRule(ILoggingRule rule1, ILoggingRule rule2)
        {
            Rule1 = rule1;
            Rule2 = rule2;
        }

        public bool ShouldAllow(LogEntry entry)
        {
            // The && short-circuits, so Rule2 is never consulted once Rule1 rejects the entry.
            return Rule1.ShouldAllow(entry) && Rule2.ShouldAllow(entry);
        }

        public override string ToString()
        {
            return $"({Rule1} AND {Rule2})";
        }

        public ILoggingRule Rule1 { get; set; }
        public ILoggingRule Rule2 { get; set; }
    }
}
