/*
 * Declares the shared drawing vocabulary: an interface for anchored elements that draw themselves
 * and report changes, enums whose member names follow GDI+ constants, a STATSTG structure laid out
 * for interop, and small native structs that each hold pointers. None of these types holds logic,
 * so the explicit values and field orders here are all they define.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using EvreRex.Common.Drawing.Native;
using EvreRex.Common.AlphaImage;
using FILETIME = EvreRex.Common.Drawing.Native.FILETIME;

namespace EvreRex.Common.Drawing
{
    /// <summary>
    /// An element is placed by Bounds and Anchor, painted onto a Graphics with a parent offset
    /// point, and observed through Changed.
    /// </summary>
    public interface IGraphicsElement
    {
        Rectangle Bounds { get; set; }
        AnchorStyles Anchor { get; set; }

        void Draw(Graphics graphics, Point parentOffset);

        event EventHandler Changed;
    }

    public enum PenAlignment
    {
        PenAlignmentCenter = 0,
        PenAlignmentInset = 1
    }

    public enum LineCap
    {
        /// <summary>
        /// ANDing a cap with this mask gives nonzero for the anchor caps (16 to 20) and Custom, and
        /// zero for Flat, Square, Round and Triangle (0 to 3).
        /// </summary>
        LineCapAnchorMask = 240,
        LineCapArrowAnchor = 20,
        LineCapCustom = 255,
        LineCapDiamondAnchor = 19,
        LineCapFlat = 0,
        LineCapNoAnchor = 16,
        LineCapRound = 2,
        LineCapRoundAnchor = 18,
        LineCapSquare = 1,
        LineCapSquareAnchor = 17,
        LineCapTriangle = 3
    }

    public enum DashStyle
    {
        DashStyleCustom = 5,
        DashStyleDash = 1,
        DashStyleDashDot = 3,
        DashStyleDashDotDot = 4,
        DashStyleDot = 2,
        DashStyleSolid = 0
    }

    public enum DashCap
    {
        DashCapFlat = 0,
        DashCapTriangle = 3,
        DashCapRound = 2
    }

    /// <summary>
    /// Members are declared out of numeric order; Miter is 0, so it is the default value of a
    /// LineJoin field.
    /// </summary>
    public enum LineJoin
    {
        LineJoinBevel = 1,
        LineJoinMiter = 0,
        LineJoinRound = 2,
        LineJoinMiterClipped = 3
    }

    public enum FlushIntention
    {
        /// <summary>
        /// Values are implicit, Flush 0 and Sync 1; reordering these members, or those of FillMode,
        /// WarpMode and Unit, renumbers them.
        /// </summary>
        FlushIntentionFlush,
        FlushIntentionSync
    }

    public enum FillMode
    {
        FillModeAlternate,
        FillModeWinding
    }

    public enum WarpMode
    {
        WarpModePerspective,
        WarpModeBilinear
    }

    public enum Unit
    {
        UnitWorld,
        UnitDisplay,
        UnitPixel,
        UnitPoint,
        UnitInch,
        UnitDocument,
        UnitMillimeter
    }

    internal enum HatchStyle
    {
        HatchStyleHorizontal = 0,
        HatchStyleVertical = 1,
        HatchStyleForwardDiagonal = 2,
        HatchStyleBackwardDiagonal = 3,
        HatchStyleCross = 4,
        HatchStyleDiagonalCross = 5,
        HatchStyle05Percent = 6,
        HatchStyle10Percent = 7,
        HatchStyle20Percent = 8,
        HatchStyle25Percent = 9,
        HatchStyle30Percent = 10,
        HatchStyle40Percent = 11,
        HatchStyle50Percent = 12,
        HatchStyle60Percent = 13,
        HatchStyle70Percent = 14,
        HatchStyle75Percent = 15,
        HatchStyle80Percent = 16,
        HatchStyle90Percent = 17,
        HatchStyleLightDownwardDiagonal = 18,
        HatchStyleLightUpwardDiagonal = 19,
        HatchStyleDarkDownwardDiagonal = 20,
        HatchStyleDarkUpwardDiagonal = 21,
        HatchStyleWideDownwardDiagonal = 22,
        HatchStyleWideUpwardDiagonal = 23,
        HatchStyleLightVertical = 24,
        HatchStyleLightHorizontal = 25,
        HatchStyleNarrowVertical = 26,
        HatchStyleNarrowHorizontal = 27,
        HatchStyleDarkVertical = 28,
        HatchStyleDarkHorizontal = 29,
        HatchStyleDashedDownwardDiagonal = 30,
        HatchStyleDashedUpwardDiagonal = 31,
        HatchStyleDashedHorizontal = 32,
        HatchStyleDashedVertical = 33,
        HatchStyleSmallConfetti = 34,
        HatchStyleLargeConfetti = 35,
        HatchStyleZigZag = 36,
        HatchStyleWave = 37,
        HatchStyleDiagonalBrick = 38,
        HatchStyleHorizontalBrick = 39,
        HatchStyleWeave = 40,
        HatchStylePlaid = 41,
        HatchStyleDivot = 42,
        HatchStyleDottedGrid = 43,
        HatchStyleDottedDiamond = 44,
        HatchStyleShingle = 45,
        HatchStyleTrellis = 46,
        HatchStyleSphere = 47,
        HatchStyleSmallGrid = 48,
        HatchStyleSmallCheckerBoard = 49,
        /// <summary>
        /// LargeGrid is 4, the same value as Cross, so the two cannot be told apart once stored and
        /// a switch cannot have a case for each.
        /// </summary>
        HatchStyleLargeGrid = 4,
        HatchStyleLargeCheckerBoard = 50,
        HatchStyleOutlinedDiamond = 51,
        HatchStyleSolidDiamond = 52,
        /// <summary>
        /// Min and Max alias Horizontal (0) and SolidDiamond (52); Total is 53, one past Max, the
        /// count of values 0 to 52.
        /// </summary>
        HatchStyleMin = 0,
        HatchStyleMax = 52,
        HatchStyleTotal = 53
    }

    public enum SmoothingMode
    {
        /// <summary>
        /// Invalid is -1, so the default value of a SmoothingMode field is Default (0), not
        /// Invalid.
        /// </summary>
        SmoothingModeInvalid = -1,
        SmoothingModeDefault = 0,
        SmoothingModeHighSpeed = 1,
        SmoothingModeHighQuality = 2,
        SmoothingModeNone = 3,
        SmoothingModeAntiAlias = 4
    }

    internal enum CombineMode
    {
        CombineModeReplace,
        CombineModeIntersect,
        CombineModeUnion,
        CombineModeXor,
        CombineModeExclude,
        CombineModeComplement
    }

    internal enum QualityMode
    {
        QualityModeInvalid = -1,
        QualityModeDefault = 0,
        QualityModeLow = 1,
        QualityModeHigh = 2
    }

    internal enum WrapMode
    {
        WrapModeTile,
        WrapModeTileFlipX,
        WrapModeTileFlipY,
        WrapModeTileFlipXY,
        WrapModeClamp
    }

    /// <summary>
    /// Single corners are distinct bits, so sets combine with OR: RectCornersLeft is 1|4 = 5 and
    /// All is 1|2|4|8 = 15; test a corner with (value &amp; TopLeft) != 0.
    /// </summary>
    [Flags]
    public enum RectCorners
    {
        None        = 0,
        TopLeft     = 1,
        TopRight    = 2,
        BottomLeft  = 4,
        BottomRight = 8,
        RectCornersLeft = TopLeft | BottomLeft,
        RectCornersRight = TopRight | BottomRight,
        RectCornersTop = TopLeft | TopRight,
        RectCornersBottom = BottomLeft | BottomRight,
        All = TopLeft | TopRight | BottomLeft | BottomRight
    }

    public enum GradientFillDirection
    {
        TopToBottom = 0,
        LeftToRight = 1
    }

    internal enum LinearGradientMode
    {
        LinearGradientModeHorizontal = 0,
        LinearGradientModeVertical = 1,
        LinearGradientModeForwardDiagonal = 2,
        LinearGradientModeBackwardDiagonal = 3,
    }

    public enum FeatureCheck
    {
        /// <summary>
        /// NotYetChecked is 0, so a new FeatureCheck field starts unchecked until set to Present or
        /// NotPresent.
        /// </summary>
        NotYetChecked = 0,
        Present = 1,
        NotPresent = 2
    }

    internal enum BrushType
    {
        BrushTypeSolidColor = 0,
        BrushTypeHatchFill = 1,
        BrushTypeTextureFill = 2,
        BrushTypePathGradient = 3,
        BrushTypeLinearGradient = 4
    }

    internal enum ColorAdjustType
    {
        ColorAdjustTypeDefault = 0,
        ColorAdjustTypeBitmap = 1,
        ColorAdjustTypeBrush = 2,
        ColorAdjustTypePen = 3,
        ColorAdjustTypeText = 4,
        ColorAdjustTypeCount = 5,
        ColorAdjustTypeAny = 6
    }

    /// <summary>
    /// Sequential layout with the Unicode charset; pwcsName is marshaled as a pointer to a wide
    /// string.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct STATSTG
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwcsName;
        public int type;
        public long cbSize;
        public FILETIME mtime;
        public FILETIME ctime;
        public FILETIME atime;
        public int grfMode;
        public int grfLocksSupported;
        public Guid clsid;
        public int grfStateBits;
        public int reserved;
    }

    namespace Native
    {
        /// <summary>
        /// Both pointer fields are private, so only native code or marshaling fills them; code
        /// outside the struct cannot read them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct GdiplusStartupOutput
        {
            private IntPtr NotificationHook;
            private IntPtr NotificationUnhook;
        }

        public struct FILETIME
        {
            /// <summary>
            /// Low and high 32-bit halves of one 64-bit value; combine as ((long)dwHighDateTime
            /// &lt;&lt; 32) | (uint)dwLowDateTime, since a signed low half would sign-extend.
            /// </summary>
            public int dwLowDateTime;
            public int dwHighDateTime;
        }

        /// <summary>
        /// Each of these three structs wraps one private IntPtr, so it has pointer size while the
        /// compiler keeps the handle kinds from being swapped.
        /// </summary>
        public struct GpImageAttributes
        {
            private IntPtr ptr;
        }

        public struct GpRegion
        {
            private IntPtr ptr;
        }

        public struct GpMatrix
        {
            private IntPtr ptr;
        }
    }
}
