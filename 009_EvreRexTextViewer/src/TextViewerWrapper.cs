/*
 * Breaks text into display lines that fit a pixel width. WrapText first splits on the
 * two-character escape backslash-n, then SubWrapText splits each piece on real newlines. Wrap then
 * greedily packs the words of each piece into lines measured with Graphics.MeasureString for the
 * given font, and cuts words wider than the limit character by character. Each step returns a flat
 * array in input order, so one input string can yield many lines.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace EvreRex.TextViewer
{
    // class for text splitting
    class TextViewerWrapper
    {
        public TextViewerWrapper()
        {
        }
        
        /// <summary>
        /// Splits aText on each occurrence of aSeparator and keeps empty pieces: "a,,b," on ","
        /// gives a, empty, b, empty. aSeparator must be non-empty, since IndexOf of an empty string
        /// returns 0 and the loop would never advance.
        /// </summary>
        internal static string[] SplitText(string aText, string aSeparator)
        {
            List<string> result = new List<string>();
            string restText = aText;
            int resultIndex = restText.IndexOf(aSeparator);
            while (resultIndex > -1)
            {
                result.Add(restText.Substring(0, resultIndex));
                // Removes the piece and the separator together, so the next search starts after
                // this match.
                restText = restText.Remove(0, resultIndex + aSeparator.Length);
                resultIndex = restText.IndexOf(aSeparator);
            }
            result.Add(restText);
            return result.ToArray();
        }
        
        internal static string[] WrapText(Graphics gr, Font aFont, string aText, int maxLength)
        {
            List<string> result = new List<string>();
            // The separator is a literal backslash followed by n, not a newline character; real
            // newlines are handled in SubWrapText.
            string[] lines = SplitText(aText, "\\n");
            for (int i = 0; i < lines.Length; ++i)
            {
                string lineCurrentlyWrapped = lines[i];
                string[] lineResult = SubWrapText(gr, aFont, lineCurrentlyWrapped, maxLength);
                result.AddRange(lineResult);
            }
            return result.ToArray();
        }

        internal static string[] SubWrapText(Graphics gr, Font aFont, string aText, int maxLength)
        {
            List<string> result = new List<string>();
            string[] lines = SplitText(aText, "\n");
            for (int i = 0; i < lines.Length; ++i)
            {
                string lineCurrentlyWrapped = lines[i];
                string[] lineResult = Wrap(gr, aFont, lineCurrentlyWrapped, maxLength);
                result.AddRange(lineResult);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Greedy word wrap of one line into widths under maxLength. Text already narrower than
        /// maxLength comes back unchanged as a single line. Otherwise tabs, CR and LF become
        /// spaces, and a space is added after each comma and semicolon so they become break points.
        /// </summary>
        private static string[] Wrap(Graphics gr, Font aFont, string text, int maxLength)
        {
            if (gr.MeasureString(text, aFont).Width < maxLength)
            {
                return new string[] { text };
            }

            text = text.Replace("\n", " ");
            text = text.Replace("\r", " ");
            text = text.Replace("\t", " ");
            text = text.Replace(",", ", ");
            text = text.Replace(";", "; ");

            // Consecutive spaces produce empty words, which the length check below skips.
            string[] words = text.Split(' ');
         
            List<string> multiple_lines = new List<string>();
         
            string line = "";
            foreach(string word in words)
            {
                if (word.Length > 0)
                {
                    // The width is measured with a leading space even for the first word, so the
                    // fit test is slightly stricter than the text that is actually placed.
                    if (gr.MeasureString(line + " " + word, aFont).Width < maxLength) // if fits on line, add
                    {
                        if (multiple_lines.Count == 0 && line.Length == 0) // if its first word and nothing on the line
                            line = word;
                        else
                            line += " " + word;
                    }
                    else // it doesn't fit.
                    {
                        // An empty line here means the word alone is too wide. It is cut into
                        // chunks, each the longest prefix whose width stays within maxLength, and
                        // the remainder becomes the current line once it fits.
                        if (line == "")
                        {
                            string text2use = word;
                            while (true)
                            {
                                string chunk_on_row = "";
                                int i = 0;
                                for (; i < text2use.Length; ++i)
                                {
                                    if (gr.MeasureString(chunk_on_row + text2use[i], aFont).Width > maxLength)
                                        break;
                                    chunk_on_row += text2use[i];
                                }
                                // If not even one character fits, wrapping stops and the whole
                                // normalised text is returned as one line, dropping the lines
                                // built so far.
                                if (chunk_on_row.Length == 0)
                                {
                                    return new string[] { text };
                                }

                                multiple_lines.Add(chunk_on_row); // Too long-> cut off
                                text2use = text2use.Remove(0, chunk_on_row.Length);
                                if (gr.MeasureString(text2use, aFont).Width <= maxLength)
                                {
                                    line = text2use;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // The current line is full, so it is emitted before the word starts a
                            // new one.
                            multiple_lines.Add(line);
                            // A word too wide for a fresh line is chunked the same way as above.
                            if (gr.MeasureString(word, aFont).Width > maxLength)
                            {
                                string text2use = word;
                                while (true)
                                {
                                    string chunk_on_row = "";
                                    int i = 0;
                                    for (; i < text2use.Length; ++i)
                                    {
                                        if (gr.MeasureString(chunk_on_row + text2use[i], aFont).Width > maxLength)
                                            break;
                                        chunk_on_row += text2use[i];
                                    }
                                    if (chunk_on_row.Length == 0)
                                    {
                                        return new string[] { text };
                                    }

                                    multiple_lines.Add(chunk_on_row); // Too long-> cut off
                                    text2use = text2use.Remove(0, chunk_on_row.Length);
                                    if (gr.MeasureString(text2use, aFont).Width <= maxLength)
                                    {
                                        line = text2use;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                line = word;
                            }
                        }
                    }
                }
            }
         
            // Emits the last, partly filled line.
            if (line != "")
                multiple_lines.Add(line);

            return multiple_lines.ToArray();
        }
    }
}
