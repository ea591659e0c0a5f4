/*
 * Code-behind that drives list-box selection from a select-all check box and keeps the listed
 * items in step with a new data context.
 */
using System.Windows;
using System.Windows.Input;
using UpgradeStudio.ViewModel;

namespace UpgradeStudio.View
{
    /// <summary>
    /// Interaction logic for TrexListParentView.xaml.
    /// </summary>
    public partial class TrexListParentView
    {
        public TrexListParentView()
        {
            InitializeComponent();
        }

        private void ParentListBox_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Refresh makes the list re-read its items from the newly bound data.
            ParentListBox.Items.Refresh();
        }

        private void SelectAllCheckBox_OnChecked(object sender, RoutedEventArgs e)
        {
            // Checking the box selects every item, and unchecking it clears the whole selection.
            ParentListBox.SelectAll();
        }
        private void SelectAllCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            ParentListBox.UnselectAll();
        }

        private void TrexCheckBox_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Handling the preview event stops right clicks from reaching the check box.
            e.Handled = true;
        }
    }
}
