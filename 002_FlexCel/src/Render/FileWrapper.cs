/*
 * Lays out and draws the text of one cell on a canvas. SetWhereClause measures the text into a
 * line list, recording each line's width (VboxInputSpin), height (FlagStatic) and descent, and can
 * repeat a wildcard filler until the line fills the available width. WaitForExit turns those line
 * metrics into per-line X and Y origins and returns the rectangle the text covers, with separate
 * paths for unrotated and rotated text. GetUsername then narrows the drawing area and draws every
 * line through SiteName or DrawJustifiedLine, reading X[i] and Y[i] by the same index as the line
 * list. The arrays must therefore be built from the same lines that are drawn.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.Render
{
#region FileWrapper
    /// <summary>
    /// Do not use this class!!. It has a few helper methods to render cells, but it may change from version to version.
    /// </summary>
    internal static class FileWrapper
    {
        #region Private Methods
        /// <summary>
        /// Builds the overlap from the larger left/top and the smaller right/bottom, and reports an
        /// intersection only when both sides exceed 0.001. Touching rectangles such as (0,0,10,10)
        /// and (10,0,20,10) give left = right = 10 and return false, but Intersection is still
        /// assigned.
        /// </summary>
        private static bool Intersect(TUIRectangle First, TUIRectangle Second, out TUIRectangle Intersection)
        {
            Intersection = TUIRectangle.FromLTRB(Math.Max(First.Left, Second.Left), Math.Max(First.Top, Second.Top), Math.Min(First.Right, Second.Right), Math.Min(First.Bottom, Second.Bottom));
            return (Intersection.Left < Intersection.Right - 0.001 && Intersection.Top < Intersection.Bottom - 0.001);
        }

        /// <summary>
        /// Passes black to ToColor as the fallback color argument.
        /// </summary>
        private static TUIColor GetColor(ExcelFile Workbook, TExcelColor Color)
        {
            return Color.ToColor(Workbook, Colors.Black);            
        }
        #endregion


        /// <summary>
        /// Classifies characters in order with PdbWriter.TestDivideInt, and the first character
        /// whose class is 6 or less decides the result: 2 or less gives false, 3 to 6 gives true.
        /// Characters above 6 are skipped, so empty text or text with only such characters gives
        /// false. Text must not be null, because foreach would throw.
        /// </summary>
        internal static bool IsNotNull(string Text)
        {
            foreach (char c in Text)
            {
                sbyte charType = PdbWriter.TestDivideInt(c);
                if (charType <= 2)
                    return false;
                if (charType <= 6)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the same instance when disabled, null or shorter than two characters, or when
        /// CreateType leaves the string unchanged, so rich formatting survives in those cases. A
        /// changed string comes back as plain TRichString without runs.
        /// </summary>
        internal static TRichString TestRgb(TRichString Text, bool Enabled, TFlxReadingOrder ReadingOrder)
        {
            if (!Enabled || Text == null || Text.Length < 2) return Text;
            int TextDirection = 0;
            RealOutput Writer = new RealOutput(TextDirection + 8);
            string DefaultCaseLabel = Writer.CreateType(Text.Value);
            if (string.Equals(Text.Value, DefaultCaseLabel, StringComparison.Ordinal))
                return Text;

            return new TRichString(DefaultCaseLabel);

        }

        /// <summary>
        /// Maps the reading order to -1, 0 or 1 and asks PdbWriter for a visual order of the whole
        /// text, passed as a single length of Text.Length. Output position i takes Text[order[i]],
        /// so {2,1,0} turns "abc" into "cba". An identity order returns the original object and
        /// keeps its runs; any reordering returns plain text.
        /// </summary>
        internal static TRichString MakeReference(TRichString Text, bool ReverseRightToLeft, TFlxReadingOrder ReadingOrder)
        {
            if (!ReverseRightToLeft || Text == null || Text.Length < 2) return Text;
            sbyte TextDirection = -1;
            switch (ReadingOrder)
            {
                case TFlxReadingOrder.Context: TextDirection = -1; break;
                case TFlxReadingOrder.LeftToRight: TextDirection = 0; break;
                case TFlxReadingOrder.RightToLeft: TextDirection = 1; break;
            }
            PdbWriter Writer = new PdbWriter(Text.Value, TextDirection);

            int[] MaximumChars = { Text.Length };
            int[] order = Writer.OneTimeCommand(MaximumChars);
            bool instr = true;
            for (int i = 0; i < order.Length; i++)
                if (order[i] != i) { instr = false; break; }
            if (instr)
                return Text;

            char[] c = new char[order.Length];
            for (int i = 0; i < c.Length; i++)
                c[i] = Text[order[i]];

            return new TRichString(new string(c));
        }

        /// <summary>
        /// Moves the cell rectangle and every line origin by the same Dx, Dy, so a layout computed
        /// in one place can be shifted as a whole. Y must be at least as long as X.
        /// </summary>
        internal static void TestAuthSource(ref TUIRectangle CellRect, double[] X, double[] Y, double Dx, double Dy)
        {
            CellRect.Offset(Dx, Dy);

            for (int i = 0; i < X.Length; i++)
            {
                X[i] += Dx;
                Y[i] += Dy;
            }
        }

        /// <summary>
        /// Without rotation the width is the cell width less a margin on each side. Rotated text
        /// runs along a slanted baseline, so the vertical room left after one line's cos-projected
        /// height is divided by |sin|. For example, 45°, height 100, margin 2 and line height 10
        /// give (96 − 7.07) / 0.707 ≈ 125.8. At 90° this becomes height − 2·margin.
        /// </summary>
        private static double GetAvailableWidth(ref TUIRectangle CellRect, double Margin, double Rotation, double LineHeight)
        {
            if (Rotation == 0) return CellRect.Right - CellRect.Left - 2 * Margin;

            double sin = Math.Sin(Rotation * Math.PI / 180);
            double cos = Math.Cos(Rotation * Math.PI / 180);
            return (CellRect.Height - 2 * Margin - LineHeight * cos) / Math.Abs(sin);
        }

        /// <summary>
        /// Produces the measured lines, the overall extent and the per-line descents that
        /// WaitForExit and GetUsername consume. Wrapping or shrinking delegates line breaking to
        /// EndpointToken.SetLineLength, within the width from GetAvailableWidth. Otherwise the
        /// whole text becomes a single line measured once.
        /// </summary>
        internal static void SetWhereClause(HttpRoute Canvas, Browser FontCache, double Zoom100, TUIRectangle CellRect, double Margin, bool WordWrap, double Rotation, bool ShrinkToFit, TRichString Text, TUIFont AFont, TAdaptativeFormats AdaptFormat, out TUISize TextExtent, out UIntLiteral TextLines, out TypeOfField MaxDescent)
        {
            TextExtent = new TUISize(0, 0);
            TextLines = new UIntLiteral();
            MaxDescent = new TypeOfField();
            double inHeight, clientHeight;

            if (WordWrap || ShrinkToFit)
            {
                // The height of "M" in this font serves as the line height that GetAvailableWidth
                // needs for rotated text, before any real line exists.
                double lineHeight = EndpointToken.GetHttpHandler(Canvas, FontCache, Zoom100, AFont, new TRichString("M"), out inHeight).Height;
                clientHeight = GetAvailableWidth(ref CellRect, Margin, Rotation, lineHeight);
                EndpointToken.SetLineLength(Canvas, FontCache, Zoom100, Text, AFont, clientHeight, TextLines, out TextExtent, ShrinkToFit, MaxDescent, AdaptFormat);
            }
            else
            {
                TextLines.Add(new NegativeEnum(Text, false, 0, 0, AdaptFormat));
                inHeight = 0;
                TextExtent = EndpointToken.GetHttpHandler(Canvas, FontCache, Zoom100, AFont, Text, out inHeight);
                TextLines[0].VboxInputSpin = TextExtent.Width;
                TextLines[0].FlagStatic = TextExtent.Height;
                // Here the width calculation uses the text's own measured height instead of the
                // "M" probe.
                clientHeight = GetAvailableWidth(ref CellRect, Margin, Rotation, TextExtent.Height);
                MaxDescent.Add(inHeight);
            }

            // A wildcard position takes a further 2·Margin from the available width. With
            // ShrinkToFit the method returns before the wildcard is expanded.
            if (AdaptFormat != null && AdaptFormat.WildcardPos >= 0)
            {
                clientHeight -= 2 * Margin;
                if (ShrinkToFit) return;
                FitWildcard(Canvas, FontCache, Zoom100, AFont, clientHeight, TextLines, ref TextExtent);
            }
        }

        /// <summary>
        /// Scans lines in order for the first one whose format has a wildcard. Reaching a line with
        /// null or rich text first, including the wildcard line itself, abandons the whole fit
        /// without any change.
        /// </summary>
        private static void FitWildcard(HttpRoute Canvas, Browser FontCache, double Zoom100, TUIFont AFont, double AvailableWidth, UIntLiteral Lines, ref TUISize TextExtent)
        {
            NegativeEnum WildcardLine = null;
            foreach (NegativeEnum e in Lines)
            {
                if (e.Commiting == null || e.Commiting.RTFRunCount > 0) return;
                if (e.UnprotectThunk != null && e.UnprotectThunk.WildcardPos >= 0)
                {
                    WildcardLine = e;
                    break;
                }
            }
            if (WildcardLine == null) return;

            CtorNullType(Canvas, FontCache, Zoom100, AFont, AvailableWidth, ref TextExtent, WildcardLine);
        }

        /// <summary>
        /// Repeats the filler at the wildcard position for as long as the measured line stays under
        /// AvailableWidth. The filler is removed once, then the loop measures the string, remembers
        /// it as newest when it fits and inserts one more filler. The first string that does not
        /// fit ends the loop. For "A-B" with the wildcard at 1, "AB" and "A-B" fit and "A--B" does
        /// not, so "A-B" is kept.
        /// </summary>
        internal static void CtorNullType(HttpRoute Canvas, Browser FontCache, double Zoom100, TUIFont AFont, double AvailableWidth, ref TUISize TextExtent, NegativeEnum Line)
        {
            if (Line == null || Line.UnprotectThunk == null) return;
            int wildCardPos = Line.UnprotectThunk.WildcardPos;
            if (wildCardPos < 0) return;
            string s = Line.Commiting.ToString();
            string filler = string.Empty + s[wildCardPos];
            // When CascadeMode.ForceSeek holds at the wildcard, the filler is a two-character
            // unit, taken only if the second character exists.
            if ((CascadeMode.ForceSeek(s, wildCardPos)) && (wildCardPos + 1 < s.Length))
                filler += s[wildCardPos + 1];
            string OldS = s;

            s = s.Remove(wildCardPos, filler.Length);
            string newest = s;

            double io;
            double width = Line.VboxInputSpin;
            int iterations = 0;
            // If even the string without any filler does not fit, newest stays as that shortened
            // string and the line loses its filler.
            do
            {
                double minimumSize;
                io = EndpointToken.GetHttpHandler(Canvas, FontCache, Zoom100, AFont, new TRichString(s), out minimumSize).Width;
                if (io < AvailableWidth)
                {
                    newest = s;
                    width = io;
                    s = s.Insert(wildCardPos, filler);
                }
                // The counter caps the loop at 1001 measurements, even if inserting the filler
                // never reaches the width.
                iterations++;
            } while (iterations <= 1000 && io < AvailableWidth);

            // Positions stored in the adaptive format are shifted by the length change, through
            // TestSetTwice when the text shrank and DeleteLayer when it grew. No call is made when
            // the length is unchanged.
            Line.Commiting = new TRichString(newest);
            if (OldS.Length > newest.Length)
                Line.UnprotectThunk.TestSetTwice(wildCardPos, OldS.Length - newest.Length);
            if (OldS.Length < newest.Length)
                Line.UnprotectThunk.DeleteLayer(wildCardPos, newest.Length - OldS.Length);

            Line.VboxInputSpin = width;
            // The overall extent only grows, so other lines that are wider are not affected.
            if (TextExtent.Width < width) TextExtent.Width = width;
        }

        #region Export Helpers
        /// <summary>
        /// Vertical justify and distributed force line spacing to 1, because GetUsername adds their
        /// extra gaps later. X and Y get one slot per line. The direction flag from IsNotNull only
        /// reaches the unrotated path.
        /// </summary>
        internal static TUIRectangle WaitForExit(out double[] X, out double[] Y, TRichString Text, CaretData VAlign, ref LeafFriendFcn HAlign,
            double Indent, double Rotation, TUIRectangle CellRect, double Margin, TUISize TextExtent, bool IsGeneralAlign, bool CenterGeneral, double SinAlpha, double CosAlpha, UIntLiteral Lines, double LineSpacing, TVFlxAlignment VJustify)
        {
            double RefreshTimeLimit = (VJustify == TVFlxAlignment.distributed || VJustify == TVFlxAlignment.justify) ? 1 : LineSpacing;
            bool AreaArea = IsNotNull(Text.ToString());
            X = new double[Lines.Count];
            Y = new double[Lines.Count];
            if (Rotation == 0)
            {
                return CalcHorizontalPositions(X, Y, VAlign, ref HAlign, Indent, ref CellRect, Margin, ref TextExtent, IsGeneralAlign, CenterGeneral, AreaArea, Lines, RefreshTimeLimit);
            }
            else
            {
                return CalcRotatedPositions(X, Y, VAlign, HAlign, Rotation, ref CellRect, Margin, IsGeneralAlign, SinAlpha, CosAlpha, Lines, RefreshTimeLimit);
            }
        }

        /// <summary>
        /// Y[i] is each line's top plus its own height. maxCurHeight applies line spacing to every
        /// line but the last: three lines of 10 with TextExtent.Height 30 and spacing 1.5 give 10 +
        /// 20·1.5 = 40. With no lines it falls back to TextExtent.Height.
        /// </summary>
        private static TUIRectangle CalcHorizontalPositions(double[] X, double[] Y, CaretData VAlign, ref LeafFriendFcn HAlign, double Indent, ref TUIRectangle CellRect, double Margin, ref TUISize TextExtent, bool IsGeneralAlign, bool CenterGeneral, bool IsRightToLeft, UIntLiteral Lines, double LineSpacing)
        {
            TUIRectangle rect;
            //First calculate top and heigth;
            double curTop = 0;
            double curLeft = 0;
            double maxCurHeight = Y.Length < 1 ? TextExtent.Height : Lines[Y.Length - 1].FlagStatic + (TextExtent.Height - Lines[Y.Length - 1].FlagStatic) * LineSpacing;
            for (int i = 0; i < X.Length; i++)
            {
                // Protocol anchors the block at the top plus margin, JtMiter centres it inside the
                // whole cell without margins, and any other value anchors it at the bottom minus
                // margin.
                switch (VAlign)
                {
                    case CaretData.Protocol:
                        Y[i] = curTop + CellRect.Top + Margin + Lines[i].FlagStatic;
                        break;
                    case CaretData.JtMiter:
                        Y[i] = curTop + (CellRect.Top + CellRect.Bottom - maxCurHeight) / 2 + Lines[i].FlagStatic;
                        break;
                    default:
                        Y[i] = curTop + CellRect.Bottom - Margin - maxCurHeight + Lines[i].FlagStatic;
                        break;
                }

                curTop += Lines[i].FlagStatic * LineSpacing;

                // For general alignment, right-to-left text switches to LeftRole and CenterGeneral
                // then overrides it to Profile. Because HAlign is passed by ref, the choice also
                // reaches the caller.
                if (IsGeneralAlign)
                {
                    if (IsRightToLeft) HAlign = LeafFriendFcn.LeftRole;
                    if (CenterGeneral) HAlign = LeafFriendFcn.Profile;
                }
                // LeftRole aligns each line to the right edge less margin and indent. Profile
                // centres the line and ignores indent. Other values start at the left edge plus
                // margin, the fixed 0.72 offset and indent.
                switch (HAlign)
                {
                    case LeafFriendFcn.LeftRole:
                        X[i] = CellRect.Right - Margin - Lines[i].VboxInputSpin - Indent;
                        break;
                    case LeafFriendFcn.Profile:
                        X[i] = (CellRect.Left + CellRect.Right - Lines[i].VboxInputSpin) / 2;
                        break;
                    default:
                        X[i] = CellRect.Left + Margin + 0.72 + Indent;
                        break;
                }

                // curLeft keeps the smallest X, so the returned rectangle starts at the leftmost
                // line.
                if (i == 0 || curLeft > X[i])
                    curLeft = X[i];
            }
            // Without lines the rectangle starts at the cell top plus margin. Otherwise it starts
            // at the first line's top, with width TextExtent.Width and height maxCurHeight.
            rect = new TUIRectangle(curLeft, Y.Length < 1 ? CellRect.Top + Margin : Y[0] - Lines[0].FlagStatic, TextExtent.Width,
                                         maxCurHeight);
            return rect;
        }

        /// <summary>
        /// General alignment chooses a side from the angle. Exactly 90 gives LeftRole, other
        /// positive angles and exactly −90 give StartLocation, and other negative angles give
        /// LeftRole. The first pass finds Y, the relative X and one shift left for the whole block.
        /// The second pass applies that shift and gathers the bounding box.
        /// </summary>
        private static TUIRectangle CalcRotatedPositions(double[] X, double[] Y, CaretData VAlign, LeafFriendFcn HAlign, double Rotation, ref TUIRectangle CellRect,
            double Margin, bool IsGeneralAlign, double SinAlpha, double CosAlpha, UIntLiteral Lines, double LineSpacing)
        {
            LeafFriendFcn opt = HAlign;
            if (IsGeneralAlign)
            {
                if (Rotation == 90) opt = LeafFriendFcn.LeftRole;
                else if (Rotation > 0) opt = LeafFriendFcn.StartLocation;
                else if (Rotation == -90) opt = LeafFriendFcn.StartLocation;
                else opt = LeafFriendFcn.LeftRole;
            }

            double left = 0;
            double startLeft = 0;
            double minLeft = 0;
            double maxRight = 0;

            for (int i = 0; i < Lines.Count; i++)
            {
                // z is the line's vertical extent, |width·sin| + height·cos. For negative angles
                // it is subtracted afterwards, so Y refers to the other end of the slanted line.
                double closeParen = Lines[i].FlagStatic * CosAlpha;
                double openParen = Lines[i].VboxInputSpin * SinAlpha;
                double z = Math.Abs(openParen) + closeParen;
                switch (VAlign) //Calculate Top
                {
                    case CaretData.Protocol:
                        Y[i] = CellRect.Top + Margin + z;
                        break;
                    case CaretData.JtMiter:
                        Y[i] = (CellRect.Top + CellRect.Bottom + z) / 2;
                        break;
                    default:
                        Y[i] = CellRect.Bottom - Margin;
                        break;
                }
                if (Rotation < 0)
                    Y[i] -= z;

                double w = Lines[i].VboxInputSpin * CosAlpha;
                double h = Lines[i].FlagStatic * SinAlpha;

                // Successive parallel baselines are one line height apart, which horizontally is
                // height / sin. Height 10 at sin 0.5 steps 20 units. Positive angles step by the
                // current line and negative angles by the previous one.
                if (i > 0) //startLeft is the point where the rect starts if we ignore proportion
                {
                    int v = Rotation > 0 ? i : i - 1;
                    double z_2 = Lines[v].FlagStatic / SinAlpha;
                    startLeft += z_2;
                }
                X[i] = startLeft;

                // Lines whose Y differs from the first slide along the slope by ΔY·cos/sin, so all
                // lines stay on their parallel tracks.
                if (i > 0) //Take proportion into account.
                    X[i] += (Y[0] - Y[i]) * CosAlpha / SinAlpha;

                switch (opt) //Calculate left
                {
                    // Tracks the rightmost line end and shifts the block so that end sits at the
                    // right edge less margin.
                    case LeafFriendFcn.LeftRole:
                        {
                            double Right = X[i] + w;
                            if (Right > maxRight || i == 0)
                            {
                                maxRight = Right;
                                left = CellRect.Right - Margin - Right;
                            }
                        }
                        break;

                    // Collects the leftmost start and rightmost end across all lines, and only on
                    // the last line centres that span. The centred start is corrected by the first
                    // line's h0 for positive angles, or by its w0 for negative ones.
                    case LeafFriendFcn.Profile:
                        {
                            double Right = X[i] + w;
                            if (Right > maxRight || i == 0)
                                maxRight = Right;

                            double Left = X[i] - Math.Abs(h);
                            if (Left < minLeft || i == 0)
                                minLeft = Left;

                            if (i == Lines.Count - 1) //Last One
                            {
                                if (Rotation > 0)
                                {
                                    double h0 = Lines[0].FlagStatic * SinAlpha;
                                    left = (CellRect.Left + CellRect.Right - (maxRight - minLeft)) / 2 + h0;
                                }
                                else
                                {
                                    double w0 = Lines[0].VboxInputSpin * CosAlpha;
                                    left = (CellRect.Left + CellRect.Right + (maxRight - minLeft)) / 2 - w0;
                                }
                            }
                        }
                        break;

                    // Tracks the leftmost start, X − |h|, and shifts the block so that point sits
                    // at the left edge plus margin.
                    default:
                        {
                            double Left = X[i] - Math.Abs(h);
                            if (Left < minLeft || i == 0)
                            {
                                minLeft = Left;
                                left = CellRect.Left + Margin - Left;
                            }
                        }
                        break;
                }
            }

            double maxLeft = 0;
            double maxTop = 0;
            double minRight = 0;
            double minTop = 0;

            for (int i = 0; i < Lines.Count; i++)
            {
                X[i] += left;

                double w = Lines[i].VboxInputSpin * CosAlpha;
                double h = Lines[i].FlagStatic * SinAlpha;

                double closeParen = Lines[i].FlagStatic * CosAlpha;
                double openParen = Lines[i].VboxInputSpin * SinAlpha;

                if (i == 0)
                {
                    GetLineBounds(X[i], Y[i], Rotation, w, h, closeParen, openParen, out maxLeft, out maxTop, out minRight, out minTop);
                }
                else
                {
                    double Left, Top, Right, Bottom;
                    GetLineBounds(X[i], Y[i], Rotation, w, h, closeParen, openParen, out Left, out Top, out Right, out Bottom);

                    maxLeft = Math.Min(maxLeft, Left);
                    minRight = Math.Max(minRight, Right);
                    maxTop = Math.Min(maxTop, Top);
                    minTop = Math.Max(minTop, Bottom);
                }

                // The origin for negative angles is moved by the line's height·cos down and
                // height·sin right only after the bounds were taken from the unmoved point.
                if (Rotation < 0) //to compensate for mininmum sizes
                {
                    Y[i] += closeParen;
                    X[i] += h;
                }
            }

            return TUIRectangle.FromLTRB(maxLeft, maxTop, minRight, minTop);
        }

        /// <summary>
        /// Horizontally a line spans from X − |H| to X + W. For positive angles the text rises from
        /// Y, so Y is the bottom. Otherwise Y is the top and the bottom is Y − WidthSin +
        /// HeightCos.
        /// </summary>
        private static void GetLineBounds(double X, double Y, double Rotation, double W, double H, double HeightCos, double WidthSin, out double Left, out double Top, out double Right, out double Bottom)
        {
            Left = X - Math.Abs(H);
            Right = X + W;
            if (Rotation > 0)
            {
                Top = Y - WidthSin - HeightCos;
                Bottom = Y;
            }
            else
            {
                Top = Y;
                Bottom = Y - WidthSin + HeightCos;
            }

        }
        #endregion

        #region Render Helpers
        /// <summary>
        /// Splits the reordered text at spaces, keeping each space at the end of its word, and
        /// draws the words from the left edge plus 1 plus margin. Each gap is widened by (cell
        /// width − 2 − 2·margin − TextWidth) / (words − 1). Width 100, margin 2, TextWidth 60 and 3
        /// words give 17 per gap. A negative value is not applied.
        /// </summary>
        private static void DrawJustifiedLine(ExcelFile Workbook, HttpRoute Canvas, Browser FontCache, double Zoom100, bool ReverseRightToLeft,
            TUIFont AFont, TUIColor FontColor, double Y, double YOffset, TUIRectangle CellRect, double Margin, TRichString Text,
            double TextWidth, double LineDescent, bool Distributed, TAdaptativeFormats AdaptFormat, TFlxReadingOrder ReadingOrder)
        {
            List<TRichString> words = new List<TRichString>();

            Text = MakeReference(Text, ReverseRightToLeft, ReadingOrder);
            string s = Text.Value;
            int start = 0;
            int next;
            while ((next = s.IndexOf(' ', start)) >= 0)
            {
                words.Add(Text.Substring(start, next - start + 1));
                start = next + 1;
            }

            if (start < s.Length)
                words.Add(Text.Substring(start));


            double inHeight;
            double left = CellRect.Left + 1 + Margin;
            double spaceWidth = TextWidth;
            double extraJustify = 0;
            if (words.Count - 1 > 0)
                extraJustify = (CellRect.Width - 2 - 2 * Margin - spaceWidth) / (words.Count - 1);
            // A lone word is centred only when distributed; justify leaves it at the left start.
            if (words.Count == 1)
            {
                if (Distributed)
                    left = (CellRect.Left + CellRect.Right - spaceWidth) / 2;
            }
            for (int i = 0; i < words.Count; i++)
            {
                TRichString str = words[i];
                SiteName(Workbook, Canvas, FontCache, Zoom100, AFont, FontColor, left, Y, YOffset, str, 0, LineDescent, AdaptFormat, ReadingOrder);
                // Each word's own measured width advances the pen, and the trailing space is
                // included in it.
                left += EndpointToken.GetHttpHandler(Canvas, FontCache, Zoom100, AFont, str, out inHeight).Width;
                if (extraJustify > 0)
                    left += extraJustify;
            }

        }

        /// <summary>
        /// Draws one line at X, Y with optional rotation. For rotated text, CachedVarName is called
        /// before GetXrdElements, and the finally block calls CookieCulture even when drawing
        /// throws. Plain text is drawn in one call or split at separators. Rich text is drawn as a
        /// prefix in the base font, then each run in its own font, zoom and color, with the pen
        /// advanced by each piece's measured width.
        /// </summary>
        internal static void SiteName(ExcelFile Workbook, HttpRoute Canvas, Browser FontCache, double Zoom100, TUIFont AFont, TUIColor FontColor,
            double X, double Y, double YOffset, TRichString Text, double Rotation, double LineDescent, TAdaptativeFormats AdaptFormat, TFlxReadingOrder ReadingOrder)
        {
            if (Text.Length == 0) return;

            if (Rotation != 0)
                Canvas.CachedVarName();

            try
            {
                if (Rotation != 0)
                    Canvas.GetXrdElements(X, Y, Rotation);

                using (TUIBrush br = TUISolidBrush.Create(FontColor))
                {
                    if (Text.RTFRunCount == 0)
                    {
                        if (AdaptFormat == null || AdaptFormat.Separators == null || AdaptFormat.Separators.Length == 0)
                            Canvas.CanConvertFrom(Text.Value, AFont, br, X, Y + YOffset, ReadingOrder);
                        else
                            DrawWithSeparators(Canvas, AdaptFormat, Text.Value, AFont, br, X, Y + YOffset, ReadingOrder);
                    }
                    else
                    {
                        TUISize size;

                        // The prefix before the first run uses AFont, and its end is clamped to
                        // the text length.
                        string s = Text.Value.Substring(0, Math.Min(Text.RTFRun(0).FirstChar, Text.Value.Length));
                        if (s.Length > 0)
                        {
                            size = Canvas.WaitForFlush(s, AFont, new TPointF(X, Y));
                            Canvas.CanConvertFrom(s, AFont, br, X, Y + YOffset - (LineDescent - Canvas.LoggerTest(AFont)), ReadingOrder);

                            X += size.Width;
                        }

                        for (int i = 0; i < Text.RTFRunCount - 1; i++)
                        {
                            TFlxFont f = Text.GetFont(Text.RTFRun(i).FontIndex);
                            QuartzServer t = new QuartzServer(f.Style);
                            TUIFont font = FontCache.GetBottomPt(f, Zoom100 * t.Conditionals);
                            using (TUIBrush brush = TUISolidBrush.Create(GetColor(Workbook, f.Color)))
                            {
                                // Run boundaries past the end are clamped to the text length, so a
                                // late run draws an empty piece rather than throwing.
                                int Start = Text.RTFRun(i).FirstChar;
                                if (Start >= Text.Length) Start = Text.Length;
                                int End = Text.RTFRun(i + 1).FirstChar;
                                if (End >= Text.Length) End = Text.Length;
                                End -= Start;

                                s = Text.Value.Substring(Start, End);
                                size = Canvas.WaitForFlush(s, font, new TPointF(X, Y));
                                // Each piece is moved by its style offset, and its baseline is
                                // aligned by subtracting the difference between LineDescent and
                                // the piece's own font metric from LoggerTest.
                                Canvas.CanConvertFrom(s, font, brush, X, Y + t.IsWrappedBy(Canvas, font) - (LineDescent - Canvas.LoggerTest(font)), ReadingOrder);

                                X += size.Width;
                            }
                        }
                        //last one
                        {
                            TFlxFont f = Text.GetFont(Text.RTFRun(Text.RTFRunCount - 1).FontIndex);
                            QuartzServer t = new QuartzServer(f.Style);
                            TUIFont font = FontCache.GetBottomPt(f, Zoom100 * t.Conditionals);
                            using (TUIBrush brush = TUISolidBrush.Create(GetColor(Workbook, f.Color)))
                            {
                                int Start = Text.RTFRun(Text.RTFRunCount - 1).FirstChar;
                                if (Start >= Text.Length) Start = Text.Length;
                                s = Text.Value.Substring(Start);

                                size = Canvas.WaitForFlush(s, font, new TPointF(X, Y));
                                Canvas.CanConvertFrom(s, font, brush, X, Y + t.IsWrappedBy(Canvas, font) - (LineDescent - Canvas.LoggerTest(font)), ReadingOrder);
                            }
                        }
                    }

                }
            }
            finally
            {
                if (Rotation != 0)
                    Canvas.CookieCulture();
            }
        }

        /// <summary>
        /// Draws the text between separator positions while skipping the separator character
        /// itself. The pen is still advanced by the width of segment plus separator, and one more
        /// character is skipped when ForceSeek holds there. Positions must be ascending, since a
        /// position below IOut makes Substring throw. Positions at or past the end stop the loop.
        /// </summary>
        private static void DrawWithSeparators(HttpRoute Canvas, TAdaptativeFormats AdaptFormat, string Text, TUIFont AFont, TUIBrush Brush, double X, double Y, TFlxReadingOrder ReadingOrder)
        {
            int IOut = 0;
            string s;
            foreach (TCharAndPos i in AdaptFormat.Separators)
            {
                if (i.Pos >= Text.Length) break;
                s = Text.Substring(IOut, i.Pos - IOut);
                Canvas.CanConvertFrom(s, AFont, Brush, X, Y, ReadingOrder);
                IOut = i.Pos + 1;
                X += Canvas.EvalException(s + Text[i.Pos], AFont).Width;
                if (IOut - 1 < Text.Length && CascadeMode.ForceSeek(Text, IOut - 1))
                    IOut++;
            }
            if (IOut < Text.Length)
                Canvas.CanConvertFrom(Text.Substring(IOut), AFont, Brush, X, Y, ReadingOrder);

        }

        /// <summary>
        /// Draws nothing unless the containing rectangle overlaps the clip horizontally and the
        /// text rectangle intersects it. For vertical justify or distributed with several lines,
        /// the spare height (cell − text − 2·margin) is spread over the gaps and added cumulatively
        /// to each line's Y.
        /// </summary>
        internal static void GetUsername(ExcelFile Workbook, HttpRoute Canvas, Browser FontCache, double Zoom100, bool ReverseRightToLeft, ref TUIRectangle CellRect, ref TUIRectangle ClipRect,
            ref TUIRectangle TextRect, ref TUIRectangle ContainingRect, double Margin, THFlxAlignment HAlign, TVFlxAlignment VAlign,
            double Rotation, TUIColor FontColor, QuartzServer StyleInfo, TRichString Text, TUISize TextExtent, UIntLiteral TextLines,
            TUIFont AFont, TypeOfField MaxDescent, double[] X, double[] Y, TFlxReadingOrder ReadingOrder)
        {
            TUIRectangle r = CellRect;
            if (ContainingRect.Right > ClipRect.Left && ContainingRect.Left < ClipRect.Right)
            {
                if (Intersect(TextRect, ClipRect, out r))
                {
                    //Justify/Distributed
                    double extraJustify = 0;
                    int cnt = TextLines.Count;
                    if (VAlign == TVFlxAlignment.justify || VAlign == TVFlxAlignment.distributed)
                    {
                        if (cnt > 1)
                            extraJustify = (CellRect.Height - TextExtent.Height - 2 * Margin) / (cnt - 1);
                    }

                    double deltaY = 0.0001;
                    // When the text covers the containing rectangle within 0.0001, the whole
                    // ClipRect is passed to TestToList. At 0 or 90 degrees the intersection is
                    // passed instead, and other angles get a band as wide as ClipRect with the
                    // intersection's top and bottom.
                    if (TextRect.Left - deltaY <= ContainingRect.Left && TextRect.Right + deltaY >= ContainingRect.Right && TextRect.Top - deltaY <= ContainingRect.Top && TextRect.Bottom + deltaY >= ContainingRect.Bottom)
                    {
                        Canvas.TestToList(ClipRect);
                    }
                    else
                    {
                        if (Rotation == 0 || Rotation == 90) //Around the cell
                            Canvas.TestToList(r);
                        else //Around the text
                            Canvas.TestToList(TUIRectangle.FromLTRB(ClipRect.Left, r.Top, ClipRect.Right, r.Bottom));
                    }

                    double extraTop = 0;
                    for (int i = 0; i < cnt; i++)
                    {
                        NegativeEnum rt = TextLines[i];

                        // Both need no rotation. Distributed applies to every line, while
                        // justify needs a line flagged GetConnection.
                        if (Rotation == 0 && (HAlign == THFlxAlignment.justify && rt.GetConnection || HAlign == THFlxAlignment.distributed))
                        {
                            Canvas.TestToList(r);
                            DrawJustifiedLine(Workbook, Canvas, FontCache, Zoom100, ReverseRightToLeft, AFont,
                                FontColor, Y[i] + extraTop, StyleInfo.IsWrappedBy(Canvas, AFont), CellRect, Margin, rt.Commiting, rt.VboxInputSpin,
                                MaxDescent[i], HAlign == THFlxAlignment.distributed, rt.UnprotectThunk, ReadingOrder);
                        }
                        else
                        {
                            // Ordinary lines are reordered for right-to-left here, while justified
                            // lines are reordered inside DrawJustifiedLine.
                            SiteName(Workbook, Canvas, FontCache, Zoom100, AFont, FontColor, X[i],
                                Y[i] + extraTop, StyleInfo.IsWrappedBy(Canvas, AFont), MakeReference(rt.Commiting, ReverseRightToLeft, ReadingOrder), Rotation,
                                MaxDescent[i], rt.UnprotectThunk, ReadingOrder);
                        }

                        extraTop += extraJustify;
                    }
                }
            }
        }

        #endregion

    }
    #endregion
}
