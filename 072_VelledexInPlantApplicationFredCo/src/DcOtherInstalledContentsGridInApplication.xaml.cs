/*
 * Code-behind for a WPF user control whose only logic is loading the layout declared in its XAML
 * when constructed.
 */
namespace Velledex.InPlant.Application.Fred.Common.Controls.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for DcOtherInstalledContentsGridInApplication.xaml
    /// </summary>
    public partial class DcOtherInstalledContentsGridInApplication : UserControl
    {
        public DcOtherInstalledContentsGridInApplication()
        {
            this.InitializeComponent();
        }
    }
}
