/*
 * Exposes a settable row style, either Normal or Selected.
 */
namespace Velledex.Dragon.Common.UI.Interface
{
    public interface ITouchListItemStyle
    {
        TouchListRowStyle RowStyle { get; set; }
    }
}
