/*
 * Formats values of one exact type, using the overall formatter for nested values.
 */
using System;

namespace Velledex.Dragon.CcsStyle.Common.Logging
{
    public interface IObjectFormatter
    {
        string Format(object objectToFormat, uint indentationCount, IFormatter formatter);
        Type TypeToFormat { get; }
    }
}
