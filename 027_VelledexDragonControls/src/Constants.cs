namespace Velledex.Dragon.Controls
{
    using EvreRex.Common.Layout;
    using EvreRex.Common.TextRenderer;

    /// <summary>
    /// Layout values the Dragon titles and buttons share.
    /// </summary>
    public static class Constants
    {
        public const Alignment Left = Alignment.MiddleLeft;
        public const Alignment CenterLeft = Alignment.MiddleLeft;
        public const Alignment BottomLeft = Alignment.BottomLeft;
        public const TextWrappingModes CenterWordWrap = TextWrappingModes.Auto;
    }
}
