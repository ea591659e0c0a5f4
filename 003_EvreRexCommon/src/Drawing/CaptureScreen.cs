using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System;
namespace EvreRex.Common.Drawing
{
    /// <summary>
    /// Copies pixels from a device context into a new bitmap with BitBlt.
    /// </summary>
    internal class CaptureScreen
    {
        /// <summary>
        /// Raster operation that copies source pixels straight to the destination.
        /// </summary>
        private const int SRCCOPY = 0xCC0020;

        /// <summary>
        /// coredll is the Windows CE library and gdi32 the desktop one. A P/Invoke entry binds on
        /// its first call, so the entry for the other platform is never loaded.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "BitBlt")]
        internal extern static int BitBltCE(
               IntPtr hdcDest, // handle to destination device context
               int nXDest, // x-coord of destination upper-left corner
               int nYDest, // y-coord of destination upper-left corner
               int nWidth, // width of destination rectangle
               int nHeight, // height of destination rectangle
               IntPtr hdcSrc, // handle to source device context
               int nXSrc, // x-coordinate of source upper-left corner
               int nYSrc, // y-coordinate of source upper-left corner
               uint dwRop // raster operation code
           );

        [DllImport("gdi32.dll", EntryPoint = "BitBlt")]
        internal extern static int BitBltDe(
               IntPtr hdcDest, // handle to destination device context
               int nXDest, // x-coord of destination upper-left corner
               int nYDest, // y-coord of destination upper-left corner
               int nWidth, // width of destination rectangle
               int nHeight, // height of destination rectangle
               IntPtr hdcSrc, // handle to source device context
               int nXSrc, // x-coordinate of source upper-left corner
               int nYSrc, // y-coordinate of source upper-left corner
               uint dwRop // raster operation code
           );

        [DllImport("coredll.dll", EntryPoint = "GetDC")]
        internal extern static IntPtr GetDC(IntPtr hwnd);

        internal static int BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, uint dwRop)
        {
            // Picks the native entry for the running platform, so the same assembly runs on a
            // device or a desktop.
            if (System.Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                return BitBltCE(hdcDest, nXDest, nYDest, nWidth, nHeight, hdcSrc, nXSrc, nYSrc, dwRop);
            }
            else
            {
                return BitBltDe(hdcDest, nXDest, nYDest, nWidth, nHeight, hdcSrc, nXSrc, nYSrc, dwRop);
            }
        }


        /// <summary>
        /// Returns a new bitmap that the caller owns and must dispose. Source pixels from
        /// rectangle's top-left land at (0, 0).
        /// </summary>
        public static Bitmap Snapshot(Graphics aGraphics, Rectangle rectangle)
        {
            // 24bpp matches the format that Ellipse locks the bitmap with.
            Bitmap bmpRet = new Bitmap(rectangle.Width, rectangle.Height, PixelFormat.Format24bppRgb);
            using (Graphics fromImagegraphics = Graphics.FromImage(bmpRet))
            {
                // Each GetHdc must be paired with ReleaseHdc, and neither Graphics can be drawn on
                // while its HDC is held.
                IntPtr hdcDest = fromImagegraphics.GetHdc();
                IntPtr hdcSrc = aGraphics.GetHdc();
                BitBlt(hdcDest, 0, 0, rectangle.Width, rectangle.Height, hdcSrc, rectangle.Left, rectangle.Top, SRCCOPY); ;
                fromImagegraphics.ReleaseHdc(hdcDest);
                aGraphics.ReleaseHdc(hdcSrc);
            }
            return bmpRet;
        }
    }
}
