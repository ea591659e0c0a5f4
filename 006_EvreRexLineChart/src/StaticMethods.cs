/*
 * Builds a rotated font by filling a LogFont and handing it to Font.FromLogFont.
 */
using System.Drawing;
using Microsoft.WindowsCE.Forms;

namespace EvreRex.LineChart
{
    static class StaticMethods
    {
        internal static Font CreateRotatedFont(string fontname, float height, int angleInDegrees)
        {
            LogFont lf = new LogFont();
            // A negative LogFont height asks for that character height rather than a cell height.
            lf.Height = (int)-height;
            lf.FaceName = fontname;
            // Escapement is in tenths of a degree, so 90 degrees becomes 900.
            lf.Escapement = 10 * angleInDegrees;
            lf.Orientation = lf.Escapement;
            lf.CharSet = LogFontCharSet.Default;
            lf.OutPrecision = LogFontPrecision.Default;
            lf.ClipPrecision = LogFontClipPrecision.Default;
            lf.Quality = LogFontQuality.ClearType;
            lf.PitchAndFamily = LogFontPitchAndFamily.Default;
            return Font.FromLogFont(lf);
        }
    }
}
