/*
 * Joins a list of strings into one block with one item per line, and can frame the block with a
 * dashed line above and below, for building multi-line log text.
 */
using System.Collections.Generic;
using System.Text;

namespace Velledex.InPlant.Services.IPS.DORDANOR.Messages
{
    public static class DordanorMessageBuilder
    {
        public const string LogDelimiter = "================================================================";
		public const string LogDelimiterSingle = "-----------------------------------------------------------------------------";

        /// <param name="strings"></param>
        /// <param name="delimit"></param>
        /// <returns></returns>
        public static string BuildString(List<string> strings, bool delimit)
        {
            StringBuilder sb = new StringBuilder();

            if (delimit)
                sb.AppendLine(LogDelimiterSingle);

            // AppendLine ends every item with a line break, so the result always ends with one; an
            // empty list with delimit false gives an empty string, and a null list throws here.
            foreach (string item in strings)
                sb.AppendLine(item);

            if (delimit)
                sb.AppendLine(LogDelimiterSingle);

            return sb.ToString();
        }
    }
}
