/*
 * Wraps a collection so that its ToString prints each element on its own line, in enumeration
 * order, for use in logged text.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Velledex.Dragon.CcsStyle.Common.Logging
{
    public class PrintableList<T>
    {
        private readonly ICollection<T> _categories;

        public PrintableList(ICollection<T> categories)
        {
            // Rejecting null here lets ToString enumerate the collection without a check of its
            // own.
            if (categories == null)
            {
                throw new ArgumentNullException("categories");
            }

            _categories = categories;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            foreach (var category in _categories)
            {
                // Elements "x" and "y" give "x", newline, "y", newline; a null element becomes an
                // empty line, because string.Format renders null as an empty string.
                sb.Append(string.Format("{0}{1}", category, Environment.NewLine));
            }

            return sb.ToString();
        }
    }
}
