/*
 * Code-behind for a WPF user control with no logic of its own. Constructing it loads its
 * XAML-defined layout.
 */
namespace Velledex.InPlant.Application.Fred.Common.Controls.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for OtherContentsGridInGetDefaults.xaml
    /// </summary>
    public partial class OtherContentsGridInGetDefaults : UserControl
    {
        public OtherContentsGridInGetDefaults()
        {
            this.InitializeComponent();
        }
    }
}
