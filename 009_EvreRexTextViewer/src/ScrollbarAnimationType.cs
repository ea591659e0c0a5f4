/*
 * Picks when a scrollbar is drawn: always, only while scrolling, or never.
 */
namespace EvreRex.TextViewer
{
    public enum ScrollbarAnimationType 
    {
        AlwaysVisible = 0,
        VisibleDuringScrolling,
        Off
    };
}
