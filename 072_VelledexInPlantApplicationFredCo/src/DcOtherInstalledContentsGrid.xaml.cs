/*
 * Code-behind for a WPF user control. Its only behaviour is loading the layout declared in its
 * XAML when constructed.
 */
namespace Velledex.InPlant.Application.Fred.Common.Controls.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for DcOtherInstalledContentsGrid.xaml
    /// </summary>
    public partial class DcOtherInstalledContentsGrid : UserControl
    {
        public DcOtherInstalledContentsGrid()
        {
            this.InitializeComponent();
        }
    }
}
