/*
 * Measures, word-wraps and draws rich text for rendering, plus small helpers for cell ranges and
 * clamped row and column spans. MergeResult.TypedInvoke splits text into lines at newlines and
 * word breaks. It uses Resolved to find how many characters fit a width and Distance to size each
 * line. Distance feeds each font run through si.UnicodeBreak into a CV_prop, which adds up widths
 * and tracks heights, baseline offsets and descents. LookupGroup receives runs the same way and
 * draws them left to right, lining each run's baseline up with the line's largest descent.
 * ArgReader orders cell ranges by position.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Holds a row span (Type to Target) and a column span (Begins to Cell), and reports how many
	/// of those rows or columns remain once the span end is clamped to a given count.
	/// </summary>
	internal class HslColor
	{
		internal int Type;
		internal int Target;
		internal int Begins;
		internal int Cell;

		internal HslColor(int l, int t, int b, int c)
		{
			Type = l; Target = t; Begins = b; Cell = c;
		}

		/// <summary>
		/// Clamps the span end to Expected - 1, so an end at or past the count is cut back to the
		/// last valid position.
		/// </summary>
		internal int TargetIndex(int Expected)
		{
			return Math.Min(Target, Expected - 1);
		}

		internal int BeginIndex(int From)
		{
			return Math.Min(Cell, From - 1);
		}

		/// <summary>
		/// Counts positions from Type through the clamped end, inclusive, or returns 0 when the
		/// clamped end falls before Type. Example: Type 2, Target 5 and Rows 4 clamp the end to 3
		/// and return 3 - 2 + 1 = 2.
		/// </summary>
		internal int AttrIndex(int Rows)
		{
			int tr = TargetIndex(Rows);
			if (tr >= Type) return tr - Type + 1;

			return 0;
		}

		/// <summary>
		/// Same count for the column span: Begins through Cell clamped to Cols - 1, or 0 when
		/// nothing is left.
		/// </summary>
		internal int FilterIndex(int Cols)
		{
			int lc = BeginIndex(Cols);
			if (lc >= Begins) return lc - Begins + 1;

			return 0;
		}
	}

    /// <summary>
    /// Orders cell ranges for sorting with null ranges first: by default top to bottom and then
    /// left to right, or left to right first when topLeftFocus is set.
    /// </summary>
    internal class ArgReader : System.Collections.Generic.IComparer<FlexCel.Core.TXlsCellRange>
    {
        private readonly bool topLeftFocus;

        public ArgReader(bool topLeftFocus)
        {
            this.topLeftFocus = topLeftFocus;
        }

        public int Compare(FlexCel.Core.TXlsCellRange x, FlexCel.Core.TXlsCellRange y)
        {
            if (x == null) return (y == null) ? 0 : -1;
            if (y == null) return 1;

            int compare;

            // With topLeftFocus, Left decides first; ties fall through to Top and then to Left
            // again, which returns 0 for equal Left. Example: (Top 5, Left 1) sorts before (Top 2,
            // Left 3) here, but after it without the flag.
            if (topLeftFocus)
            {
                compare = x.Left.CompareTo(y.Left);

                if (compare != 0) return compare;
            }

            {
                compare = x.Top.CompareTo(y.Top);

                if (compare != 0) return compare;

                return x.Left.CompareTo(y.Left);
            }
        }
    }

    /// <summary>
    /// Pairs a cell range with a page rectangle.
    /// </summary>
    internal class Log4NetLogger
    {
        internal FlexCel.Core.TUIRectangle PageBounds;
        internal FlexCel.Core.TXlsCellRange range;

        public Log4NetLogger(FlexCel.Core.TXlsCellRange range, FlexCel.Core.TUIRectangle PageBounds)
        {
            this.PageBounds = PageBounds;
            this.range = range;
        }
    }

    /// <summary>
    /// Receives the runs of one rich text piece from UnicodeBreak and accumulates its measured
    /// size. Widths add up, heights take the maximum, and baseline offsets and descents are tracked
    /// for Distance to read back through GetListeners and UpdateSearch.
    /// </summary>
    class CV_prop : FlexCel.Core.CustomProfile2
    {
        private FlexCel.Core.TTextAndUnicodeInfo text;
        private FlexCel.Core.IFlxGraphics Graphics;
        private FlexCel.Core.TUIFont font;
        private FlexCel.Core.Provenance InternFont;
        /// <summary>
        /// Starts at the descent Distance passes in and only grows, so it ends as the largest
        /// descent of any formatted run.
        /// </summary>
        private double maxDesc;
        private double fontUnicodeMult;
        private double totalWidth;
        private double maxHeight;
        /// <summary>
        /// maxOffset and minOffset start at 0 and only widen, so a line with no shifted runs gets
        /// no extra height.
        /// </summary>
        private double maxOffset;
        private double minOffset;

        public CV_prop(FlexCel.Core.TTextAndUnicodeInfo text, FlexCel.Core.IFlxGraphics Graphics, FlexCel.Core.TUIFont font, FlexCel.Core.Provenance InternFont, double descent, double fontUnicodeMult)
        {
            this.text = text;
            this.Graphics = Graphics;
            this.font = font;
            this.InternFont = InternFont;
            this.maxDesc = descent;
            this.fontUnicodeMult = fontUnicodeMult;
        }

        public void WriteToken(string text, FlexCel.Core.TFlxFont flxFont)
        {
            FlexCel.Core.TTextAndUnicodeInfo si = new FlexCel.Core.TTextAndUnicodeInfo((FlexCel.Core.TRichString)text, this.text.DefinedReadingOrder());
            // Runs without their own font use the base font with no baseline shift, and they leave
            // the descent untouched.
            if (flxFont == null)
            {
                FlexCel.Core.TUISize size = Graphics.MeasureStringEmptyHasHeight(si, font, null);
                totalWidth += size.Width;
                maxHeight = Math.Max(maxHeight, size.Height);
                return;
            }

            FeatureData af = new FeatureData(flxFont.Style);
            // The base size is scaled by the style-dependent factor from FeatureData, so a run
            // whose style changes that factor is measured at a different size from plain runs.
            FlexCel.Core.TUIFont myFont = InternFont.GetOrDefault(flxFont, this.fontUnicodeMult * af.Contravariant);

            FlexCel.Core.TUISize sz;
            // Offsets are updated before measuring, so the height below uses a minOffset that
            // already includes this run.
            UpdateOffsets(Graphics, ref maxOffset, ref minOffset, ref af, myFont);

            sz = Graphics.MeasureStringEmptyHasHeight(si, myFont, null);
            totalWidth += sz.Width;
            // minOffset is zero or negative, so subtracting it raises the height by the deepest
            // downward shift seen so far. Example: a 12-unit run after a -3 offset counts as 15.
            maxHeight = Math.Max(maxHeight, sz.Height - minOffset);
            // The descent includes the run's offset, the same amount LookupGroup adds to y when
            // drawing that run.
            maxDesc = Math.Max(maxDesc, Graphics.FontDescent(myFont) + af.BeginDelete(Graphics, myFont));
        }

        private static void UpdateOffsets(IFlxGraphics Graphics, ref double maxOffset, ref double minOffset, ref FeatureData af, FlexCel.Core.TUIFont myFont)
        {
            double offset = af.BeginDelete(Graphics, myFont);
            if (offset > maxOffset) maxOffset = offset;
            if (offset < minOffset) minOffset = offset;
        }

        public FlexCel.Core.TUISize GetListeners()
        {
            // Adds the largest upward offset to the tallest run, so shifted runs fit inside the
            // reported height.
            return new FlexCel.Core.TUISize(totalWidth, maxHeight + maxOffset);
        }

        public double UpdateSearch()
        {
            return maxDesc;
        }
    }

    /// <summary>
    /// Static word-wrap and measuring routines; they keep no state between calls and write only to
    /// the lists and ref or out values passed in.
    /// </summary>
    internal static class MergeResult
    {
        /// <summary>
        /// Adjusts l so that the l characters starting at from fit maxWidth. It leaves l unchanged
        /// when the piece already fits. Otherwise it guesses a length from the width ratio and then
        /// steps one character at a time, shrinking while the piece is too wide or growing while
        /// the next length still fits. Installation.IsNullable and UpdateStates may move l after
        /// each change, and every candidate is remeasured through Distance.
        /// </summary>
        internal static void Resolved(FlexCel.Core.IFlxGraphics Graphics, FlexCel.Core.Provenance InternFont, double fontUnicodeMult, FlexCel.Core.TTextAndUnicodeInfo si, FlexCel.Core.TUIFont font, double maxWidth, int from, ref int l)
        {
            double maxDesc;
            double wd = Distance(Graphics, InternFont, fontUnicodeMult, font, si.Substring(from, l), out maxDesc).Width;
            if (wd > maxWidth)
            {
                // Proportional first guess, never below 1. Example: l 40, maxWidth 100 and a
                // measured width of 250 give round(40 * 100 / 250) = 16.
                l = Math.Max((int)Math.Round(l * maxWidth / wd), 1);
                FlexCel.Core.Installation.IsNullable(si.Text.Value, from, ref l);
                wd = Distance(Graphics, InternFont, fontUnicodeMult, font, si.Substring(from, l), out maxDesc).Width;
                if (wd > maxWidth)
                {
                    // Shrinks until the piece fits or one character is left; a single character
                    // wider than maxWidth is kept, so the caller still advances.
                    while (l > 1 && wd > maxWidth)
                    {
                        l--;
                        FlexCel.Core.Installation.UpdateStates(si.Text.Value, from, ref l);
                        wd = Distance(Graphics, InternFont, fontUnicodeMult, font, si.Substring(from, l), out maxDesc).Width;
                    }
                    return;
                }

                // Grows only while the longer candidate is strictly narrower than maxWidth; the
                // first candidate that reaches or passes the width ends the loop and is not kept.
                while (wd < maxWidth)
                {
                    int nl = l + 1;
                    FlexCel.Core.Installation.IsNullable(si.Text.Value, from, ref nl);
                    wd = Distance(Graphics, InternFont, fontUnicodeMult, font, si.Substring(from, nl), out maxDesc).Width;
                    if (wd < maxWidth)
                        l = nl;
                }
            }
        }

        /// <summary>
        /// Splits si into wrapped lines no wider than maxWidth. Each line is appended to labels,
        /// its descent to ss, and its size to sz (widest line, summed heights). Both lists are
        /// cleared first, and sz stays 0 by 0 when maxWidth is not positive or the text is empty.
        /// Each pass takes the text up to the next newline, picks a break, records and measures
        /// that line, then advances a until the text is used up.
        /// </summary>
        internal static void TypedInvoke(FlexCel.Core.IFlxGraphics Graphics, FlexCel.Core.Provenance InternFont, double fontUnicodeMult, FlexCel.Core.TTextAndUnicodeInfo si, FlexCel.Core.TUIFont font, double maxWidth, StringLiteral labels, out FlexCel.Core.TUISize sz, bool stringTrimming, NonRequest ss, FlexCel.Core.TAdaptativeFormats frm)
        {
            labels.Clear();
            ss.Clear();
            int a = 0;
            int l = 0;
            string stext = si.Text.Value;

            sz = new FlexCel.Core.TUISize(0, 0);
            if (maxWidth <= 0 || stext.Length == 0) return;

            while (true)
            {
                int next = stext.IndexOf('\n', a);
                int max = stext.Length - a;
                // max is the length of the current paragraph, up to but not including the next
                // newline, or to the end of the text.
                if (next >= 0) max = next - a;

                if (!stringTrimming)
                {
                    l = max;
                    // Starts from the whole paragraph and lets Resolved cut it to the width; l is
                    // forced to at least 1 so the loop always moves forward.
                    Resolved(Graphics, InternFont, fontUnicodeMult, si, font, maxWidth, a, ref l);
                    if (l <= 0) l = 1;
                    FlexCel.Core.Installation.IsNullable(stext, a, ref l);
                    int maxl = l;

                    int minl = 1;
                    FlexCel.Core.Installation.IsNullable(stext, a, ref minl);

                    // When the cut falls inside a word, the loop searches back for a word break no
                    // further than minl - 1 and breaks there; if none is found, l keeps the
                    // width-based cut and the word is split. Example: "hello world" cut at 8 lands
                    // on 'r', the search stops at the space at 5, the step below moves l past it
                    // to 6, and the line is "hello ".
                    if (l < max && l > 0)
                    {
                        int sl = l;
                        if (!IsWhiteSpace(stext[a + sl]))
                        {
                            while (sl >= minl)
                            {
                                sl--;
                                if (IsWordBreak(stext[a + sl]))
                                {
                                    l = sl;
                                    break;
                                }
                            }
                        }
                    }
                    // Keeps spaces, tabs and hyphens at the break on the current line, but never
                    // beyond the width-based limit maxl.
                    if (l < maxl)
                    {
                        if (IsWordBreak(stext[a + l]))
                        {
                            while (++l < maxl && IsWordBreak(stext[a + l])) ;
                        }
                    }

                    // Skips any remaining whitespace up to the paragraph end, so the next line
                    // does not start with it.
                    if (l < max)
                    {
                        while (l < max && IsWhiteSpace(stext[a + l])) l++;
                    }

                }
                else
                {
                    // With stringTrimming the text is not wrapped by width: each pass takes a
                    // single character, as adjusted by IsNullable.
                    l = 1;
                    FlexCel.Core.Installation.IsNullable(stext, a, ref l);
                }

                // widx clamps the stored piece to the paragraph, so an empty paragraph yields an
                // empty line even though l is at least 1.
                int widx = Math.Min(max, l);
                labels.Add(new CustomCodec(si.Substring(a, widx), true, 0, 0, FlexCel.Core.TAdaptativeFormats.GetPluralizer(frm, a, widx)));
                // ColumnSplitter is set when a piece ends on a non-whitespace character and more
                // text follows in the same paragraph.
                if (a + widx - 1 >= 0 && a + widx < si.Length && !IsWhiteSpace(stext[a + widx - 1]) && stext[a + widx] != '\n')
                    labels.ColumnSplitter = true;

                // At a newline the line is marked with Singulars false and the newline itself is
                // skipped. There are two exceptions: when the newline is the last character, which
                // leaves one more pass to emit a final empty line, and when the piece started at a
                // newline and l already covers it.
                if (a + l < stext.Length && stext[a + l] == '\n')
                {
                    labels[labels.Count - 1].Singulars = false;
                    if (a + l < stext.Length - 1 && stext[a] != '\n') a++;
                }

                // The last line of the text is also marked with Singulars false.
                if ((l + a) >= stext.Length) labels[labels.Count - 1].Singulars = false;

                a += l;
                double wordwrapIndent = 0;

                FlexCel.Core.TTextAndUnicodeInfo lineToMeasure = labels[labels.Count - 1].NormalMode;
                FlexCel.Core.TUISize linesize = Distance(Graphics, InternFont, fontUnicodeMult, font, lineToMeasure, out wordwrapIndent);

                // An empty line takes the height of the measured TTextAndUnicodeInfo.M text, so
                // blank lines keep their spacing.
                if (linesize.Height == 0)
                {
                    double fa;
                    linesize.Height = Distance(Graphics, InternFont, fontUnicodeMult, font, FlexCel.Core.TTextAndUnicodeInfo.M, out fa).Height;
                }

                FlexCel.Core.TUISize lss = linesize;
                // ReadIndex gets the width without trailing spaces, while sz keeps the untrimmed
                // width.
                if (lineToMeasure != null && lineToMeasure.Length > 0 && lineToMeasure.ToString()[lineToMeasure.Length - 1] == ' ')
                {
                    lss = Distance(Graphics, InternFont, fontUnicodeMult, font, lineToMeasure.RightTrim(), out double fb);
                }
                labels[labels.Count - 1].ReadIndex = lss.Width;
                labels[labels.Count - 1].StatePlayback = linesize.Height;

                // ss receives the descent Distance reported for this line, one entry per label.
                ss.Add(wordwrapIndent);
                if (sz.Width < linesize.Width) sz.Width = linesize.Width;
                sz.Height += linesize.Height;

                if (a >= stext.Length) break;
            }
        }

        /// <summary>
        /// The word-break characters are the IsWhiteSpace set plus '-', so a hyphen can end a line
        /// but is not skipped as whitespace.
        /// </summary>
        private static bool IsWordBreak(char c)
        {
            return (c == '-' || c == '\t' || c == ' ' || c == 0x1680 || (c >= 0x2000 && c <= 0x200A && c != 0x2007) || c == 0x205F || c == 0x3000 || c == 0x180E || (c >= 0x200B && c <= 0x200D));
        }

        /// <summary>
        /// Tab, space and a fixed list of other Unicode code points; 0x2007 is excluded from the
        /// 0x2000 to 0x200A range.
        /// </summary>
        private static bool IsWhiteSpace(char c)
        {
            return (c == '\t' || c == ' ' || c == 0x1680 || (c >= 0x2000 && c <= 0x200A && c != 0x2007) || c == 0x205F || c == 0x3000 || c == 0x180E || (c >= 0x200B && c <= 0x200D));
        }


        /// <summary>
        /// Measures si with font and returns its size, writing the largest descent to y. Plain text
        /// with no rich runs is measured directly and reports the base font's descent; otherwise
        /// every run goes through a CV_prop via UnicodeBreak.
        /// </summary>
        internal static FlexCel.Core.TUISize Distance(FlexCel.Core.IFlxGraphics Graphics, FlexCel.Core.Provenance InternFont, double fontUnicodeMult, FlexCel.Core.TUIFont font, FlexCel.Core.TTextAndUnicodeInfo si, out double y)
        {
            double desc = Graphics.FontDescent(font);

            if (si.Text.RTFRunCount == 0)
            {
                y = desc;
                return Graphics.MeasureStringEmptyHasHeight(si, font, null);
            }
            else
            {
                // When the first run starts at character 0, no leading text is in the base font,
                // so its descent is not counted and the result comes only from the runs.
                if (si.Text.RTFRun(0).FirstChar == 0) desc = 0;
            }

            CV_prop s = new CV_prop(si, Graphics, font, InternFont, desc, fontUnicodeMult);
            si.UnicodeBreak(true, s);
            y = s.UpdateSearch();
            return s.GetListeners();
        }
    }

    /// <summary>
    /// Draws the runs of one rich text line as UnicodeBreak hands them over, advancing x after each
    /// run so runs sit side by side. It uses the same font scaling and offsets as CV_prop, with
    /// maxDescent as the line's descent for aligning baselines.
    /// </summary>
    class LookupGroup : FlexCel.Core.CustomProfile2
    {
        private FlexCel.Core.ExcelFile Workbook;
        private FlexCel.Core.IFlxGraphics Graphics;
        private FlexCel.Core.Provenance InternFont;
        private double fontUnicodeMult;
        private FlexCel.Core.TUITextDecoration fmt;
        private double x;
        private double width;
        private double y;
        private double yOffset;
        private FlexCel.Core.TTextAndUnicodeInfo text;
        private double maxDescent;
        private double zoom;
        private FlexCel.Core.TUIFont font;
        private FlexCel.Core.TUIBrush fillBrush;
        private Func<FlexCel.Core.TExcelColor, FlexCel.Core.TUIColor> GetColor;


        public LookupGroup(FlexCel.Core.ExcelFile Workbook, FlexCel.Core.IFlxGraphics Graphics, FlexCel.Core.Provenance InternFont, double fontUnicodeMult, FlexCel.Core.TUITextDecoration fmt, double x, double width, double y, double yOffset, FlexCel.Core.TTextAndUnicodeInfo si, double maxDescent, double zoom, FlexCel.Core.TUIFont font, FlexCel.Core.TUIBrush c, Func<FlexCel.Core.TExcelColor, FlexCel.Core.TUIColor> GetColor)
        {
            this.Workbook = Workbook;
            this.Graphics = Graphics;
            this.InternFont = InternFont;
            this.fontUnicodeMult = fontUnicodeMult;
            this.fmt = fmt;
            this.x = x;
            this.width = width;
            this.y = y;
            this.yOffset = yOffset;
            this.text = si;
            this.maxDescent = maxDescent;
            this.zoom = zoom;
            this.font = font;
            this.fillBrush = c;
            this.GetColor = GetColor;
        }

        public void WriteToken(string simpleText, FlexCel.Core.TFlxFont flxFont)
        {
            FlexCel.Core.TTextAndUnicodeInfo minText = new FlexCel.Core.TTextAndUnicodeInfo((FlexCel.Core.TRichString)simpleText, text.DefinedReadingOrder());
            if (flxFont == null)
            {
                // Baselines line up by moving each run by the gap between the line's descent and
                // its font's descent. Example: maxDescent 4 with a font descent of 3 subtracts 1
                // from y. Only this base-font branch adds yOffset.
                Graphics.DrawString(minText, font, fmt, fillBrush, ref x, y + yOffset - (maxDescent - Graphics.FontDescent(font)), true, width, null);
                return;
            }

            FeatureData af = new FeatureData(flxFont.Style);
            // Unlike CV_prop, the size here is also multiplied by zoom.
            FlexCel.Core.TUIFont myFont = InternFont.GetOrDefault(flxFont, fontUnicodeMult * af.Contravariant * zoom);
            var newFmt = FlexCel.Core.ExcelFont.ConvertTextDecoration(flxFont);

            // Black-and-white printing forces black text; the brush is created for each run and
            // disposed right after drawing.
            using (FlexCel.Core.TUIBrush txtBrush = FlexCel.Core.TUISolidBrush.Create(Workbook.PrintBlackAndWhite ? FlexCel.Core.Colors.Black : GetColor(flxFont.Color)))
            {
                // The run's baseline offset from FeatureData is added to y, matching the amount
                // CV_prop adds to the measured descent.
                Graphics.DrawString(minText, myFont, newFmt, txtBrush, ref x, y + af.BeginDelete(Graphics, myFont) - (maxDescent - Graphics.FontDescent(myFont)), true, width, null);
            }
        }
    }
}
