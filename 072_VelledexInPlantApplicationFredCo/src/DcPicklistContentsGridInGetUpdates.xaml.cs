/*
 * Code-behind for a WPF user control with no logic of its own. Constructing it loads the layout
 * declared in its XAML.
 */
namespace Velledex.InPlant.Application.Fred.Common.Controls.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for DcPicklistContentsGridInGetUpdates.xaml
    /// </summary>
    public partial class DcPicklistContentsGridInGetUpdates : UserControl
    {
        public DcPicklistContentsGridInGetUpdates()
        {
            this.InitializeComponent();
        }
    }
}
