/*
 * Declares two GDI+-style enums for the alpha image code: interpolation hints numbered 0 to 4 in
 * declaration order, and pixel format IDs listed with the flag values they can carry.
 */
using System.Windows.Forms;
using EvreRex.Common.Drawing;

namespace EvreRex.Common.AlphaImage
{
    internal enum InterpolationHint
    {
        InterpolationHintDefault,
        InterpolationHintNearestNeighbor,
        InterpolationHintBilinear,
        InterpolationHintAveraging,
        InterpolationHintBicubic
    }

    /// <summary>
    /// The five flag members are single bits, 2 to the 16th through 2 to the 21st, so a format can
    /// be tested against each with a bitwise AND; Undefined and DontCare both equal 0 and so
    /// compare equal.
    /// </summary>
    internal enum PixelFormatID
    {
        PixelFormatIndexed = 65536,     // Indexes into a palette
        PixelFormatGDI = 131072,     // Is a GDI-supported format
        PixelFormatAlpha = 262144,     // Has an alpha component
        PixelFormatPAlpha = 524288,     // Pre-multiplied alpha
        PixelFormatExtended = 1048576,    // Extended color 16 bits/channel
        PixelFormatCanonical = 2097152,
        PixelFormatUndefined = 0,
        PixelFormatDontCare = 0,
        PixelFormat1bppIndexed = 196865,
        PixelFormat4bppIndexed = 197634,
        PixelFormat8bppIndexed = 198659,
        PixelFormat16bppRGB555 = 135173,
        PixelFormat16bppRGB565 = 135174,
        PixelFormat16bppARGB1555 = 397319,
        PixelFormat24bppRGB = 137224,
        PixelFormat32bppRGB = 139273,
        PixelFormat32bppARGB = 2498570,
        PixelFormat32bppPARGB = 925707,
        PixelFormat48bppRGB = 1060876,
        PixelFormat64bppARGB = 3424269,
        PixelFormat64bppPARGB = 1851406,
        PixelFormatMax = 15
    }
}
