/*
 * Turns arbitrary values into log text. A formatter registered for the exact runtime type is tried
 * first, then enumerables are expanded element by element, byte arrays become hex, and anything
 * else falls back to ToString. Registered object formatters receive this instance, so they can
 * format nested values through the same rules.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Velledex.Dragon.CcsStyle.Common.Logging
{
    public class Formatter : IFormatter
    {
        private readonly Dictionary<System.Type, IObjectFormatter> _formatters = new Dictionary<System.Type, IObjectFormatter>();
   

        public void AddFormatter(IObjectFormatter formatter)
        {
            // Dictionary.Add throws if a formatter for the same type is already registered.
            _formatters.Add(formatter.TypeToFormat, formatter);
        }

        public string Format(object objectToFormat, uint indentationCount)
        {
            if (objectToFormat == null) return "Null";

            var objectType = objectToFormat.GetType();

            // Lookup uses the exact runtime type, so a formatter registered for a base class or
            // interface is not applied to derived types.
            if (_formatters.ContainsKey(objectType))
            {
                return _formatters[objectType].Format(objectToFormat, indentationCount, this);
            }

            // Strings and byte arrays are IEnumerable too, but they are excluded here so they are
            // not printed one char or one byte per element.
            if (typeof(IEnumerable).IsAssignableFrom(objectType) && !(objectToFormat is string) && !(objectToFormat is byte[]))
            {
                var sb = new StringBuilder();

                var list = (IEnumerable) objectToFormat;

                sb.Append("IEnumerable - ");

                foreach (var x in list)
                {
                    // Each element is formatted recursively and wrapped in braces, e.g. a list
                    // holding 1 and 2 gives "IEnumerable - {1} {2} ".
                    sb.Append($"{{{Format(x, indentationCount + 1)}}} ");
                }

                return sb.ToString();
            }

            if (objectType.IsAssignableFrom(typeof(byte[])))
            {
                var sb = new StringBuilder();

                var list = (byte[]) objectToFormat;

                sb.Append("0x");

                foreach (var t in list)
                {
                    // Two uppercase hex digits per byte, e.g. bytes 10 and 255 give "0x0AFF".
                    sb.Append(t.ToString("X2"));
                }

                return sb.ToString();
            }

            return objectToFormat.ToString();
        }

        public string GetIndentation(uint indentationCount)
        {
            var builder = new StringBuilder();

            // One tab per level, so a count of zero returns an empty string.
            for (var i = 0; i < indentationCount; i++)
            {
                builder.Append("\t");
            }

            return builder.ToString();
        }
    }
}
