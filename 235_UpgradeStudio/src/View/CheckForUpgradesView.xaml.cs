/*
 * Code-behind that shows or hides the detail section of each content category in a list. Each
 * button carries its category's name as the command parameter. The handlers find the first list
 * item with that name and swap the item's two visibility properties, one to Visible and the other
 * to Collapsed.
 */
using System.Windows;
using System.Windows.Controls;
using UpgradeStudio.ViewModel;

namespace UpgradeStudio.View
{
    /// <summary>
    /// Interaction logic for CheckForUpgradesView.xaml.
    /// </summary>
    public partial class CheckForUpgradesView
    {
        public CheckForUpgradesView()
        {
            InitializeComponent();
        }

        private void ShowDetailsButton_OnClick(object sender, RoutedEventArgs e)
        {
            // e.Source is cast straight to Button, so the event must come from a Button or the
            // cast throws.
            Button button = (Button)e.Source;
            var categoryName = (string) button.CommandParameter;

            ContentCategoryViewModel selectedCategory = null;
            // Matching is by name, so if two categories share a name only the first one is
            // changed.
            foreach (ContentCategoryViewModel category in ContentCategoriesListBox.Items)
            {
                if (category.Name != categoryName) continue;

                selectedCategory = category;
                break;
            }

            // If no category has that name, the view is left unchanged.
            if (selectedCategory == null) return;

            selectedCategory.ShowDetailsVisibility = Visibility.Collapsed;
            selectedCategory.HideDetailsVisibility = Visibility.Visible;
        }

        private void HideDetailsButton_Click(object sender, RoutedEventArgs e)
        {
            Button button = (Button)e.Source;
            var categoryName = (string)button.CommandParameter;

            ContentCategoryViewModel selectedCategory = null;
            foreach (ContentCategoryViewModel category in ContentCategoriesListBox.Items)
            {
                if (category.Name != categoryName) continue;

                selectedCategory = category;
                break;
            }

            if (selectedCategory == null) return;

            // This reverses the show handler and restores the state with the details hidden.
            selectedCategory.ShowDetailsVisibility = Visibility.Visible;
            selectedCategory.HideDetailsVisibility = Visibility.Collapsed;
        }
    }
}
