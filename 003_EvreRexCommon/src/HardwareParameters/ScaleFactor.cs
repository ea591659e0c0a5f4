/*
 * Keeps one shared scale factor, reset to 1 by 1 off Windows CE and otherwise taken as the
 * caller's auto-scale dimensions divided by 96.
 */
using System;

namespace EvreRex.Common.HardwareParameters
{
    public class ScaleFactor
    {
        public static System.Drawing.SizeF ScaleDimensions;
        static ScaleFactor()
        {
            ScaleDimensions = new System.Drawing.SizeF(1.0F, 1.0F);
        }

        public static void DetectResolutionSize(System.Drawing.SizeF aCurrentAutoScaleDimensions)
        {
            if (System.Environment.OSVersion.Platform != System.PlatformID.WinCE)
            {
                ScaleDimensions = new System.Drawing.SizeF(1.0F, 1.0F);
                return;
            }
            // Each axis is divided separately, so dimensions of 192 by 144 give a factor of 2.0 by
            // 1.5.
            ScaleDimensions = new System.Drawing.SizeF(aCurrentAutoScaleDimensions.Width / (96.0F), aCurrentAutoScaleDimensions.Height / (96.0F));
        }
    }
}
