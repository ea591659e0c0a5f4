/*
 * Combines two rules so an entry passes when either allows it; Rule2 runs only after Rule1
 * rejects, and ToString prints an OR expression.
 */
namespace Velledex.Dragon.CcsStyle.Common.Logging
{
    public class OrRule : ILoggingRule
    {
        public OrRule(ILoggingRule rule1, ILoggingRule rule2)
        {
            Rule1 = rule1;
            Rule2 = rule2;
        }

        public bool ShouldAllow(LogEntry entry)
        {
            return Rule1.ShouldAllow(entry) || Rule2.ShouldAllow(entry);
        }

        public override string ToString()
        {
            return $"({Rule1} OR {Rule2})";
        }

        public ILoggingRule Rule1 { get; set; }
        public ILoggingRule Rule2 { get; set; }
    }
}
