/*
 * Code-behind for a WPF user control with no logic of its own. Constructing it loads the
 * XAML-defined layout.
 */
namespace Velledex.InPlant.Application.Fred.Common.Controls.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for DcDdContentsGridInGetUpdates.xaml
    /// </summary>
    public partial class DcDdContentsGridInGetUpdates : UserControl
    {
        public DcDdContentsGridInGetUpdates()
        {
            this.InitializeComponent();
        }
    }
}
