/*
 * Wraps a dictionary so that formatting it, for example into a log message, gives one key=value
 * line per entry through ToString.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Velledex.Dragon.CcsStyle.Common.Logging
{
    public class PrintableDictionary<TKey, TValue>
    {
        private readonly IDictionary<TKey, TValue> _dictionary;

        /// <summary>
        /// The dictionary is kept by reference, so ToString shows its contents at the moment of the
        /// call.
        /// </summary>
        public PrintableDictionary(IDictionary<TKey, TValue> dictionary)
        {
            _dictionary = dictionary;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            foreach (var item in _dictionary)
            {
                // Entries a→1 and b→2 give "a=1", newline, "b=2", newline, with a trailing
                // newline; an empty dictionary gives an empty string.
                sb.Append(string.Format("{0}={1}{2}", item.Key, item.Value, Environment.NewLine));
            }

            return sb.ToString();
        }
    }
}
