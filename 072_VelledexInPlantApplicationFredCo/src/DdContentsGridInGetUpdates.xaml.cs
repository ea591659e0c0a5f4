/*
 * Code-behind for a WPF user control. Constructing it loads the layout declared in its XAML, and
 * nothing else.
 */
namespace Velledex.InPlant.Application.Fred.Common.Controls.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for DdContentsGridInGetUpdates.xaml
    /// </summary>
    public partial class DdContentsGridInGetUpdates : UserControl
    {
        public DdContentsGridInGetUpdates()
        {
            this.InitializeComponent();
        }
    }
}
