namespace Velledex.Dragon.Controls.Interface
{
    public enum SupportedPageOrientation
    {
        Portrait = 1,

        Landscape = 2,

        /// <summary>
        /// Equals Portrait | Landscape, since 1 | 2 = 3.
        /// </summary>
        PortraitOrLandscape = 3,
    }
}
