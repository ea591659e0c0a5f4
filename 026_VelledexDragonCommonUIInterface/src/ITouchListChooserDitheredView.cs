/*
 * Modal chooser view listing TouchListChooserItem entries keyed by ulong.
 */
using System.Collections.Generic;

namespace Velledex.Dragon.Common.UI.Interface
{
    public interface ITouchListChooserDitheredView : IModalDitheredPageView
    {
        List<KeyValuePair<ulong, TouchListChooserItem>> Items { get; set; }
    }
}
