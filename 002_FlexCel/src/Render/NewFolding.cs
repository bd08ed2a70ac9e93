/*
 * Prepares cell text for drawing: it intersects rectangles, resolves colours, reorders
 * bidirectional text into display order, measures and breaks lines, and places each line inside
 * the cell. TryHandleChar measures the text and fills breaks, with one entry per line holding its
 * width in TabPage2 and height in Instance, plus the centers list. When a wildcard position is
 * set, FillWildcard and Forward4 repeat the wildcard character to widen that line. RequestPurge
 * then turns the breaks into per-line x and y arrays and a bounding rectangle, using
 * GetHorizontalLayout for unrotated text and GetRotatedLayout with GetLineBounds otherwise.
 * NewCombGuid shifts such results by an offset.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal static partial class NewFolding
    {
        /// <summary>
        /// Returns false when the overlap is 0.001 or thinner in either direction, so rectangles
        /// that only touch count as disjoint. ret is set even when the result is false.
        /// </summary>
        private static bool IntersectRectangles(TUIRectangle a, TUIRectangle b, out TUIRectangle ret)
        {
            ret = TUIRectangle.FromLTRB(
                Math.Max(a.Left, b.Left),
                Math.Max(a.Top, b.Top),
                Math.Min(a.Right, b.Right),
                Math.Min(a.Bottom, b.Bottom));

            return ret.Left < ret.Right - 0.001 && ret.Top < ret.Bottom - 0.001;
        }
        private static TUIColor GetUIColor(ExcelFile xls, TExcelColor c)
        {
            // Colours are resolved against the workbook, with Colors.Black passed as the second
            // argument to ToColor.
            return c.ToColor(xls, Colors.Black);
        }

        /// <summary>
        /// Returns s itself unless causedByTag is set and s has at least two characters. Otherwise
        /// the value goes through thisLevel.IsByRefImpl, and a new TRichString is built from the
        /// resulting string alone, but only when it differs under ordinal comparison.
        /// </summary>
        internal static TRichString LevelTest(TRichString s, bool causedByTag, TFlxReadingOrder setActiveDefaultLevel, ActivityEx thisLevel)
        {
            if (!causedByTag || s == null || s.Length < 2) return s;
            string newStr = thisLevel.IsByRefImpl(s.Value);
            if (string.Equals(s.Value, newStr, StringComparison.Ordinal)) return s;
            return new TRichString(newStr);
        }

        /// <summary>
        /// When recalc is set, rewrites text into display order. The defined reading order picks
        /// the SC_ACTION mode: -1 for context, 0 for left-to-right and 1 for right-to-left.
        /// LookupToken gives the display order and LeftShiftRole gives a level for each character.
        /// An identity order returns s unchanged. Otherwise each displayed character goes through
        /// AsyncSemaphore.IntSpecGroups with a mirror flag taken from its level, and the font runs
        /// are rebuilt at display positions.
        /// </summary>
        internal static TTextAndUnicodeInfo ChildQuery(TTextAndUnicodeInfo s, bool recalc, ExcelFile xls, TUIFont f, TUITextDecoration td, TUIColor textColor, double zoomScale)
        {
            if (!recalc || s == null || s.Text == null || s.Length < 2) return s;
            sbyte cdirMode = -1;
            TFlxReadingOrder cdirRo = s.DefinedReadingOrder();
            switch (cdirRo)
            {
                case TFlxReadingOrder.Context:
                    cdirMode = -1;
                    break;
                case TFlxReadingOrder.LeftToRight:
                    cdirMode = 0;
                    break;
                case TFlxReadingOrder.RightToLeft:
                    cdirMode = 1;
                    break;
            }
            SC_ACTION cdir = new SC_ACTION(s.Text.Value, cdirMode);
            // A single run spans the whole text; for example { 5 } for a five-character string.
            int[] runPos = new int[] { s.Length };
            int[] order = cdir.LookupToken(runPos);
            sbyte[] levels = cdir.LeftShiftRole;

            //Check order is the same.
            {
                bool handled = true;
                // Example: order {0,1,2} keeps s as it is, while {2,1,0} goes on to build the
                // reordered copy.
                for (int i = 0; i < order.Length; i++)
                {
                    if (order[i] != i) { handled = false; break; }
                }
                if (handled) return s;
            }
            char[] normalizedTextStartingAtLevelZero = new char[order.Length];
            List<TRTFRun> runs = new List<TRTFRun>();

            int currFont = -1;
            int runCount = s.Text.RTFRunCount;
            for (int i = 0; i < normalizedTextStartingAtLevelZero.Length; i++)
            {
                // Display slot i holds the character found at logical index order[i], so fonts are
                // also looked up by order[i].
                normalizedTextStartingAtLevelZero[i] = AsyncSemaphore.IntSpecGroups(s.Text[order[i]], IsMirrorLevel(levels[order[i]]));
                int runIndex = s.Text.GetFontForChar(order[i]);
                // A character outside every RTF run gets the base font, registered through
                // AddUIFont, except at slot 0, where no run is added and the start stays in the
                // default font. A run is added only when the font index changes. Example: order
                // {3,2,1,0}, with chars 0 and 1 in a font-5 run and chars 2 and 3 in no run: slot
                // 1 adds the base font, slot 2 adds font 5, and slot 3 adds nothing.
                if (runIndex == -1 && i > 0)
                {
                    int rFont = AddUIFont(xls, f, textColor, td, zoomScale);
                    if (currFont != rFont)
                    {
                        if (rFont >= 0) runs.Add(new TRTFRun(i, rFont));
                        currFont = rFont;
                    }
                }
                // Characters inside a run take that run's font index. A negative index is still
                // tracked in currFont but never added as a run.
                if (runIndex >= 0 && runIndex < runCount)
                {
                    int gxf = s.Text.RTFRun(runIndex).FontIndex;
                    if (currFont != gxf)
                    {
                        if (gxf >= 0) runs.Add(new TRTFRun(i, gxf));
                        currFont = gxf;
                    }
                }
            }
            return new TTextAndUnicodeInfo(new TRichString(new String(normalizedTextStartingAtLevelZero), runs, xls), s.ContextReadingOrder);
        }

        /// <summary>
        /// Levels 3 through 6 inclusive count as mirrored; for example, level 4 gives true and
        /// level 2 false.
        /// </summary>
        private static bool IsMirrorLevel(sbyte theFirstLevel) { return theFirstLevel >= 3 && theFirstLevel <= 6; }

        /// <summary>
        /// Builds a TFlxFont from the UI font, colour, decoration and zoomScale, and returns the
        /// index that the workbook's AddFont gives for it.
        /// </summary>
        private static int AddUIFont(ExcelFile xls, TUIFont f, TUIColor textColor, TUITextDecoration uiTextDecoration, double zoomScale)
        {
            TFlxFont f1 = ExcelFont.CreateFont(f, textColor, uiTextDecoration, zoomScale);
            return xls.AddFont(f1);
        }

        /// <summary>
        /// Moves the rectangle and the paired x and y position arrays by the same offset. The
        /// arrays are left alone when either is null. numbersB must be at least as long as numbers,
        /// because both are indexed up to numbers.Length.
        /// </summary>
        internal static void NewCombGuid(ref TUIRectangle theOraLink, double[] numbers, double[] numbersB, double horzDif, double vertDif)
        {
            theOraLink.Offset(horzDif, vertDif);
            if (numbers != null && numbersB != null)
            {
                for (int i = 0; i < numbers.Length; i++)
                {
                    numbers[i] += horzDif;
                    numbersB[i] += vertDif;
                }
            }
        }


        /// <summary>
        /// Unrotated, the width is the slot width less both margins. Rotated, the line runs at an
        /// angle, so its length is the vertical room left after the margins and the text height's
        /// vertical share (textHeight·cos) divided by |sin|. Example: height 100, margin 2,
        /// textHeight 10, 45° gives (100 - 4 - 7.07) / 0.707 ≈ 125.8. At 90° it gives 96.
        /// </summary>
        private static double GetBreakWidth(ref TUIRectangle slot, double margin, double angle, double textHeight)
        {
            if (angle == 0) return slot.Right - slot.Left - 2 * margin;


            double sina = Math.Sin(angle * Math.PI / 180);
            double cosa = Math.Cos(angle * Math.PI / 180);

            return (slot.Height - 2 * margin - textHeight * cosa) / Math.Abs(sina);
        }

        /// <summary>
        /// Measures revText and fills size, breaks and centers. When charted or first is set, the
        /// break width comes from the height of TTextAndUnicodeInfo.M, and ColorJob.IsFromAssembly
        /// splits the text into lines. Otherwise the whole text becomes one break whose width and
        /// height are its measured size. When a wildcard position exists, both margins are taken
        /// off the break width again, and FillWildcard widens the wildcard line except on the first
        /// pass.
        /// </summary>
        internal static void TryHandleChar(IFlxGraphics chart, UdtSym gr, double horzMM, TUIRectangle slot, double margin, bool charted, double angle, bool first, TTextAndUnicodeInfo revText, TUIFont wf, TAdaptativeFormats af, out TUISize size, out EnumerableShim breaks, out Publicize centers)
        {
            size = new TUISize(0, 0);
            breaks = new EnumerableShim();
            centers = new Publicize();
            double breakWidth;
            if (charted || first)
            {
                double ctrHeight;

                double textHeight = ColorJob.IsCandidate(chart, gr, horzMM, wf, TTextAndUnicodeInfo.M, out ctrHeight).Height;
                breakWidth = GetBreakWidth(ref slot, margin, angle, textHeight);
                ColorJob.IsFromAssembly(chart, gr, horzMM, revText, wf, breakWidth, breaks, out size, first, centers, af);
            }
            else
            {
                // The single break holds the whole text, and its width and height are filled right
                // after measuring.
                breaks.Add(new UsingNamespace(revText, false, 0, 0, af));
                double eldCtrPos = 0;
                size = ColorJob.IsCandidate(chart, gr, horzMM, wf, revText, out eldCtrPos);
                breaks[0].TabPage2 = size.Width; breaks[0].Instance = size.Height;

                breakWidth = GetBreakWidth(ref slot, margin, angle, size.Height);
                centers.Add(eldCtrPos);
            }

            if (af != null && af.WildcardPos >= 0)
            {
                breakWidth -= 2 * margin;
                if (!first)
                {
                    FillWildcard(chart, gr, horzMM, wf, breakWidth, breaks, ref size);
                }
            }
        }
        /// <summary>
        /// Fills only the first break whose adaptive formats carry a wildcard position. It gives up
        /// completely if that break or any earlier one has no text or contains RTF runs, so rich
        /// text is never filled.
        /// </summary>
        private static void FillWildcard(IFlxGraphics graphs, UdtSym gr, double HorzMM, TUIFont wf, double breakWidth, EnumerableShim breaks, ref TUISize size)
        {
            UsingNamespace break1 = null;
            foreach (UsingNamespace b in breaks)
            {
                if (b.AlphaBlending == null || b.AlphaBlending.Text.RTFRunCount > 0) return;
                if (b.Explicit != null && b.Explicit.WildcardPos >= 0)
                {
                    break1 = b;
                    break;
                }
            }
            if (break1 == null) return;
            Forward4(graphs, gr, HorzMM, wf, breakWidth, ref size, break1);

        }

        /// <summary>
        /// Repeats the wildcard character until the line would reach breakWidth. The character at
        /// WildcardPos is removed first (two characters when InsertedNode.SetUiManager is true
        /// there), then inserted again at the same place while the text still measures narrower
        /// than breakWidth. smaller keeps the last text that fit. Example: "ab*c" with wpos 2
        /// starts from "abc"; if "abc", "ab*c" and "ab**c" fit but "ab***c" does not, the line
        /// becomes "ab**c". At most 1001 measurements are made.
        /// </summary>
        internal static void Forward4(IFlxGraphics graph, UdtSym gr, double horzMM, TUIFont f, double breakWidth, ref TUISize size, UsingNamespace breakAndCtr)
        {
            if (breakAndCtr == null || breakAndCtr.Explicit == null) return;
            int wpos = breakAndCtr.Explicit.WildcardPos;
            if (wpos < 0) return;
            string theText = breakAndCtr.AlphaBlending.ToString();


            string sWpos = string.Empty + theText[wpos];
            if (InsertedNode.SetUiManager(theText, wpos) && wpos + 1 < theText.Length) sWpos += theText[wpos + 1];

            string s1 = theText;
            theText = theText.Remove(wpos, sWpos.Length);
            string smaller = theText;

            double width;
            double w = breakAndCtr.TabPage2;
            int c = 0;
            do
            {
                double recalc;
                width = ColorJob.IsCandidate(graph, gr, horzMM, f, new TTextAndUnicodeInfo(new TRichString(theText), breakAndCtr.AlphaBlending.ContextReadingOrder), out recalc).Width;
                // If even the text without the wildcard is too wide, smaller stays that shortened
                // text and w keeps the break's old width.
                if (width < breakWidth) { smaller = theText; w = width; theText = theText.Insert(wpos, sWpos); }
            } while (++c <= 1000 && width < breakWidth);
            breakAndCtr.AlphaBlending = new TTextAndUnicodeInfo(new TRichString(smaller), breakAndCtr.AlphaBlending.ContextReadingOrder);

            // Adaptive format positions are shifted at wpos by the change in length. Example:
            // "ab*c" becoming "ab**c" calls RunOpenQasm(2, 1), and ending at "abc" calls
            // GetILProcessor(2, 1).
            if (s1.Length > smaller.Length) breakAndCtr.Explicit.GetILProcessor(wpos, s1.Length - smaller.Length);
            if (s1.Length < smaller.Length) breakAndCtr.Explicit.RunOpenQasm(wpos, smaller.Length - s1.Length);
            breakAndCtr.TabPage2 = w;
            // size.Width only ever grows here, so it stays the width of the widest line.
            if (size.Width < w) size.Width = w;
        }

        /// <summary>
        /// Allocates one x and one y entry per break and chooses a layout by rotation. For
        /// justified or distributed vertical alignment the line advance is forced to 1, and
        /// TrickyCast6 adds the spread between lines itself. Otherwise lineSpacing scales each line
        /// step.
        /// </summary>
        internal static TUIRectangle RequestPurge(out double[] xPos, out double[] yPos, TTextAndUnicodeInfo text, Directive vAlign, ref DockFrame hAlign, double indent, double rotation, TUIRectangle cellRect, double margin, TUISize textSize, bool autoAlign, bool centerAlign, double sinA, double cosA, EnumerableShim breaks, double lineSpacing, TVFlxAlignment vJustify, bool rightToLeft)
        {
            double lineAdvance = vJustify == TVFlxAlignment.distributed || vJustify == TVFlxAlignment.justify ? 1 : lineSpacing;
            xPos = new double[breaks.Count];
            yPos = new double[breaks.Count];

            if (rotation == 0)
            {
                return GetHorizontalLayout(xPos, yPos, vAlign, ref hAlign, indent, ref cellRect, margin, ref textSize, autoAlign, centerAlign, text.TextStartsRightToLeft, breaks, lineAdvance);
            }
            return GetRotatedLayout(xPos, yPos, vAlign, hAlign, rotation, ref cellRect, margin, autoAlign, sinA, cosA, breaks, lineAdvance, rightToLeft);
        }

        /// <summary>
        /// Total height is the last line's height plus the rest of textSize.Height scaled by
        /// lineAdvance. With three 10-unit lines, textSize height 30 and advance 1.5, that is 10 +
        /// 20·1.5 = 40. yPos[i] is the bottom edge of line i: the block top, plus the earlier
        /// lines' heights times the advance, plus this line's height.
        /// </summary>
        private static TUIRectangle GetHorizontalLayout(double[] xPos, double[] yPos, Directive vAlign, ref DockFrame hAlign, double indent, ref TUIRectangle cellRect, double margin, ref TUISize textSize, bool autoAlign, bool centerAlign, bool rightToLeft, EnumerableShim breaks, double lineAdvance)
        {
            double vert = 0;
            double minX = 0;
            double totalHeight = yPos.Length < 1
                ? textSize.Height
                : breaks[yPos.Length - 1].Instance + (textSize.Height - breaks[yPos.Length - 1].Instance) * lineAdvance;

            for (int i = 0; i < xPos.Length; i++)
            {
                // Directive.People anchors the block at the top margin, Directive.Mechanism
                // centres it in the cell, and any other value anchors it at the bottom margin.
                switch (vAlign)
                {
                    case Directive.People:
                        yPos[i] = vert + cellRect.Top + margin + breaks[i].Instance;
                        break;
                    case Directive.Mechanism:
                        yPos[i] = vert + (cellRect.Top + cellRect.Bottom - totalHeight) / 2 + breaks[i].Instance;
                        break;
                    default:
                        yPos[i] = vert + cellRect.Bottom - margin - totalHeight + breaks[i].Instance;
                        break;
                }
                vert += breaks[i].Instance * lineAdvance;

                DockFrame align = hAlign;
                // With auto alignment, right-to-left text switches to DockFrame.VboxOutputSpin,
                // and centerAlign then overrides that with DockFrame.Overrides. The choice is
                // written back through the ref hAlign for the caller.
                if (autoAlign)
                {
                    if (rightToLeft) { align = DockFrame.VboxOutputSpin; hAlign = align; }
                    if (centerAlign) { align = DockFrame.Overrides; hAlign = align; }
                }

                // Overrides centres each line in the whole cell, ignoring margin and indent.
                // VboxOutputSpin ends each line at the right margin minus indent. Any other value
                // starts at the left margin plus 0.72 plus indent.
                switch (align)
                {
                    case DockFrame.Overrides:
                        xPos[i] = (cellRect.Left + cellRect.Right - breaks[i].TabPage2) / 2;
                        break;
                    case DockFrame.VboxOutputSpin:
                        xPos[i] = cellRect.Right - margin - breaks[i].TabPage2 - indent;
                        break;
                    default:
                        xPos[i] = cellRect.Left + margin + 0.72 + indent;
                        break;
                }

                if (i == 0 || minX > xPos[i]) minX = xPos[i];
            }

            // Bounding box: the leftmost line start, the top of the first line (the top margin
            // when there are no lines), the full text width and the total height.
            return new TUIRectangle(minX, yPos.Length < 1 ? cellRect.Top + margin : yPos[0] - breaks[0].Instance, textSize.Width, totalHeight);
        }

        /// <summary>
        /// Places rotated lines. Each line's vertical extent is |width·sin| + height·cos. Lines
        /// step sideways by a line height divided by sin. One x offset, chosen by alignment, is
        /// then added to every line, and the bounds of all lines are merged into the returned
        /// rectangle.
        /// </summary>
        private static TUIRectangle GetRotatedLayout(double[] xPos, double[] yPos, Directive vAlign, DockFrame hAlign, double rotation, ref TUIRectangle cellRect, double margin, bool autoAlign, double sinA, double cosA, EnumerableShim breaks, double lineAdvance, bool rightToLeft)
        {
            DockFrame align = hAlign;
            if (autoAlign)
            {
                // Auto alignment picks VboxOutputSpin at 90°, Files for other positive angles,
                // VboxOutputSpin for negative angles other than -90, and Files at -90.
                // Right-to-left text then turns VboxOutputSpin into Files and the enum's default
                // value into VboxOutputSpin.
                if (rotation == 90) align = DockFrame.VboxOutputSpin;
                else if (rotation > 0) align = DockFrame.Files;
                else if (rotation != -90) align = DockFrame.VboxOutputSpin;
                else align = DockFrame.Files;

                if (rightToLeft)
                {
                    if (align == DockFrame.VboxOutputSpin) align = DockFrame.Files;
                    else if (align == default(DockFrame)) align = DockFrame.VboxOutputSpin;
                }
            }

            double offsetX = 0;
            double lineX = 0;
            double minX = 0;
            double maxX = 0;

            for (int i = 0; i < breaks.Count; i++)
            {
                double lineHeight = breaks[i].Instance * cosA;
                double vertExtent = Math.Abs(breaks[i].TabPage2 * sinA) + lineHeight;
                // yPos is first the bottom reference of the line: the top margin plus its extent,
                // the cell middle, or the bottom margin.
                switch (vAlign)
                {
                    case Directive.People:
                        yPos[i] = cellRect.Top + margin + vertExtent;
                        break;
                    case Directive.Mechanism:
                        yPos[i] = (cellRect.Top + cellRect.Bottom + vertExtent) / 2;
                        break;
                    default:
                        yPos[i] = cellRect.Bottom - margin;
                        break;
                }
                // For negative rotation the reference moves up by the extent, so yPos becomes the
                // top of the line.
                if (rotation < 0) yPos[i] -= vertExtent;

                double horzWidth = breaks[i].TabPage2 * cosA;
                double horzHeight = breaks[i].Instance * sinA;

                // Positive rotation uses the current line's height and negative rotation the
                // previous line's. Example at 90° with 12-unit lines: lineX is 0, 12, 24.
                if (i > 0)
                {
                    int prevLine = rotation > 0 ? i : i - 1;
                    lineX += breaks[prevLine].Instance / sinA;
                }
                xPos[i] = lineX;
                // The y difference from the first line is turned into a horizontal shift of
                // (yPos[0] - yPos[i])·cos/sin. At 90°, cos is about zero, so there is almost no
                // shift.
                if (i > 0) xPos[i] += (yPos[0] - yPos[i]) * cosA / sinA;

                // Overrides tracks the extreme left and right edges of all lines and sets a
                // centring offset at the last line. VboxOutputSpin moves the rightmost edge to the
                // right margin. The default moves the leftmost edge to the left margin.
                switch (align)
                {
                    case DockFrame.Overrides:
                        {
                            double right = xPos[i] + horzWidth;
                            if (right > maxX || i == 0) maxX = right;
                            double left = xPos[i] - Math.Abs(horzHeight);
                            if (left < minX || i == 0) minX = left;
                            if (i != breaks.Count - 1) break;

                            if (rotation > 0)
                            {
                                offsetX = (cellRect.Left + cellRect.Right - (maxX - minX)) / 2 + breaks[0].Instance * sinA;
                            }
                            else
                            {
                                offsetX = (cellRect.Left + cellRect.Right + (maxX - minX)) / 2 - breaks[0].TabPage2 * cosA;
                            }
                            break;
                        }
                    case DockFrame.VboxOutputSpin:
                        {
                            double right = xPos[i] + horzWidth;
                            if (right > maxX || i == 0)
                            {
                                maxX = right;
                                offsetX = cellRect.Right - margin - right;
                            }
                            break;
                        }
                    default:
                        {
                            double left = xPos[i] - Math.Abs(horzHeight);
                            if (left < minX || i == 0)
                            {
                                minX = left;
                                offsetX = cellRect.Left + margin - left;
                            }
                            break;
                        }
                }
            }

            double minLeft = 0;
            double minTop = 0;
            double maxRight = 0;
            double maxBottom = 0;
            // Second pass: the alignment offset is known only after every line is seen, so the
            // positions and merged bounds are computed here.
            for (int i = 0; i < breaks.Count; i++)
            {
                xPos[i] += offsetX;
                double widthCos = breaks[i].TabPage2 * cosA;
                double heightSin = breaks[i].Instance * sinA;
                double heightCos = breaks[i].Instance * cosA;
                double widthSin = breaks[i].TabPage2 * sinA;
                if (i == 0)
                {
                    GetLineBounds(xPos[i], yPos[i], rotation, widthCos, heightSin, heightCos, widthSin, out minLeft, out minTop, out maxRight, out maxBottom);
                }
                else
                {
                    double lineLeft;
                    double lineTop;
                    double lineRight;
                    double lineBottom;
                    GetLineBounds(xPos[i], yPos[i], rotation, widthCos, heightSin, heightCos, widthSin, out lineLeft, out lineTop, out lineRight, out lineBottom);
                    minLeft = Math.Min(minLeft, lineLeft);
                    maxRight = Math.Max(maxRight, lineRight);
                    minTop = Math.Min(minTop, lineTop);
                    maxBottom = Math.Max(maxBottom, lineBottom);
                }
                // For negative rotation, once the bounds are taken, each position moves by
                // height·cos in y and height·sin in x.
                if (rotation < 0)
                {
                    yPos[i] += heightCos;
                    xPos[i] += heightSin;
                }
            }
            return TUIRectangle.FromLTRB(minLeft, minTop, maxRight, maxBottom);
        }

        /// <summary>
        /// Gives the bounds of one rotated line anchored at (x, y). Left reaches back by
        /// |height·sin| and right forward by width·cos. For positive rotation the line rises above
        /// y by width·sin + height·cos. Otherwise it starts at y; at -90° with width 50, bottom is
        /// y + 50.
        /// </summary>
        private static void GetLineBounds(double x, double y, double rotation, double widthCos, double heightSin, double heightCos, double widthSin, out double left, out double top, out double right, out double bottom)
        {
            left = x - Math.Abs(heightSin);
            right = x + widthCos;
            if (rotation > 0)
            {
                top = y - widthSin - heightCos;
                bottom = y;
                return;
            }
            top = y;
            bottom = y - widthSin + heightCos;
        }
    }
}
