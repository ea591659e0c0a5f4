/*
 * Abstract base for tree items. Subclasses supply IsChecked, whose nullable bool allows a third,
 * null state besides checked and unchecked, and TreeViewType starts as None.
 */
using ConfigurationManagementApp.Screens;
using System;
using ConfigurationManagementApp.Interfaces;

namespace ConfigurationManagementApp.BaseClasses
{
    public abstract class TreeBaseViewModel
    {
        public abstract Nullable<bool> IsChecked { get; set; }

        public TreeViewNode TreeViewType { get; set; }

        protected TreeBaseViewModel()
        {
            TreeViewType = TreeViewNode.None;
        }

    }
}
