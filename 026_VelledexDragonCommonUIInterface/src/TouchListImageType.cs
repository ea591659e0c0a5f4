/*
 * Image choices for touch-list rows: chevrons, check boxes, close marks, pencils, a blank, and
 * Wi-Fi levels, many with focused or reversed variants.
 */
namespace Velledex.Dragon.Common.UI.Interface
{
    public enum TouchListImageType
    {
        None,
        ChevronOn,
        ChevronReveresed,
        CheckboxOn,
        CheckboxOnFocused,
        CheckBoxOff,
        CheckboxOffFocused,
        CloseX,
        CloseXReversed,
        CheckMark,
        Pencil,
        PencilReversed,
        PencilYellow,
        Blank,
        WiFi100Blue,
        WiFi66Blue,
        WiFi33Blue,
        WiFi10Blue,
        WiFi100BlueReversed,
        WiFi66BlueReversed,
        WiFi33BlueReversed,
        WiFi10BlueReversed
    }
}
