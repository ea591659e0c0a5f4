using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;

namespace ConfigurationManagementApp
{

    /// <summary>
    /// A Binding converter that adds a bit of data-bound smarts to the TreeView.  It basically looks at the TreeViewItem and
    /// detects if it's the last item in an ItemsControl.  
    /// This converter returns true only if the item is the last item of an ItemsControl.
    /// 
    /// Technically this doesn't paint the graphics in the TreeView item, but binds true if the item is the last item.  The graphical lines
    /// on the TreeView item can then be done through setting triggers off of that binding value.
    /// </summary>
    class TreeViewLineConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value must be a TreeViewItem; any other type throws an
            // InvalidCastException.
            var item = (TreeViewItem)value;
            ItemsControl ic = ItemsControl.ItemsControlFromItemContainer(item);
            if (ic != null && ic.ItemContainerGenerator != null && ic.Items != null)
            {
                // we know that the parent is an ItemsControl... see if the last item is this TreeViewItem
                return ic.ItemContainerGenerator.
                IndexFromContainer(item) == ic.Items.Count - 1;

            }
            // Null is returned, not false, when the item has no owning ItemsControl.
            return null;

        }
        /// <summary>
        /// One-way only; the value written back is always false.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return false;
        }
    }
}
