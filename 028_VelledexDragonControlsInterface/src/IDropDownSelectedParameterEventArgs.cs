/*
 * Read-only view of a selection: its index and its label.
 */
namespace Velledex.Dragon.Controls.Interface
{
    public interface IDropDownSelectedParameterEventArgs
    {
        int SelectedIndex { get; }

        string SelectedLabel { get; }
    }
}
