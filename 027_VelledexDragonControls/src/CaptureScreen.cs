/*
 * Copies a rectangle of the screen into a new Bitmap of the same size by blitting from the
 * whole-screen device context into the bitmap's own device context. The file overload saves that
 * bitmap as a BMP.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Velledex.Dragon.Controls
{
    /// <summary>
    /// Utility class to save a snapshot of the screen
    /// </summary>
    public class CaptureScreen
    {
        #region P/Invokes
        
        /// <summary>
        /// Raster operation that copies source pixels unchanged to the destination.
        /// </summary>
        private const int SRCCOPY = 0x00CC0020;

        [DllImport("coredll.dll")]
        internal static extern int BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, uint dwRop);

        [DllImport("coredll.dll")]
        private static extern IntPtr GetDC(IntPtr hwnd);

        [DllImport("coredll.dll")]
        private static extern int ReleaseDC(IntPtr hwnd, IntPtr HDC);

        #endregion


        public static Bitmap Snapshot(Rectangle rectangle)
        {
            // A zero window handle gives the device context of the entire screen, released after
            // the copy.
            IntPtr screenDC = GetDC(IntPtr.Zero);

            Bitmap image = new Bitmap(rectangle.Width, rectangle.Height);

            using (Graphics g = Graphics.FromImage(image))
            {
                IntPtr hdc = g.GetHdc();
                // With a rectangle at (10,20) sized 100x50, screen pixels from (10,20) fill the
                // whole 100x50 bitmap from (0,0).
                BitBlt(hdc,
                      0, 0, 
                      rectangle.Width, rectangle.Height, 
                      screenDC,
                      rectangle.Left, rectangle.Top,
                      SRCCOPY);
                g.ReleaseHdc(hdc);
            }

            ReleaseDC(IntPtr.Zero, screenDC);

            return image;
        }

        public static void Snapshot(string fileName, Rectangle rectangle)
        {
            Bitmap image = Snapshot(rectangle);
            // Always written in BMP format, whatever extension fileName has.
            image.Save(fileName, ImageFormat.Bmp);
        }

    }
}
