/*
 * Code-behind for a WPF user control that only loads its XAML-defined layout.
 */
namespace Velledex.InPlant.Application.Fred.Common.Controls.Views
{
    using System.Windows.Controls;

    public partial class DcPicklistContentsGrid : UserControl
    {
        public DcPicklistContentsGrid()
        {
            this.InitializeComponent();
        }
    }
}
