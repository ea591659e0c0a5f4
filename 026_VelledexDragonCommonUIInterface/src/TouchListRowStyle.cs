/*
 * Row styles set through ITouchListItemStyle.RowStyle.
 */
namespace Velledex.Dragon.Common.UI.Interface
{
    public enum TouchListRowStyle
    {
        Normal,
        Selected
    }
}
