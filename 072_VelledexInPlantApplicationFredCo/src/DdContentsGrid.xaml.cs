/*
 * Code-behind for a WPF user control. Its constructor only loads the layout defined in the
 * control's XAML.
 */
namespace Velledex.InPlant.Application.Fred.Common.Controls.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for DdContentsGrid.xaml
    /// </summary>
    public partial class DdContentsGrid : UserControl
    {
        public DdContentsGrid()
        {
            this.InitializeComponent();
        }
    }
}
