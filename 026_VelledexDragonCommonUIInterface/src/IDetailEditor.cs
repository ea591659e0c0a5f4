/*
 * Describes an editor by item, type, titles and name, and returns the IPage to show for a selected
 * item.
 */
using System;

using Velledex.Dragon.Controls.Interface;

namespace Velledex.Dragon.Common.UI.Interface
{
    public interface IDetailEditor
    {
        string Item { get; set; }

        Type Kind { get; set; }

        string MajorTitle { get; set; }

        string MinorTitle { get; set; }

        string Name { get; set; }

        IPage GetPage(string selectedItem);
    }
}
