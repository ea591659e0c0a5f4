using System.Collections.Generic;
using System.Linq;
using ConfigurationManagementApp.BaseClasses;
using Xunit;

namespace Velledex.Tests.ConfigurationManagement
{
    /// <summary>
    /// The checkable configuration lists of the main window, whose checked entries are what each
    /// job copies, deletes or prints.
    /// </summary>
    public class ConfigTreeTests
    {
        private static TreeRootViewModel Root(params string[] names)
        {
            var root = new TreeRootViewModel("PC");
            root.Children.AddRange(names.Select(name => new TreeViewModel(name)));
            root.Children.Sort();
            root.InitializeItem();
            return root;
        }

        [Fact]
        public void ConfigurationsSortInNaturalOrder()
        {
            var root = Root("Item10", "item2", "Item", "Item2b");

            Assert.Equal(new[] { "Item", "item2", "Item2b", "Item10" }, root.Children.Select(c => c.Name));
            // A digit run past the int range, such as a date stamp, still sorts by its value.
            Assert.Equal(new[] { "Item9", "Item20240101120000" }, Root("Item20240101120000", "Item9").Children.Select(c => c.Name));
        }

        [Fact]
        public void TheRootChecksItsEnabledConfigurationsAndShowsMixedStatesAsIndeterminate()
        {
            var root = Root("A", "B", "C");
            root.Children[2].IsEnabled = false;

            root.IsChecked = true;
            Assert.Equal(new bool?[] { true, true, false }, root.Children.Select(c => c.IsChecked));

            root.Children[1].IsChecked = false;
            Assert.Null(root.IsChecked);
            root.Children[0].IsChecked = false;
            Assert.False(root.IsChecked);
        }
    }
}
