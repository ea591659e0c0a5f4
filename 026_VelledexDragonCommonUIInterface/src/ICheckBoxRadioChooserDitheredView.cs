/*
 * Modal view holding chooser items keyed by ulong, without inheriting
 * ITouchListChooserDitheredView.
 */
using System.Collections.Generic;

namespace Velledex.Dragon.Common.UI.Interface
{
    public interface ICheckBoxRadioChooserDitheredView : IModalDitheredPageView
    {
        List<KeyValuePair<ulong, TouchListChooserItem>> Items { get; set;  }
    }
}
