// Stand-in for Microsoft.WindowsCE.Forms.LogFont and its enumerations (Compact Framework): the
// Win32 LOGFONT layout, which System.Drawing.Font.FromLogFont reads.
using System.Runtime.InteropServices;

namespace Microsoft.WindowsCE.Forms
{
    [StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public class LogFont
    {
        public int Height;
        public int Width;
        public int Escapement;
        public int Orientation;
        public LogFontWeight Weight;
        public byte Italic;
        public byte Underline;
        public byte StrikeOut;
        public LogFontCharSet CharSet;
        public LogFontPrecision OutPrecision;
        public LogFontClipPrecision ClipPrecision;
        public LogFontQuality Quality;
        public LogFontPitchAndFamily PitchAndFamily;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string FaceName;
    }

    public enum LogFontWeight : int { DontCare = 0, Normal = 400, Bold = 700 }

    public enum LogFontCharSet : byte { ANSI = 0, Default = 1, Symbol = 2 }

    public enum LogFontPrecision : byte { Default = 0, String = 1, Character = 2, Stroke = 3, TrueType = 4 }

    public enum LogFontClipPrecision : byte { Default = 0, Character = 1, Stroke = 2 }

    public enum LogFontQuality : byte { Default = 0, Draft = 1, Proof = 2, NonAntiAliased = 3, AntiAliased = 4, ClearType = 5 }

    public enum LogFontPitchAndFamily : byte { Default = 0, Fixed = 1, Variable = 2 }
}
