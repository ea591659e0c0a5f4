/*
 * Detail editor whose choices are ulong keys paired with strings.
 */
using System.Collections.Generic;

namespace Velledex.Dragon.Common.UI.Interface
{
    public interface IRadioEditor : IDetailEditor
    {
        List<KeyValuePair<ulong, string>> Items { get; set; }
    }
}
