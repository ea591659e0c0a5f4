using System;
using System.Drawing;
using System.Collections;


namespace EvreRex.LineChart
{
    /// <summary>Static class BrushesAndPens. It allows cashing Brush and Pen objects</summary>

    internal static class BrushesAndPens
    {
        /// <summary>
        /// Brushes keyed by Color. Color equality also compares names, so a named colour and the
        /// same ARGB value may get separate entries.
        /// </summary>
        private static Hashtable m_htBrushes;
        /// <summary>
        /// Pens keyed by a long built from the colour and the pen width.
        /// </summary>
        private static Hashtable m_htPens;

        private static bool m_bDisposed;


        /// <summary>Default class constructor</summary>

        static BrushesAndPens()
        {
            m_htBrushes = new Hashtable();
            m_htPens = new Hashtable();

            m_bDisposed = false;
        }


        /// <summary>Method GetSolidBrush. It gets a SolidBrush object for a certain color</summary>
        /// <param name="aColor">A Color object that specifies a brush color</param>
        /// <returns>A SolidBrush object</returns>

        public static SolidBrush GetSolidBrush(Color aColor)
        {
            // Checked before every lookup so no cached object is handed out once the flag is set.
            if (m_bDisposed)
                throw new ObjectDisposedException("Static class BrushesAndPens is already disposed.");

            // The returned object is shared by every caller asking for the same key, so callers
            // must not dispose or change it.
            if (m_htBrushes[aColor] is SolidBrush)
                return (SolidBrush)m_htBrushes[aColor];
            else
            {
                SolidBrush aSolidBrush = new SolidBrush(aColor);
                // Stored on first request only; later calls with an equal Color return this same
                // instance.
                m_htBrushes[aColor] = aSolidBrush;

                return aSolidBrush;
            }
        }

        /// <summary>Method GetPen. It gets a Pen object for a certain Color and PenWidth</summary>
        /// <param name="aColor">A Color object that specifies a pen color</param>
        /// <param name="aPenWidth">A PenWidth that specifies a pen width</param>
        /// <returns>A Pen object</returns>

        public static Pen GetPen(Color aColor, float aPenWidth)
        {
            if (m_bDisposed)
                throw new ObjectDisposedException("Static class BrushesAndPens is already disposed.");

            // Key is the ARGB value shifted left 32 bits plus the width cast to int, which
            // truncates any fraction.
            long anArgbColor = (long)(uint)aColor.ToArgb() << 32;
            anArgbColor += (int)aPenWidth;

            if (m_htPens[anArgbColor] is Pen)
                return (Pen)m_htPens[anArgbColor];
            else
            {
                // The pen keeps the exact float width even though the key holds only its integer
                // part.
                Pen aPen = new Pen(aColor, aPenWidth);
                m_htPens[anArgbColor] = aPen;

                return aPen;
            }
        }
    }
}
