/*
 * Code-behind for a WPF user control that holds a data grid. A check box in the grid drives
 * selecting or clearing every row through a routed command handler. Once the grid has loaded, it
 * starts with no rows selected.
 */
namespace Velledex.InPlant.Application.Fred.Common.Controls.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for DcDdInstalledContentsGrid.xaml
    /// </summary>
    public partial class DcDdInstalledContentsGrid : UserControl
    {
        public DcDdInstalledContentsGrid()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Acts only when the command's original source is a check box. A checked box selects every
        /// row and an unchecked one clears the selection. Any other source leaves the selection
        /// unchanged.
        /// </summary>
        private void SelectAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var containingDataGrid = sender as DataGrid;
            if (containingDataGrid == null || e.OriginalSource == null)
            {
                return;
            }

            var source = (DependencyObject)e.OriginalSource;

            if (source != null && source is CheckBox)
            {
                var checkBoxInHeader = (CheckBox)source;
                if (checkBoxInHeader.IsChecked.Value)
                {
                    containingDataGrid.SelectAll();
                    return;
                }

                containingDataGrid.UnselectAll();
            }
        }

        /// <summary>
        /// Clears any selection present when the grid finishes loading, so every row starts out
        /// unselected.
        /// </summary>
        private void ContentDataGrid_OnLoaded(object sender, RoutedEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            if (dataGrid == null)
            {
                return;
            }

            dataGrid.UnselectAll();
        }
    }
}
