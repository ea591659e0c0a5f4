/*
 * Breaks text into lines that fit a pixel width and then measures or draws those lines inside a
 * rectangle. Every candidate line is measured with Graphics.MeasureString for the given Font. The
 * DrawText overloads and MeasureWrappedText go through WrapText, which splits at hard line breaks,
 * and then SubWrapText, which splits at "\n" and passes each piece to Wrap. Wrap packs whole words
 * into each line and cuts any word too wide for a line into pieces of characters. The Shorten mode
 * adds the height-limited WrapText overload and ShortenLine. A parallel private chain ending in
 * WrapPlusLastWord splits text into tokens with Explode. All members are static and share only the
 * read-only separator tables.
 */
namespace EvreRex.Common.TextRenderer
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Text;

    using EvreRex.Common.Layout;

    public partial class TextWrapper
    {
        /// <summary>
        /// Break markers for the wrapping path. Wrap turns every entry except " " into a space
        /// before splitting on spaces, so these characters become word gaps in wrapped output.
        /// "\\n" is the two-character backslash-n sequence, so escaped newlines in the text act as
        /// gaps too.
        /// </summary>
        public static readonly string[] GeneralBreakingStrings = new string[8] { " ", ",", ";", "\\n", "\n", "\r", "\t", "." };
        /// <summary>
        /// With only " ", Wrap breaks at spaces and leaves commas, dots and other separators inside
        /// words. A run with no space that is wider than the limit is cut character by character.
        /// </summary>
        public static readonly string[] FolderPathBreakingStrings = new string[1] { " " };

        /// <summary>
        /// Split characters for Explode in the last-word wrapping path. Whitespace among them
        /// becomes a token of its own, and the others stay attached to the word before them.
        /// </summary>
        private static readonly char[] GeneralBreakingChars = new char[7] { ' ', ',', ';', '\n', '\r', '\t', '.' };
        /// <summary>
        /// The set that IsWhiteSpace checks when trimming the start of a line in WrapPlusLastWord;
        /// it is narrower than Char.IsWhiteSpace, which Explode uses.
        /// </summary>
        private static readonly char[] WhiteSpaceChars = new char[4] { ' ', '\n', '\r', '\t' };

        /// <summary>
        /// Splits at hard line breaks, then wraps each piece to nMaxWidth pixels and joins the
        /// lines in order. An empty piece, as from "a\n\nb", is narrower than any positive width,
        /// so Wrap returns it as one empty line and the blank line survives.
        /// </summary>
        public static string[] WrapText(Graphics gr, Font aFont, string sText, int nMaxWidth, string[] breakingStrings)
        {
            List<string> result = new List<string>();
            string[] asTexts;
            // Environment.NewLine is used when the text contains it, otherwise "\n". The split
            // happens here only if that separator is in breakingStrings, and SubWrapText still
            // splits each piece at "\n".
            string lineBreakingString = Environment.NewLine;
            if (sText.IndexOf(lineBreakingString) < 0)
                lineBreakingString = "\n";

            if (ArrayOfStringsContains(lineBreakingString, breakingStrings))
                asTexts = SplitText(sText, lineBreakingString);
            else
                asTexts = new string[1] { sText };

            for (int i = 0; i < asTexts.Length; i++)
            {
                string sSubText = asTexts[i];
                string[] subWrappedText = SubWrapText(gr, aFont, sSubText, nMaxWidth, breakingStrings);
                result.AddRange(subWrappedText);
            }

            return result.ToArray();
        }
        /// <summary>
        /// Wraps to aMaxSize.Width, then keeps as many leading lines as whole line heights fit in
        /// aMaxSize.Height. It sets bCut when lines were dropped and returns null when wrapping
        /// gives no lines.
        /// </summary>
        public static string[] WrapText(Graphics gr, Font aFont, string sText, Size aMaxSize, string[] breakingStrings, out bool bCut)
        {
            bCut = false;
            
            string[] wrappedText = WrapText(gr, aFont, sText, aMaxSize.Width, breakingStrings);
            if (wrappedText.Length > 0)
            {
                // One line height stands for all lines. It is taken from the first line, or from a
                // single space when that line is empty, so an empty string still yields a real
                // font height.
                float lineHeight = gr.MeasureString(wrappedText[0].Length > 0 ? wrappedText[0] : " ", aFont).Height;
                // Float division, then floor. Example: height 50 and line height 15.3 give 3.27,
                // so 3 lines; with 5 wrapped lines only 3 are kept and bCut becomes true. A height
                // below one line gives 0 and an empty array.
                int linesCount = Math.Min((int)Math.Floor(aMaxSize.Height / lineHeight), wrappedText.Length);
                if (linesCount < wrappedText.Length) bCut = true;
                string[] finalText = new string[linesCount];
                for (int i = 0; i < finalText.Length; i++)
                {
                    finalText[i] = wrappedText[i];
                }

                return finalText;
            }

            return null;
        }
        /// <summary>
        /// Same newline handling as WrapText, but each piece goes to SubWrapTextPlusLastWord with
        /// the width of aMaxSize; the height of aMaxSize is not used.
        /// </summary>
        private static string[] WrapTextPluLastWord(Graphics gr, Font aFont, string sText, Size aMaxSize, string[] breakingStrings)
        {
            List<string> result = new List<string>();
            string[] asTexts;
            string lineBreakingString = Environment.NewLine;
            if (sText.IndexOf(lineBreakingString) < 0)
                lineBreakingString = "\n";

            if (ArrayOfStringsContains(lineBreakingString, breakingStrings))
                asTexts = SplitText(sText, lineBreakingString);
            else
                asTexts = new string[1] { sText };

            for (int i = 0; i < asTexts.Length; i++)
            {
                string sSubText = asTexts[i];
                string[] subWrappedText = SubWrapTextPlusLastWord(gr, aFont, sSubText, aMaxSize.Width, breakingStrings);
                result.AddRange(subWrappedText);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Wraps with GeneralBreakingStrings and returns the width of the widest line and the sum
        /// of all line heights, both truncated to int. Null or empty text, or a width of zero or
        /// less, gives Size.Empty, which also keeps a zero width away from Wrap.
        /// </summary>
        public static Size MeasureWrappedText(Graphics gr, Rectangle aBounds, string sText, Font aFont)
        {
            if (sText == null || sText.Length == 0 || aBounds.Width <= 0)
            {
                return Size.Empty;
            }

            string[] wrappedText = WrapText(gr, aFont, sText, aBounds.Width, GeneralBreakingStrings);
            SizeF lineSize = new SizeF(0, 0);
            SizeF totalSize = new SizeF(0, 0);
            float maxLineH = 0;
            float maxLineW = 0;

            for (int i = 0; i < wrappedText.Length; i++)
            {
                lineSize = gr.MeasureString(wrappedText[i], aFont);
                totalSize.Height += lineSize.Height;

                if (maxLineW < lineSize.Width)
                    maxLineW = lineSize.Width;

                if (maxLineH < lineSize.Height)
                    maxLineH = lineSize.Height;
            }

            return new Size((int)maxLineW, (int)totalSize.Height);
        }

        /// <summary>
        /// Wraps to the bounds width and draws the lines as one block. Every line gets the height
        /// of the tallest line, so the block is that height times the line count, and the alignment
        /// places the block vertically.
        /// </summary>
        public static void DrawText(Graphics gr, Rectangle aBounds, string sText, Font aFont, Color aForeColor, Alignment anAlignment)
        {
            if (sText == null || sText.Length == 0 || aBounds.Width <= 0)
            {
                return;
            }

            using (StringFormat format = AlignmentToStringFormat(anAlignment))
            {
                using (SolidBrush brush = new SolidBrush(aForeColor))
                {
                    string[] wrappedText = WrapText(gr, aFont, sText, aBounds.Width, GeneralBreakingStrings);
                    SizeF lineSize = new SizeF(0, 0);
                    float maxLineW = 0;
                    float maxLineH = 0;

                    for (int i = 0; i < wrappedText.Length; i++)
                    {
                        lineSize = gr.MeasureString(wrappedText[i], aFont);
                        if (maxLineW < lineSize.Width)
                            maxLineW = lineSize.Width;

                        if (maxLineH < lineSize.Height)
                            maxLineH = lineSize.Height;
                    }

                    SizeF sz = new SizeF(maxLineW, maxLineH * wrappedText.Length);

                    Rectangle measuredBounds;
                    int x = aBounds.X, y = aBounds.Y;
                    // Example: bounds height 100 and three lines of height 20 give a block of 60,
                    // so Middle alignments start 20 pixels down and Bottom alignments 40. A block
                    // taller than the bounds gives a negative offset and starts above aBounds.Y.
                    if (format.LineAlignment != StringAlignment.Near)
                    {
                        if (format.LineAlignment == StringAlignment.Center)
                            y += (int)((aBounds.Height - sz.Height) / 2.0f);
                        else
                            y += (int)(aBounds.Height - sz.Height);
                    }

                    // Each line is drawn in its own rectangle of full bounds width and one line
                    // height. StringFormat.Alignment sets its horizontal position, and
                    // LineAlignment acts only within that one-line strip.
                    measuredBounds = new Rectangle(x, y, aBounds.Width, (int)maxLineH);
                    
                    measuredBounds.Height = (int)maxLineH;
                    for (int i = 0; i < wrappedText.Length; i++)
                    {
                        gr.DrawString(wrappedText[i], aFont, brush, measuredBounds, format);
                        // The step is the truncated line height, e.g. 15.6 becomes 15, so lines
                        // sit on whole pixels and the block can end slightly shorter than
                        // sz.Height.
                        measuredBounds.Y += (int)maxLineH;                     
                    }
                }
            }
        }

        /// <summary>
        /// Draws lines already split by the caller, with the same block placement as the string
        /// overload. No wrapping happens here, so a line wider than the bounds is left to
        /// DrawString within its one-line rectangle.
        /// </summary>
        public static void DrawText(Graphics gr, Rectangle aBounds, string[] sTexts, Font aFont, Color aForeColor, Alignment anAlignment)
        {
            if (sTexts == null || sTexts.Length == 0 || aBounds.Width <= 0)
            {
                return;
            }

            using (StringFormat format = AlignmentToStringFormat(anAlignment))
            {
                using (SolidBrush brush = new SolidBrush(aForeColor))
                {
                    SizeF lineSize = new SizeF(0, 0);
                    float maxLineW = 0;
                    float maxLineH = 0;

                    for (int i = 0; i < sTexts.Length; i++)
                    {
                        lineSize = gr.MeasureString(sTexts[i], aFont);
                        if (maxLineW < lineSize.Width)
                            maxLineW = lineSize.Width;

                        if (maxLineH < lineSize.Height)
                            maxLineH = lineSize.Height;
                    }

                    SizeF sz = new SizeF(maxLineW, maxLineH * sTexts.Length);

                    Rectangle measuredBounds;
                    int x = aBounds.X, y = aBounds.Y;
                    if (format.LineAlignment != StringAlignment.Near)
                    {
                        if (format.LineAlignment == StringAlignment.Center)
                            y += (int)((aBounds.Height - sz.Height) / 2.0f);
                        else
                            y += (int)(aBounds.Height - sz.Height);
                    }

                    measuredBounds = new Rectangle(x, y, aBounds.Width, (int)maxLineH);
                    measuredBounds.Height = (int)maxLineH;
                    for (int i = 0; i < sTexts.Length; i++)
                    {
                        gr.DrawString(sTexts[i], aFont, brush, measuredBounds, format);
                        measuredBounds.Y += (int)maxLineH;
                    }
                }
            }
        }

        /// <summary>
        /// Shrinks the bounds by the margins on every side, then calls the wrap-mode overload.
        /// Example: bounds (0,0,100,50) with margins of 5 on each side become (5,5,90,40). Margins
        /// as wide as the bounds or wider leave a width of zero or less, so drawing returns early.
        /// </summary>
        public static void DrawText(Graphics gr, Rectangle aBounds, string sText, Font aFont, Color aForeColor, Alignment anAlignment, TextWrappingModes aWrapMode, Margins aMargins)
        {
            aBounds.Width -= aMargins.Right + aMargins.Left;
            aBounds.Height -= aMargins.Bottom + aMargins.Top;
            aBounds.X += aMargins.Left;
            aBounds.Y += aMargins.Top;

            DrawText(gr, aBounds, sText, aFont, aForeColor, anAlignment, aWrapMode);
        }

        /// <summary>
        /// Auto wraps the text to the width of the bounds. NoWrap draws each line of the text as
        /// it is. Shorten wraps, keeps the lines that fit the height and ends the last kept line
        /// with "..." when lines were dropped.
        /// </summary>
        public static void DrawText(Graphics gr, Rectangle aBounds, string sText, Font aFont, Color aForeColor, Alignment anAlignment, TextWrappingModes aWrapMode)
        {
            if (sText == null || sText.Length == 0 || aBounds.Width <= 0)
            {
                return;
            }

            if (aWrapMode == TextWrappingModes.NoWrap)
            {
                // Environment.NewLine is first turned into "\n" so one split handles both forms;
                // the lines are then drawn without wrapping.
                DrawText(gr, aBounds, SplitText(sText.Replace(Environment.NewLine, "\n"), "\n"), aFont, aForeColor, anAlignment);
            }
            else if (aWrapMode == TextWrappingModes.Shorten)
            {
                bool bCut;
                // Wraps to the bounds width and keeps only the lines whose combined height fits. A
                // null or empty result means there were no lines or not even one fits, so nothing
                // is drawn.
                string[] lines = WrapText(gr, aFont, sText, aBounds.Size, GeneralBreakingStrings, out bCut);
                if (lines == null || lines.Length == 0)
                {
                    return;
                }
                if (bCut)
                {
                    // Only the last kept line gets the ellipsis, trimmed so that line plus "..."
                    // stays within the width.
                    lines[lines.Length - 1] = ShortenLine(gr, aFont, lines[lines.Length - 1], aBounds.Width);
                }
                DrawText(gr, aBounds, lines, aFont, aForeColor, anAlignment);
            }
            else
            {
                // Any other mode wraps to the width without a height limit.
                DrawText(gr, aBounds, sText, aFont, aForeColor, anAlignment);
            }
        }

        /// <summary>
        /// Drops characters from the end until the line with "..." added fits nMaxWidth.
        /// </summary>
        public static string ShortenLine(Graphics gr, Font aFont, string sLine, int nMaxWidth)
        {
            // Each pass drops one character and measures again, so the cost grows with line
            // length. E.g. "Hello", where "Hell..." is too wide but "Hel..." fits, gives "Hel...".
            // When even "..." alone is too wide, the loop ends on an empty line and "..." is still
            // returned.
            const string ellipsis = "...";
            while (sLine.Length > 0 && gr.MeasureString(sLine + ellipsis, aFont).Width > nMaxWidth)
            {
                sLine = sLine.Substring(0, sLine.Length - 1);
            }
            return sLine + ellipsis;
        }

        /// <summary>
        /// Returns a new StringFormat that the caller owns and must dispose, as the DrawText
        /// overloads do with using. The row part of the value sets LineAlignment (Top Near, Middle
        /// Center, Bottom Far) and the column part sets Alignment (Left Near, Center Center, Right
        /// Far). A value outside the nine cases keeps the StringFormat defaults.
        /// </summary>
        private static StringFormat AlignmentToStringFormat(Alignment anAlignemnt)
        {
            StringFormat format = new StringFormat();

            switch (anAlignemnt)
            {
                case Alignment.TopLeft:
                    format.LineAlignment = StringAlignment.Near;
                    format.Alignment = StringAlignment.Near; break;
                case Alignment.TopCenter:
                    format.LineAlignment = StringAlignment.Near;
                    format.Alignment = StringAlignment.Center; break;
                case Alignment.TopRight:
                    format.LineAlignment = StringAlignment.Near;
                    format.Alignment = StringAlignment.Far; break;
                case Alignment.MiddleLeft:
                    format.LineAlignment = StringAlignment.Center;
                    format.Alignment = StringAlignment.Near; break;
                case Alignment.MiddleCenter:
                    format.LineAlignment = StringAlignment.Center;
                    format.Alignment = StringAlignment.Center; break;
                case Alignment.MiddleRight:
                    format.LineAlignment = StringAlignment.Center;
                    format.Alignment = StringAlignment.Far; break;
                case Alignment.BottomLeft:
                    format.LineAlignment = StringAlignment.Far;
                    format.Alignment = StringAlignment.Near; break;
                case Alignment.BottomCenter:
                    format.LineAlignment = StringAlignment.Far;
                    format.Alignment = StringAlignment.Center; break;
                case Alignment.BottomRight:
                    format.LineAlignment = StringAlignment.Far;
                    format.Alignment = StringAlignment.Far; break;
            }

            return format;
        }

        /// <summary>
        /// Splits at every occurrence of aSeparator and keeps empty pieces. "a\n\nb" gives "a", "",
        /// "b"; a trailing separator gives a trailing ""; text without the separator gives one
        /// element. aSeparator must not be empty, since IndexOf of an empty string is 0 and the
        /// loop would never advance.
        /// </summary>
        private static string[] SplitText(string aText, string aSeparator)
        {
            List<string> result = new List<string>();
            string cutString = aText;

            int tokenIndex = cutString.IndexOf(aSeparator);
            while (tokenIndex > -1)
            {
                result.Add(cutString.Substring(0, tokenIndex));
                cutString = cutString.Remove(0, tokenIndex + aSeparator.Length);
                tokenIndex = cutString.IndexOf(aSeparator);
            }
            result.Add(cutString);

            return result.ToArray();
        }
        /// <summary>
        /// GeneralBreakingStrings contains "\n", so this test holds and every piece is split at
        /// "\n" whatever breakingStrings holds. Each part is then wrapped by Wrap and the results
        /// are joined in order.
        /// </summary>
        private static string[] SubWrapText(Graphics gr, Font aFont, string sText, int nMaxWidth, string[] breakingStrings)
        {
            List<string> result = new List<string>();
            string[] asTexts;
            if (ArrayOfStringsContains("\n", GeneralBreakingStrings))
                asTexts = SplitText(sText, "\n");
            else
                asTexts = new string[1] { sText };

            for (int i = 0; i < asTexts.Length; i++)
            {
                string sSubText = asTexts[i];
                string[] subWrappedText = Wrap(gr, aFont, sSubText, nMaxWidth, breakingStrings);
                result.AddRange(subWrappedText);
            }

            return result.ToArray();
        }
        /// <summary>
        /// Same splitting as SubWrapText, but each part is wrapped by WrapPlusLastWord.
        /// </summary>
        private static string[] SubWrapTextPlusLastWord(Graphics gr, Font aFont, string sText, int nMaxWidth, string[] breakingStrings)
        {
            List<string> result = new List<string>();
            string[] asTexts;
            if (ArrayOfStringsContains("\n", GeneralBreakingStrings))
                asTexts = SplitText(sText, "\n");
            else
                asTexts = new string[1] { sText };

            for (int i = 0; i < asTexts.Length; i++)
            {
                string sSubText = asTexts[i];
                string[] subWrappedText = WrapPlusLastWord(gr, aFont, sSubText, nMaxWidth, breakingStrings);
                result.AddRange(subWrappedText);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Exact, case-sensitive match against each entry; an empty array gives false.
        /// </summary>
        private static bool ArrayOfStringsContains(string aString, string[] aStringArray)
        {
            foreach (string aArrayToken in aStringArray)
            {
                if (aArrayToken == aString) return true;
            }
            return false;
        }
        /// <summary>
        /// Adds whole words to the current line while it measures narrower than nMaxWidth. A word
        /// too wide for an empty line is cut into pieces of characters. Text that already fits is
        /// returned unchanged, separators included.
        /// </summary>
        private static string[] Wrap(Graphics gr, Font aFont, string sText, int nMaxWidth, string[] wrappingStrings)
        {
            SizeF totalSize = gr.MeasureString(sText, aFont);
            if (totalSize.Width < nMaxWidth)
            {
                return new string[1] { sText };
            }

            foreach (string wrappingString in wrappingStrings)
            {
                // Every non-space breaking string becomes a space, so these characters are lost
                // from wrapped lines; "a,b.c" turns into the words "a", "b" and "c" joined by
                // spaces.
                if (wrappingString != " ") sText = sText.Replace(wrappingString, " ");
            }

            string[] lines = sText.Split(' ');

            // Only an initial capacity. nMaxWidth must be positive here or the integer division
            // throws; DrawText and MeasureWrappedText return before this when the width is zero or
            // less.
            List<string> aLines = new List<string>(sText.Length / nMaxWidth);
            string aLine = "", aPiece, sRest;
            int j;
            foreach (string line in lines)
            {
                // Empty pieces from repeated spaces or replaced separators are skipped.
                if (line.Length > 0)
                {
                    // The candidate is measured with a separating space even when the current line
                    // is empty. Example: at width 100, if "alpha beta" measures 80 and adding "
                    // gamma" gives 130, "alpha beta" is emitted and "gamma" starts the next line.
                    SizeF lineSize = gr.MeasureString(aLine + " " + line, aFont);
                    if (lineSize.Width < nMaxWidth)
                    {
                        if (aLines.Count == 0 && aLine.Length == 0)
                            aLine = line;
                        else
                            aLine = aLine + " " + line;
                    }
                    else if (aLine == "")
                    {
                        // Each pass takes the longest prefix whose width is at most nMaxWidth as a
                        // line of its own. Passes repeat until the remainder fits, and the
                        // remainder then becomes the current line that later words join.
                        sRest = line;
                        do
                        {
                            aPiece = "";
                            for (j = 0; j < sRest.Length; j++)
                            {
                                SizeF pieceSize = gr.MeasureString(aPiece + sRest[j], aFont);
                                if (pieceSize.Width > nMaxWidth)
                                    break;
                                else
                                    aPiece = aPiece + sRest[j];
                            }
                            // When even one character is wider than nMaxWidth, the whole text,
                            // after separator replacement, comes back as a single line in place of
                            // every line gathered so far.
                            if (aPiece.Length == 0)
                            {
                                return new string[1] { sText };
                            }
                            aLines.Add(aPiece);
                            sRest = sRest.Remove(0, aPiece.Length);
                            SizeF restSize = gr.MeasureString(sRest, aFont);
                            if (restSize.Width <= nMaxWidth)
                            {
                                aLine = sRest;
                                break;
                            }
                        } while (true);
                    }
                    else
                    {
                        // The line is full, so it is emitted and the word opens the next line.
                        aLines.Add(aLine);
                        aLine = line;
                    }
                }
            }
            // The last line is kept unless it is empty. Text made only of separators therefore
            // yields no lines, which the height-limited WrapText returns as null.
            if (aLine != "")
            {
                aLines.Add(aLine);
            }

            return aLines.ToArray();
        }
        /// <summary>
        /// A word-packing variant over tokens from Explode, which keeps punctuation on its word and
        /// spaces as separate tokens. Text that fits is returned unchanged.
        /// </summary>
        private static string[] WrapPlusLastWord(Graphics gr, Font aFont, string sText, int nMaxWidth, string[] wrappingStrings)
        {
            SizeF totalSize = gr.MeasureString(sText, aFont);
            if (totalSize.Width < nMaxWidth)
            {
                return new string[1] { sText };
            }

            // Example: "a, b c" explodes to "a,", "", " ", "b", " ", "c".
            string[] tokens = Explode(sText, GeneralBreakingChars);

            List<string> result = new List<string>();
            int tokenIndex = 0;
            StringBuilder currentString = new StringBuilder();
            bool firstTokenOfString = true;
            StringBuilder nextStringLastToken;

            do
            {
                // A token after the first is measured with a leading space but appended without
                // it; the spacing in the line comes from the whitespace tokens Explode produced.
                string plusToken = (firstTokenOfString ? tokens[tokenIndex] : " " + tokens[tokenIndex]);
                SizeF measuredStringSizePlusToken = gr.MeasureString(currentString.ToString() + plusToken, aFont);
                // The width is truncated to int before the test, so 99.9 counts as 99 and fits a
                // limit of 100. The first token of a line is always taken, so a token that did not
                // fit is placed on the next pass, once the line is emitted.
                if ((int)measuredStringSizePlusToken.Width < nMaxWidth || firstTokenOfString)
                {
                    currentString.Append(tokens[tokenIndex]);
                    tokenIndex++;
                    if (firstTokenOfString)
                    {
                        // A line does not start with a character from WhiteSpaceChars; a first
                        // token made only of such characters becomes empty.
                        TrimStringBuilderLeadingWhiteSpaces(currentString);
                        SizeF measuredStringSize = gr.MeasureString(currentString.ToString(), aFont);

                        // A first token still wider than the limit is cut from its end. Trailing
                        // characters move to a carry buffer until the rest fits or one character
                        // remains. The carried characters then become the current text and are cut
                        // the same way until none are left.
                        if ((int)measuredStringSize.Width > nMaxWidth)
                        {
                            nextStringLastToken = new StringBuilder();
                            do
                            {
                                while ((int)gr.MeasureString(currentString.ToString(), aFont).Width > nMaxWidth && currentString.ToString().Length > 1)
                                {
                                    string currStr = currentString.ToString();
                                    nextStringLastToken.Insert(0, currStr.Substring(currStr.Length - 1, 1));
                                    currentString.Remove(currStr.Length - 1, 1);
                                }
                                result.Add(currentString.ToString());
                                currentString.Remove(0, currentString.Length);
                                currentString.Append(nextStringLastToken.ToString());
                                nextStringLastToken.Remove(0, currentString.Length);
                            }
                            while (currentString.Length > 0);
                        }
                        // Turns the flag off after the first token is taken; it turns on again
                        // only when a line is emitted in the else branch.
                        firstTokenOfString = !firstTokenOfString;
                    }
                }
                else
                {
                    // The token did not fit, so the line is emitted and tokenIndex is not
                    // advanced; that token starts the next line.
                    result.Add(currentString.ToString());
                    currentString.Remove(0, currentString.Length);
                    firstTokenOfString = true;
                }
            }
            while (tokenIndex < tokens.Length);

            // The trailing line is added even when empty, e.g. after a first token was fully cut
            // into lines above.
            result.Add(currentString.ToString());

            return result.ToArray();
        }

        /// <summary>
        /// Checks only the four characters in WhiteSpaceChars.
        /// </summary>
        private static bool IsWhiteSpace(char ch)
        {
            foreach (char whiteSpace in WhiteSpaceChars)
            {
                if (whiteSpace == ch)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Removes leading characters until the first one not in WhiteSpaceChars; a builder made
        /// only of whitespace ends up empty.
        /// </summary>
        private static void TrimStringBuilderLeadingWhiteSpaces(StringBuilder sb)
        {
            while (sb.Length > 0 && IsWhiteSpace(sb[0]))
            {
                sb.Remove(0, 1);
            }
        }

        /// <summary>
        /// Splits str at any of splitChars. A whitespace split character becomes its own part after
        /// the word before it, and any other split character stays at the end of that word.
        /// Adjacent split characters give empty word parts. The text after the last split
        /// character, possibly empty, is always the final part, so the result is never empty.
        /// </summary>
        private static string[] Explode(string str, char[] splitChars)
        {
            List<string> parts = new List<string>();
            int startIndex = 0;
            while (true)
            {
                int index = str.IndexOfAny(splitChars, startIndex);

                if (index == -1)
                {
                    parts.Add(str.Substring(startIndex));
                    return parts.ToArray();
                }

                string word = str.Substring(startIndex, index - startIndex);
                char nextChar = str.Substring(index, 1)[0];
                // Char.IsWhiteSpace decides; among GeneralBreakingChars that holds for the space,
                // '\n', '\r' and '\t'.
                if (Char.IsWhiteSpace(nextChar))
                {
                    parts.Add(word);
                    parts.Add(nextChar.ToString());
                }
                else
                {
                    parts.Add(word + nextChar);
                }
                startIndex = index + 1;
            }
        }
    }
}
