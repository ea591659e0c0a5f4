namespace Velledex.Dragon.Controls.Interface
{
    public enum PageOrientation
    {
        None,

        /// <summary>
        /// (Not supported.) Page is in landscape mode with right side up.
        /// </summary>
        Portrait = 1,

        /// <summary>
        /// (Not supported.) Page is in landscape mode, with left side up.
        /// </summary>
        Landscape = 2,

        /// <summary>
        /// Specific values carry their base bit: 5 and 9 include Portrait 1, and 18 and 34 include
        /// Landscape 2.
        /// </summary>
        PortraitUp = 5,

        PortraitDown = 9,

        LandscapeLeft = 18,

        LandscapeRight = 34,
    }
}
