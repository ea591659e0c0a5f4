namespace Velledex.Dragon.Controls
{
    /// <summary>
    /// The ways a window can be shown.
    /// </summary>
    public enum WindowShowStyle : uint
    {
        Hide = 0,
        ShowNormal = 1,
        ShowMinimized = 2,
        ShowMaximized = 3,
        /// <summary>
        /// Maximize shares the value 3 with ShowMaximized, so converting the value back to a name
        /// can give either one.
        /// </summary>
        Maximize = 3,
        ShowNormalNoActivate = 4,
        Show = 5,
        Minimize = 6,
        ShowMinNoActivate = 7,
        ShowNoActivate = 8,
        Restore = 9,
        ShowDefault = 10,
        ForceMinimized = 11
    }
}
