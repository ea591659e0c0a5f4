/*
 * Code-behind for a WPF user control. Constructing it loads the layout declared in its XAML, and
 * nothing else.
 */
namespace Velledex.InPlant.Application.Fred.Common.Controls.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for DcOtherContentsGrid.xaml
    /// </summary>
    public partial class DcOtherContentsGrid : UserControl
    {
        public DcOtherContentsGrid()
        {
            this.InitializeComponent();
        }
    }
}
