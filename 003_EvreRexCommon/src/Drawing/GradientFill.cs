namespace EvreRex.Common.Drawing
{
    using System.Drawing;

    /// <summary>
    /// Two-colour linear gradient fills of a rectangle, drawn one line of pixels at a time, so it
    /// needs only a pen.
    /// </summary>
    public sealed class GradientFill
    {
        public enum FillDirection
        {
            LeftToRight = 0,
            TopToBottom = 1
        }

        /// <summary>
        /// The first line gets startColor and the last endColor; the lines between are
        /// interpolated in each channel, alpha included.
        /// </summary>
        public static bool Fill(Graphics gr, Rectangle rc, Color startColor, Color endColor, FillDirection fillDirection)
        {
            int steps = (fillDirection == FillDirection.TopToBottom) ? rc.Height : rc.Width;
            if (steps <= 0)
                return false;

            using (Pen pen = new Pen(startColor))
            {
                for (int i = 0; i < steps; i++)
                {
                    float t = (steps == 1) ? 0F : (float)i / (steps - 1);
                    pen.Color = Color.FromArgb(
                        Mix(startColor.A, endColor.A, t),
                        Mix(startColor.R, endColor.R, t),
                        Mix(startColor.G, endColor.G, t),
                        Mix(startColor.B, endColor.B, t));
                    if (fillDirection == FillDirection.TopToBottom)
                        gr.DrawLine(pen, rc.Left, rc.Top + i, rc.Right - 1, rc.Top + i);
                    else
                        gr.DrawLine(pen, rc.Left + i, rc.Top, rc.Left + i, rc.Bottom - 1);
                }
            }
            return true;
        }

        private static int Mix(int from, int to, float t)
        {
            return (int)(from + (to - from) * t + 0.5F);
        }
    }
}
