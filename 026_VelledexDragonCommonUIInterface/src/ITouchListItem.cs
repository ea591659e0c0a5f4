/*
 * Touch-list entry with a read-only action type and name and a settable selection.
 */
namespace Velledex.Dragon.Common.UI.Interface
{
    public interface ITouchListItem
    {
        TouchListActionType Action { get; }

        string Name { get; }

        bool Selected { get; set; }
    }
}
