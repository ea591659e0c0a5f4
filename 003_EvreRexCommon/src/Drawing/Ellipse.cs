/*
 * Paints an elliptical radial gradient into a region of a Graphics surface or of a bitmap. The
 * first two overloads only copy the region into a bitmap of the same size and draw it back. The
 * bitmap-only overload does the per-pixel blending between a centre colour and a surround colour.
 * Its distance helper stretches the ellipse into a circle with a radius of half the width.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace EvreRex.Common.Drawing
{
    internal class Ellipse
    {
        internal static void FillGradientEllipse(Graphics aGraphics, Rectangle aRecDest, Color aColorCenter, Color aColorSurround)
        {
            // Captures the region's current pixels so a transparent surround can blend with what
            // is already drawn; the result is drawn back unscaled at the rectangle's corner.
            using (Bitmap bmpDest = CaptureScreen.Snapshot(aGraphics, aRecDest))
            {
                FillGradientEllipse(bmpDest, aColorCenter, aColorSurround);
                aGraphics.DrawImage(bmpDest, aRecDest.X, aRecDest.Y);
            }
        }

        internal static void FillGradientEllipse(Bitmap aBmpDest, Rectangle aRecDest, Color aColorCenter, Color aColorSurround)
        {
            using (Bitmap bmpTemp = new Bitmap(aRecDest.Width, aRecDest.Height))
            {
                using (Graphics g = Graphics.FromImage(bmpTemp))
                {
                    // Copies only aRecDest out of the source into a same-sized temporary bitmap,
                    // so drawing it back into the same rectangle keeps the pixels 1:1.
                    g.DrawImage(aBmpDest, new Rectangle(0, 0, aRecDest.Width, aRecDest.Height), aRecDest, GraphicsUnit.Pixel);
                }
                FillGradientEllipse(bmpTemp, aColorCenter, aColorSurround);
                using (Graphics g = Graphics.FromImage(aBmpDest))
                {
                    g.DrawImage(bmpTemp, aRecDest);
                }
            }
        }
        internal static void FillGradientEllipse(Bitmap aBmpDest, Color aColorCenter, Color aColorSurround)
        {
            //lock picture data 
            BitmapData m = aBmpDest.LockBits(new Rectangle(0, 0, aBmpDest.Width, aBmpDest.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            //Get the address of the first line.
            IntPtr ptr = m.Scan0;
            // Stride can include row padding, so the buffer covers whole padded rows and each
            // pixel sits at row times Stride plus column times 3, in B, G, R byte order.
            int s = (m.Stride) * (m.Height);
            byte[] values = new byte[s];
            //Copy the RGB values into the array.
            Marshal.Copy(ptr, values, 0, s);

            //draw a ellipse of graphish
            int xC = aBmpDest.Width / 2;
            int yC = aBmpDest.Height / 2;
            for (int j = 0; j < aBmpDest.Height; j++)
            {
                for (int i = 0; i < aBmpDest.Width; i++)
                {
                    int index = (j * m.Stride) + (i * 3);
                    // Coordinates shift by one and the vertical offset is divided by height/width,
                    // turning the ellipse into a circle of radius xC; for 10x6, xC is 5, yC is 3,
                    // and pixel (9,2) gives distance 5, the edge, while pixels beyond xC stay
                    // untouched.
                    double dLen = GetScaledDistance(i + 1, j + 1, xC, yC);
                    if (!(dLen > xC))
                    {
                        if (dLen == 0)
                        {
                            values[index] = aColorCenter.B;
                            values[index + 1] = aColorCenter.G;
                            values[index + 2] = aColorCenter.R;
                        }
                        else
                        {
                            Color colorPixel;
                            // With a Transparent surround, the pixel's existing colour acts as the
                            // surround, so the centre colour fades into the background.
                            if (aColorSurround == Color.Transparent)
                            {
                                colorPixel = Color.FromArgb(values[index + 2], values[index + 1], values[index]);
                                colorPixel = GetPixelColor(colorPixel, aColorCenter, dLen / xC);
                            }
                            else
                            {
                                colorPixel = GetPixelColor(aColorSurround, aColorCenter, dLen / xC);
                            }

                            values[index] = colorPixel.B;
                            values[index + 1] = colorPixel.G;
                            values[index + 2] = colorPixel.R;
                        }
                    }
                }
            }
            // Writes the bytes back before UnlockBits, while Scan0 still points at the locked
            // data.
            Marshal.Copy(values, 0, ptr, s);
            aBmpDest.UnlockBits(m);
        }

        private static double GetScaledDistance(int aX, int aY, int aAMax, int aBMax)
        {
            double dScale = (float)aBMax / (float)aAMax;
            return Math.Sqrt((aX - aAMax) * (aX - aAMax) + ((aY - aBMax) / dScale) * ((aY - aBMax) / dScale));
        }

        private static Color GetPixelColor(Color aColorSurround, Color aColorCentre, double aRate)
        {
            // Linear blend from centre (rate 0) to surround (rate 1), truncated to a byte: R 200
            // to 100 at rate 0.5 gives 150. Alpha is dropped, so the result is opaque.
            byte b = (byte)(aColorCentre.B + (aColorSurround.B - aColorCentre.B) * aRate);
            byte r = (byte)(aColorCentre.R + (aColorSurround.R - aColorCentre.R) * aRate);
            byte g = (byte)(aColorCentre.G + (aColorSurround.G - aColorCentre.G) * aRate);
            return Color.FromArgb(r, g, b);
        }
    }
}
