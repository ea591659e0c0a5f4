namespace EvreRex.Common.Drawing
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Runtime.InteropServices;
    using System.Text;


    //**************************************************************
    struct BlendFunction
    {
        /// <summary>
        /// Field order and byte sizes mirror the native BLENDFUNCTION layout, since the struct is
        /// passed by value to AlphaBlend; do not reorder or widen the fields.
        /// </summary>
        public byte BlendOp;
        public byte BlendFlags;
        public byte SourceConstantAlpha;
        public byte AlphaFormat;

        public BlendFunction(byte op, byte flags, byte alpha, byte format)
        {
            BlendOp = op;
            BlendFlags = flags;
            SourceConstantAlpha = alpha;
            AlphaFormat = format;
        }
    }
    //**************************************************************
    /// <summary>
    /// Provides methods for working with the Graphics Device Interface (GDI).
    /// </summary>
    public static class BmGraphics
    {
        const int SRCCOPY = 0x00CC0020;
        const byte AC_SRC_OVER = 0x00;
        const byte AC_SRC_ALPHA = 0x00;
        internal static bool bMissingCoreDllAlphaBlend = false;

        [DllImport("coredll.dll")]
        private static extern int BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, uint dwRop);

        [DllImport("coredll.dll", EntryPoint = "AlphaBlend")]
        private static extern int AlphaBlendCE(IntPtr hdcDest, int xDest, int yDest, int cxDest, int cyDest, IntPtr hdcSrc, int xSrc, int ySrc, int cxSrc, int cySrc, BlendFunction blendFunction);

        [DllImport("coredll.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        [System.Runtime.InteropServices.DllImport("EvreRex.Common.dll", EntryPoint = "BeeAlphaBlend3", SetLastError = true)]
        private static extern bool BeeAlphaBlend(IntPtr hdcDC, IntPtr hBitmap, int x, int y, byte Alpha);

        /// <summary>
        /// Draws the specified Image at the specified location and with the specified size.
        /// It applies a semi-transparency with a value given by the transparency parameter on the image. 
        /// If the Alpha parameter is 0 nothing will be drawn.
        /// If the Alpha parameter is 255, the image will be drawn normally.
        /// </summary>
        /// <param name="graphics">The System.Drawing.Graphics object where you want to draw the image</param>
        /// <param name="image">The Image object to draw. If null, nothing is drawn and an exception is thrown.</param> 
        /// <param name="transparency">The value of the alpha (transparency) of the image.</param> 
        /// <param name="x">The x-coordinate of the upper-left corner of the drawn image.</param>
        /// <param name="y">The y-coordinate of the upper-left corner of the drawn image.</param>
        public static bool DrawAlpha(Graphics graphics, Bitmap image, byte transparency, int x, int y)
        {
            // AlphaFormat 0 means only SourceConstantAlpha is applied; any per-pixel alpha in the
            // source is not used by this call.
            BlendFunction blendFunction = new BlendFunction(AC_SRC_OVER, 0, transparency, 0);
            // Alpha 0 draws nothing. The return value is always the fallback flag, not a success
            // indicator.
            if (transparency == 0) return bMissingCoreDllAlphaBlend;
            if (transparency == 255)
            {
                graphics.DrawImage(image, x, y);
                return bMissingCoreDllAlphaBlend;
            }

            // Only on Windows CE are the coredll imports used; elsewhere, such as in the designer,
            // the pixels are edited in managed code instead.
            if (System.Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                // Once AlphaBlend has been found missing, every later call goes straight to the
                // native fallback without trying coredll again.
                if (bMissingCoreDllAlphaBlend)
                {
                    // Do it the other way.
                    EvreRexDrawAlpha(graphics, image, transparency, x, y);
                    return bMissingCoreDllAlphaBlend;
                }
                using (Graphics g = Graphics.FromImage(image))
                {

                    IntPtr hdcDest = graphics.GetHdc();
                    IntPtr hdcSrc = g.GetHdc();

                    try
                    {
                        AlphaBlendCE(hdcDest, x, y, image.Width, image.Height, hdcSrc, 0, 0, image.Width, image.Height,
                                 blendFunction);
                    }
                    catch (MissingMethodException)
                    {
                        // Both HDCs are released before the fallback because EvreRexDrawAlpha
                        // takes its own HDC from the same Graphics. Zeroing them keeps the release
                        // block below from releasing them a second time.
                        if (IntPtr.Zero.Equals(hdcDest) == false)
                        {
                            graphics.ReleaseHdc(hdcDest);
                            hdcDest = IntPtr.Zero;
                        }
                        if (IntPtr.Zero.Equals(hdcSrc) == false)
                        {
                            g.ReleaseHdc(hdcSrc);
                            hdcSrc = IntPtr.Zero;
                        }
                        EvreRexDrawAlpha(graphics, image, transparency, x, y);
                        // Set after the fallback has run, so the flag stays false if the fallback
                        // itself throws.
                        bMissingCoreDllAlphaBlend = true;
                    }
                    if (IntPtr.Zero.Equals(hdcDest) == false)
                    {
                        graphics.ReleaseHdc(hdcDest);
                        hdcDest = IntPtr.Zero;
                    }
                    if (IntPtr.Zero.Equals(hdcSrc) == false)
                    {
                        g.ReleaseHdc(hdcSrc);
                        hdcSrc = IntPtr.Zero;
                    }
                }
            }
            else
                AlphaBlendCFDesignTime(graphics, image, x, y, transparency);
            return bMissingCoreDllAlphaBlend;
        }

        /// <summary>
        /// Sets the alpha byte (the 4th byte of an array of bytes representing a pixel formatted as Pixelformat.Format32bppArgb) 
        /// to the given alpha value of all pixels of an image, 
        /// before actually drawing it at the given position on the given graphics path.
        /// </summary>
        /// <param name="gr">Represents the Graphics object to draw the image into.</param>
        /// <param name="image">The image to actually draw.</param>
        /// <param name="x">The x-coordinate of the upper-left corner of the drawn image.</param>
        /// <param name="y">The y-coordinate of the upper-left corner of the drawn image.</param>
        /// <param name="transparency">The alpha value to set for all pixels of the given image.</param>
        private static void AlphaBlendCFDesignTime(Graphics gr, Bitmap image, int x, int y, byte transparency)
        {
            // Copying into a new 32bpp ARGB bitmap fixes the layout at four bytes per pixel,
            // whatever the source format, and leaves the caller's image unchanged.
            using (Bitmap maskedImage = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(maskedImage))
                {
                    g.DrawImage(image, 0, 0);
                }
                Rectangle bitmapRectangle = new Rectangle(0, 0, maskedImage.Width, maskedImage.Height);
                BitmapData bitmapData = maskedImage.LockBits(bitmapRectangle,
                                                            ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                IntPtr iPtr = bitmapData.Scan0;
                // The buffer is taken as Width * Height * 4 bytes with no row padding; a 10 x 2
                // image gives 80 bytes.
                int bitmapArraySizeInBytes = maskedImage.Width * maskedImage.Height * 4;
                byte[] rgbValues = new byte[bitmapArraySizeInBytes];
                Marshal.Copy(iPtr, rgbValues, 0, bitmapArraySizeInBytes);
                // Every fourth byte starting at index 3 is one pixel's alpha (3, 7, 11, ...), so
                // each pixel's own alpha is overwritten by the single transparency value.
                for (int index = 3; index < rgbValues.Length; index = index + 4)
                {
                    rgbValues[index] = transparency; //this is where alpha transparency channel is changed
                }
                System.Runtime.InteropServices.Marshal.Copy(rgbValues, 0, iPtr, bitmapArraySizeInBytes);
                // The bits must be unlocked before the bitmap can be drawn.
                maskedImage.UnlockBits(bitmapData);
                gr.DrawImage(maskedImage, x, y);
            }
        }

        /// <summary>
        /// Draws the specified Image at the specified location starting from the desired point of an opaque image.
        /// It applies a semi-transparency on the image. 
        /// If the Alpha parameter is 0 nothing will be drawn.
        /// If the Alpha parameter is 255 the image will be drawn normally.
        /// </summary>
        /// <param name="graphics">The System.Drawing.Graphics object where you want to draw the image</param>
        /// <param name="image">The Image object to draw. If null, nothing is drawn and an exception is thrown.</param> 
        /// <param name="transparency">The value of the alpha (transparency) of the image.</param> 
        /// <param name="x">The x-coordinate of the upper-left corner of the drawn image.</param>
        /// <param name="y">The y-coordinate of the upper-left corner of the drawn image.</param>
        private static void EvreRexDrawAlpha(Graphics graphics, Bitmap image, byte transparency, int x, int y)
        {
            IntPtr hdcImage = graphics.GetHdc();
            IntPtr imageBitmapHandle = IntPtr.Zero;

            try
            {
                // GetHbitmap creates a new GDI bitmap that this method owns; the finally block
                // deletes it on every path.
                imageBitmapHandle = image.GetHbitmap();

                // The native routine is given the inverse value: transparency 200 is passed as 55,
                // and 255 would be passed as 0.
                if (!BeeAlphaBlend(hdcImage, imageBitmapHandle, x, y, (byte)(255 - transparency)))
                {
                    int customErrorCode;
                    int win32ErrorCode;
                    // The last Win32 error is read right after the failing call, before any other
                    // P/Invoke can overwrite it.
                    string errorMessageForNativeAlphaBlend = GetErrorMessageForNativeAlphaBlend(Marshal.GetLastWin32Error(), out customErrorCode, out win32ErrorCode);
                    if (imageBitmapHandle != IntPtr.Zero)
                    {
                        DeleteObject(imageBitmapHandle);
                        imageBitmapHandle = IntPtr.Zero;
                    }
                    // This exception is not caught below; it still passes through the finally
                    // block, which releases the HDC.
                    throw new Exception("Drawing with native function BeeAlphaBlend failed. Error message: " + errorMessageForNativeAlphaBlend + ". Please contact support@imaging-vendor.example");
                }
            }
            catch (MissingMethodException x1)
            {
                if (imageBitmapHandle != IntPtr.Zero)
                {
                    DeleteObject(imageBitmapHandle);
                    imageBitmapHandle = IntPtr.Zero;
                }

                // The original message is kept and setup guidance is appended; the finally block
                // still frees the bitmap and releases the HDC.
                throw new MissingMethodException(x1.Message + "\nUnable to find EvreRex.Common.dll.\n" +
                                                "Please copy the appropriate EvreRex.Common.dll file from the %PROGRAMFILES%\\EvreRex\\iPack\\WinCE\\ for your device processor architecture into the execution folder.");
            }
            finally
            {
                if (imageBitmapHandle != IntPtr.Zero)
                {
                    DeleteObject(imageBitmapHandle);
                    imageBitmapHandle = IntPtr.Zero;
                }
                graphics.ReleaseHdc(hdcImage);
            }

        }
        /// <summary>
        /// Wraps the call to BeeAlphaBlend native function. Gets detailed error description 
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/aa914073(v=vs.85).aspx
        /// </summary>
        /// <param name="error">The error returned by BeeAlphaBlend</param>
        /// <returns>A string describing the error</returns>
        private static string GetErrorMessageForNativeAlphaBlend(int error, out int customErrorCode, out int aWin32ErrCode)
        {
            // The error packs two codes: the low 16 bits hold the Win32 code and the high 16 bits
            // the custom code. 0x00030005 gives custom code 3 and Win32 code 5.
            aWin32ErrCode = error & 0xFFFF;
            // The long mask keeps the result in 0 to 65535 even when the high bit of error is set.
            customErrorCode = (int)((error & 0xFFFF0000L) >> 16);
            StringBuilder sb = new StringBuilder("DrawAlphaBlendCE Error: ");
            switch (customErrorCode)
            {
                case 1:
                    sb.Append("GetObject failed.");
                    break;
                case 2:
                    sb.Append("Failed to create DIB section in memory.");
                    break;
                case 3:
                    sb.Append("Selecting a buffer bitmap to device context failed.");
                    break;
                case 4:
                    sb.Append("Selecting a bitmap to device context failed.");
                    break;
                case 5:
                    sb.Append("Copying memory failed.");
                    break;
                case 6:
                    sb.Append("Failed to delete device context.");
                    break;
                case 7:
                    sb.Append("Creating of device contexts failed.");
                    break;
                case 8:
                    sb.Append("Deleting of bitmap failed.");
                    break;
                default:
                    sb.Append("Invalid operation.");
                    break;
            }
            sb.Append(" (Error Code: ");
            // The full packed value is printed in decimal, so the example above appears as 196613.
            sb.Append(error.ToString());
            sb.Append(", Win32 Error Code: ");
            sb.Append(aWin32ErrCode.ToString());
            sb.Append(" )");
            return sb.ToString();
        }


        /// <summary>
        /// Creates a Bitmap having the specified size and initializes it with the given bitmap.
        /// </summary>
        /// <param name="bitmap">The bitmap to draw in the void new Bitmap.</param>
        /// <param name="size">The specified size of the new Bitmap. If the size does not correspond to the 
        /// size of the bitmap then the bitmap is stretched horizontally and/or vertically to fit the new size.</param>
        public static Bitmap ResizeBitmap(Bitmap bitmap, Size size)
        {
            // When the size already matches, the same instance is returned; callers must not
            // dispose both the input and the result in that case.
            if ((bitmap.Width == size.Width) && (bitmap.Height == size.Height))
            {
                return bitmap;
            }

            // The new bitmap belongs to the caller; a source smaller or larger than size is
            // stretched to fill it.
            Bitmap sizedMap = new Bitmap(size.Width, size.Height); //creates a Bitmap having the specified size
            Graphics g = Graphics.FromImage(sizedMap);
            //draw the received bitmap in the void bitmap of the specified size
            g.DrawImage(bitmap, new Rectangle(0, 0, size.Width, size.Height),
            new Rectangle(0, 0, bitmap.Width, bitmap.Height), GraphicsUnit.Pixel);
            g.Dispose();

            return sizedMap;
        }

        public static int CloneImage(IntPtr hdcDest, int nWidth, int nHeight, IntPtr hdcSrc)
        {
            // Copies from the top-left corner of the source to the top-left corner of the
            // destination; BitBlt returns nonzero on success.
            return BitBlt(hdcDest, 0, 0, nWidth, nHeight, hdcSrc, 0, 0, SRCCOPY);
        }
        internal static void DrawRoundedRectangle(Graphics g, Pen pen, Color innerColor, Rectangle rect, Size aFillet)
        {
            // The eight points outline an octagon whose corners are cut where the rounded ends
            // begin. With rect (0, 0, 100, 40) and a 10 x 10 fillet, the top edge runs from (5, 1)
            // to (95, 1) and the right edge from (100, 5) to (100, 35).
            Point[] pts = new Point[8];

            pts[0].X = rect.Left + aFillet.Width / 2;
            pts[0].Y = rect.Top + 1;

            pts[1].X = rect.Right - aFillet.Width / 2;
            pts[1].Y = rect.Top + 1;

            pts[2].X = rect.Right;
            pts[2].Y = rect.Top + aFillet.Height / 2;

            pts[3].X = rect.Right;
            pts[3].Y = rect.Bottom - aFillet.Height / 2;

            pts[4].X = rect.Right - aFillet.Width / 2;
            pts[4].Y = rect.Bottom;

            pts[5].X = rect.Left + aFillet.Width / 2;
            pts[5].Y = rect.Bottom;

            pts[6].X = rect.Left + 1;
            pts[6].Y = rect.Bottom - aFillet.Height / 2;

            pts[7].X = rect.Left + 1;
            pts[7].Y = rect.Top + aFillet.Height / 2;

            Brush brush = new SolidBrush(innerColor);

            g.DrawLine(pen, rect.Left + aFillet.Width / 2, rect.Top, rect.Right - aFillet.Width / 2, rect.Top);
            // Each corner is a full ellipse of fillet size, so the corner radius is half of
            // aFillet in each direction.
            g.FillEllipse(brush, rect.Right - aFillet.Width, rect.Top, aFillet.Width, aFillet.Height);
            g.DrawEllipse(pen, rect.Right - aFillet.Width, rect.Top, aFillet.Width, aFillet.Height);

            g.DrawLine(pen, rect.Right, rect.Top + aFillet.Height / 2, rect.Right, rect.Bottom - aFillet.Height / 2);
            g.FillEllipse(brush, rect.Right - aFillet.Width, rect.Bottom - aFillet.Height, aFillet.Width, aFillet.Height);
            g.DrawEllipse(pen, rect.Right - aFillet.Width, rect.Bottom - aFillet.Height, aFillet.Width, aFillet.Height);

            g.DrawLine(pen, rect.Right - aFillet.Width / 2, rect.Bottom, rect.Left + aFillet.Width / 2, rect.Bottom);
            g.FillEllipse(brush, rect.Left, rect.Bottom - aFillet.Height, aFillet.Width, aFillet.Height);
            g.DrawEllipse(pen, rect.Left, rect.Bottom - aFillet.Height, aFillet.Width, aFillet.Height);

            g.DrawLine(pen, rect.Left, rect.Bottom - aFillet.Height / 2, rect.Left, rect.Top + aFillet.Height / 2);

            g.FillEllipse(brush, rect.Left, rect.Top, aFillet.Width, aFillet.Height);
            g.DrawEllipse(pen, rect.Left, rect.Top, aFillet.Width, aFillet.Height);

            // The polygon is filled last and covers the inner parts of the ellipse outlines, so
            // only their outer arcs stay visible as rounded corners.
            g.FillPolygon(brush, pts);

            brush.Dispose();
        }

        private enum PF
        {
            PixelFormatIndexed = 0x00010000,
            PixelFormatGDI = 0x00020000,
            PixelFormatAlpha = 0x00040000,
            PixelFormatPAlpha = 0x00080000,
            PixelFormatExtended = 0x00100000,
            PixelFormatCanonical = 0x00200000,

            /// <summary>
            /// Index 10 in the low byte, 32 bits per pixel in the next byte, plus the alpha, GDI
            /// and canonical flags: 0x0A | 0x2000 | 0x40000 | 0x20000 | 0x200000 = 0x26200A.
            /// </summary>
            PixelFormat32bppARGB = (10 | (32 << 8) | PixelFormatAlpha | PixelFormatGDI | PixelFormatCanonical)
        }
    }
}
