/*
 * Draws text lines onto an IFlxGraphics surface. DrawJustifiedLine splits one line into words that
 * keep their trailing space, and hands each word to ParseGuid at a position that spreads the
 * leftover slot width evenly between the words. ParseGuid draws plain text (no RTF runs) through
 * DrawPlainText, which either draws the whole string or, when the adaptive formats carry
 * separators, passes it to DrawWithSeparators to draw piece by piece. Rich text is drawn in one
 * DrawString call when the graphics can render rich text; otherwise it goes to UnicodeBreak with
 * an Int32Enum drawer. A non-zero rotation wraps all drawing in a saved and reset transform, and a
 * font scale below 1 draws with a smaller temporary font that is disposed afterwards.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.IO;

namespace FlexCel.Render
{
    internal static partial class NewFolding
    {
        /// <summary>
        /// expCenter is the measured width of the whole line. The gap between words is the slot
        /// width left after the 1-unit border on each side, both margins and that width, divided by
        /// the number of gaps.
        /// </summary>
        private static void DrawJustifiedLine(ExcelFile xls, IFlxGraphics graph, UdtSym gr, double horzMM, bool useColScaling, TUIFont Fnt, TUITextDecoration td, TUIColor textColor, double y, double yOffset, TUIRectangle theSlot, double margin, TTextAndUnicodeInfo revText, double expCenter, double center, bool charExceed, TAdaptativeFormats breakAndCenter)
        {
            List<TRichString> tk = new List<TRichString>();
            // The text is first put into display order with ChildQuery, so the words below are
            // split and drawn in the order they appear on screen.
            TTextAndUnicodeInfo Text = ChildQuery(revText, useColScaling, xls, Fnt, td, textColor, 1.0 / horzMM);

            string s = Text.Text.Value;
            int l = 0;
            int h1;
            // Each token keeps its trailing space, so "ab cd" yields "ab " and "cd". The last
            // token has no space after it, so it is added after the loop.
            while ((h1 = s.IndexOf(' ', l)) >= 0) { tk.Add(Text.Text.Substring(l, h1 - l + 1)); l = h1 + 1; }
            if (l < s.Length) tk.Add(Text.Text.Substring(l));

            double tmp;
            double ww = expCenter;
            double totalWordSpace = 0;
            // Example: slot width 100, margin 2, line width 60 and 3 tokens give (100 - 2 - 4 -
            // 60) / 2 = 17 per gap. A single token leaves the gap at 0.
            if (tk.Count - 1 > 0) totalWordSpace = (theSlot.Width - 2 - 2 * margin - ww) / (tk.Count - 1);
            double pos = theSlot.Left + 1 + margin;
            // A single word with charExceed set is centred in the slot instead of starting at the
            // left margin. TrickyCast6 sets charExceed for distributed alignment.
            if (tk.Count == 1 && charExceed) pos = (theSlot.Left + theSlot.Right - ww) / 2;
            for (int i = 0; i < tk.Count; i++)
            {
                TTextAndUnicodeInfo info = new TTextAndUnicodeInfo(tk[i], Text.ContextReadingOrder);
                // Each word is drawn unrotated at font scale 1, then measured. pos then advances
                // by graph.IncX of that width for the text's reading order.
                ParseGuid(xls, graph, gr, horzMM, Fnt, td, textColor, pos, expCenter, y, yOffset, info, 0, center, breakAndCenter, 1);
                double w = ColorJob.IsCandidate(graph, gr, horzMM, Fnt, info, out tmp).Width;
                pos += graph.IncX(w, Text.DefinedReadingOrder());
                // Gaps are added only when positive, so a line wider than the slot keeps its words
                // at their natural spacing.
                if (totalWordSpace > 0) pos += totalWordSpace;
            }
        }

        /// <summary>
        /// Empty text returns before any transform is saved. The rotation is applied around (x, y)
        /// and undone in the outer finally.
        /// </summary>
        internal static void ParseGuid(ExcelFile xls, IFlxGraphics graph, UdtSym fontCache, double hdpi, TUIFont font, TUITextDecoration td, TUIColor textColor, double x, double width, double y, double yOffset, TTextAndUnicodeInfo text, double rotation, double center, TAdaptativeFormats af, double fontScale)
        {
            if (text.Text.Length == 0) return;
            // SaveTransform runs outside the try so that the finally block's ResetTransform is
            // paired with it, and only when the rotation is non-zero.
            if (rotation != 0) graph.SaveTransform();
            try
            {
                if (rotation != 0) graph.Rotate(x, y, rotation);
                // The brush is black whenever the workbook prints in black and white, whatever
                // textColor is.
                using (TUIBrush brush = TUISolidBrush.Create(xls.PrintBlackAndWhite ? Colors.Black : textColor))
                {
                    if (text.Text.RTFRunCount == 0)
                    {
                        // Plain text with a font scale below 1 uses a temporary smaller font,
                        // which the using block disposes after drawing.
                        if (fontScale < 1)
                        {
                            using (TUIFont scaledFont = ScaleFont(font, fontScale))
                            {
                                DrawPlainText(graph, scaledFont, td, x, y, width, yOffset, text, af, brush);
                                return;
                            }
                        }
                        DrawPlainText(graph, font, td, x, y, width, yOffset, text, af, brush);
                        return;
                    }

                    TUIFont drawFont = font;
                    // For rich text the scaled font is created here. The finally block below
                    // releases it and compares references, so the caller's own font is never
                    // disposed.
                    if (fontScale < 1) drawFont = ScaleFont(font, fontScale);
                    try
                    {
                        if (graph.CanRenderRichText)
                        {
                            // The baseline is y plus yOffset, moved up by center minus the font
                            // descent. The TUIInfo callbacks supply, for each run: a font from
                            // fontCache sized by hdpi times SQLite3.RpAssociations for the run
                            // style times fontScale; the run's text decoration; its own y,
                            // adjusted by FindNextTool for that style; and its colour resolved
                            // through the workbook.
                            graph.DrawString(text, drawFont, td, null, brush, ref x, y + yOffset - (center - graph.FontDescent(drawFont)), false, width,
                                new TUIInfo(
                                    (TFlxFont runFont) =>
                                    {
                                        SQLite3 runMetrics = new SQLite3(runFont.Style);
                                        return fontCache.GetPageDetails(runFont, hdpi * runMetrics.RpAssociations * fontScale);
                                    },
                                    (TFlxFont runFont) => ExcelFont.ConvertTextDecoration(runFont),
                                    (TUIFont runUIFont, TFlxFontStyles runStyle) =>
                                    {
                                        SQLite3 runMetrics = new SQLite3(runStyle);
                                        return y + runMetrics.FindNextTool(graph, runUIFont) - (center - graph.FontDescent(runUIFont));
                                    },
                                    (TExcelColor runColor) => GetUIColor(xls, runColor)));
                            return;
                        }

                        // Without rich-text support, the text goes to UnicodeBreak with an
                        // Int32Enum drawer built from the same positions, font, brush and colour
                        // lookup.
                        Exceptions drawer = new Int32Enum(xls, graph, fontCache, hdpi, td, x, width, y, yOffset, text, center, fontScale, drawFont, brush,
                            (TExcelColor runColor) => GetUIColor(xls, runColor));
                        text.UnicodeBreak(true, drawer);
                    }
                    finally
                    {
                        if (!object.ReferenceEquals(drawFont, font) && drawFont != null) drawFont.Dispose();
                    }
                }
            }
            finally
            {
                if (rotation != 0) graph.ResetTransform();
            }
        }

        /// <summary>
        /// Scales the size by the factor, subtracts another 0.1 point and keeps the result at least
        /// 1 point. For example, 10 pt at 0.8 gives 7.9 pt, and 1 pt at 0.5 gives 1 pt. The caller
        /// owns and must dispose the returned font.
        /// </summary>
        private static TUIFont ScaleFont(TUIFont font, double scale)
        {
            double size = font.SizeInPoints * scale - 0.1;
            if (size < 1) size = 1;
            return TUIFont.Create(font.Name, size, font.Style);
        }

        private static void DrawPlainText(IFlxGraphics Graphs, TUIFont CoreFont, TUITextDecoration ItFont,
        double x, double y, double width, double yOffset,
        TTextAndUnicodeInfo Elements, TAdaptativeFormats Components, TUIBrush Brushb)
        {
            // Without separators, the whole string is drawn in one call with yOffset added to y.
            if (Components == null || Components.Separators == null || Components.Separators.Length == 0)
            {
                Graphs.DrawString(Elements, CoreFont, ItFont, Brushb, ref x, y + yOffset, false, width, null);
            }
            else
            {
                DrawWithSeparators(Graphs, Components, (string)Elements.Text, CoreFont, ItFont, Brushb, x, y + yOffset, width, Elements.DefinedReadingOrder(), Elements.ContextReadingOrder);
            }
        }

        /// <summary>
        /// Draws the text before each separator, then advances X by the width of that text plus the
        /// separator character, so the separator itself is skipped rather than drawn. Positions are
        /// read in list order, and reading stops at the first one at or past the end of the string.
        /// A position below ptr would give Substring a negative length.
        /// </summary>
        private static void DrawWithSeparators(IFlxGraphics addClass, TAdaptativeFormats Components, string UnicodeOrNull, TUIFont currFont, TUITextDecoration currTextDeco, TUIBrush brush, double X, double Y, double MaxHeight, TFlxReadingOrder defReadingOrder, TFlxReadingOrder contextReadingOrder)
        {
            int ptr = 0;
            foreach (TCharAndPos b in Components.Separators)
            {
                if (b.Pos >= UnicodeOrNull.Length) break;
                string prj = UnicodeOrNull.Substring(ptr, b.Pos - ptr);

                TTextAndUnicodeInfo inf = new TTextAndUnicodeInfo((TRichString)prj, contextReadingOrder);
                addClass.DrawString(inf, currFont, currTextDeco, brush, ref X, Y, false, MaxHeight, null);

                TTextAndUnicodeInfo info = new TTextAndUnicodeInfo((TRichString)(prj + UnicodeOrNull[b.Pos]), contextReadingOrder);
                // The segment plus its separator is measured as a whole, so kerning between the
                // last letter and the separator is included in the step.
                double esWidth = addClass.MeasureString(info, currFont, null).Width;
                X += addClass.IncX(esWidth, defReadingOrder);
                ptr = b.Pos + 1;
                // When InsertedNode.SetUiManager is true at the separator index, one more
                // character is skipped. Forward4 treats this two-character case the same way.
                if (ptr - 1 < UnicodeOrNull.Length && InsertedNode.SetUiManager(UnicodeOrNull, ptr - 1)) ptr++;
            }


            TTextAndUnicodeInfo txt2 = new TTextAndUnicodeInfo((TRichString)UnicodeOrNull.Substring(ptr), contextReadingOrder);
            // Only the text after the last separator is left. Nothing more is drawn when the
            // string ended on a separator.
            if (ptr < UnicodeOrNull.Length) //The rest of the string.
            {
                addClass.DrawString(txt2, currFont, currTextDeco, brush, ref X, Y, false, MaxHeight, null);

            }
        }
    }
}
