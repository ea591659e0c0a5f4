/*
 * Contract for turning objects into log text, with pluggable per-type formatters and tab
 * indentation.
 */
namespace Velledex.Dragon.CcsStyle.Common.Logging
{
    
    public interface IFormatter
    {
        string Format(object objectToFormat, uint indentationCount);
        void AddFormatter(IObjectFormatter objectFormatter);
        string GetIndentation(uint indentationCount);
    }
}
