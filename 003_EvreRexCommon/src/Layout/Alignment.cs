namespace EvreRex.Common.Layout
{
    /// <summary>
    /// Nine-way placement of content in a box, vertical part first.
    /// </summary>
    public enum Alignment
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight
    }
}
