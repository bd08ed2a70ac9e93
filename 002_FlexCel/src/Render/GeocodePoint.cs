/*
 * Lays out and draws the text of one cell. TestMinusZero measures the text and splits it into
 * lines, filling the lines and per-line descents. WriteHeader then turns those lines into one x
 * and y anchor per line and returns the text bounds, using CheckSwitch for unrotated text and
 * GetSearchPath for rotated text. DeleteArea can shift that layout, and CollapseLines draws it, so
 * the lines, descents, x and y passed to it must come from the same measurement and have one entry
 * per line. Drawing goes through SmartParse or, for spread lines, IsSameDate; when reverse is set
 * FromHexString reorders the characters first and may add fonts to the workbook.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal static class GeocodePoint
    {
        /// <summary>
        /// Builds the overlap of the two rectangles edge by edge and reports whether it has a real
        /// area, with 0.001 of tolerance on each axis. For example, 0..10 and 5..20 horizontally
        /// give 5..10, while two rectangles that only touch give false.
        /// </summary>
        private static bool MoveTo(TUIRectangle rect1, TUIRectangle rect2, out TUIRectangle intersection)
        {
            intersection = TUIRectangle.FromLTRB(Math.Max(rect1.Left, rect2.Left), Math.Max(rect1.Top, rect2.Top), Math.Min(rect1.Right, rect2.Right), Math.Min(rect1.Bottom, rect2.Bottom));
            return intersection.Left < intersection.Right - 0.001 && intersection.Top < intersection.Bottom - 0.001;
        }

        private static TUIColor AnalyzeSymbol(ExcelFile workbook, TExcelColor color)
        {
            // Resolves an Excel color against the workbook, passing black as the default argument,
            // so every run color and the black-and-white path end up as a plain UI color.
            return color.ToColor(workbook, Colors.Black);
        }

        internal static TRichString Supervise(TRichString text, bool reverse, TFlxReadingOrder readingOrder, ErrorUtilities utils)
        {
            // Null, single-character and non-reversed text is returned as the same instance with
            // no work.
            if (!reverse || text == null || text.Length < 2)
                return text;

            string converted = utils.TestMonthShift(text.Value);
            // When TestMonthShift leaves the string unchanged, the original rich string comes
            // back, rich runs included. Only a changed string is rebuilt, and the rebuilt one
            // carries the plain converted text without the input's runs.
            if (String.Equals(text.Value, converted, StringComparison.Ordinal)) return text;
            return new TRichString(converted);
        }

        internal static NodeType FromHexString(NodeType text, bool reverse, ExcelFile workbook, TUIFont font, TUITextDecoration textDecoration, TUIColor color, double scale)
        {
            // Nothing is reordered unless reverse is set and the rich string exists with a
            // ShowAsPopup count of at least two.
            if (!reverse || text == null || text.SetupRequired == null || text.ShowAsPopup < 2) return text;

            sbyte baseLevel = -1;
            // Context, and any reading order not listed here, keeps baseLevel at -1. The other two
            // orders pin it to 0 or 1 before HolderClass is built.
            switch (text.TestReIndex())
            {
                case TFlxReadingOrder.Context:
                    baseLevel = -1;
                    break;
                case TFlxReadingOrder.LeftToRight:
                    baseLevel = 0;
                    break;
                case TFlxReadingOrder.RightToLeft:
                    baseLevel = 1;
                    break;
            }

            HolderClass bidi = new HolderClass(text.SetupRequired.Value, baseLevel);

            // A single entry in the line-length array makes TestNor treat the whole ShowAsPopup
            // count as one line. The returned order is then used as a map: output position i takes
            // the character at logical position order[i].
            int[] lineLengths = new int[1];
            lineLengths[0] = text.ShowAsPopup;
            int[] order = bidi.TestNor(lineLengths);
            sbyte[] levels = bidi.ReadDouble;
            // If the map is the identity permutation, the input instance is returned so that no
            // new rich string or font runs are created.
            bool isIdentity = true;
            for (int i = 0; i < order.Length; i++)
            {
                if (order[i] != i)
                {
                    isIdentity = false;
                    break;
                }
            }
            if (isIdentity)
                return text;

            char[] reordered = new char[order.Length];
            List<TRTFRun> runs = new List<TRTFRun>();
            int lastFont = -1; //font unspecified

            int runCount = text.SetupRequired.RTFRunCount;
            for (int i = 0; i < reordered.Length; i++)
            {
                // Each character is taken from its mapped logical position and passed through
                // DrawTriangles together with whether its level lies in the range 3 to 6, as
                // checked by Intern.
                reordered[i] = SqlColumn.DrawTriangles(text.SetupRequired[order[i]], Intern(levels[order[i]]));

                int runIndex = text.SetupRequired.GetFontForChar(order[i]);
                // A character with no run of its own, other than the first, gets a font built from
                // the cell font. MovePointRight adds that font to the workbook each time this
                // branch runs, and a new run starts only when the font index differs from the last
                // one emitted.
                if (runIndex == -1 && i > 0)
                {
                    int defaultFont = MovePointRight(workbook, font, color, textDecoration, scale);
                    if (lastFont != defaultFont)
                    {
                        if (defaultFont >= 0)
                            runs.Add(new TRTFRun(i, defaultFont));
                        lastFont = defaultFont;
                    }
                }

                // Run indexes outside 0..RTFRunCount-1 are ignored. A run is recorded at output
                // position i only when its font index changes, so consecutive reordered characters
                // that share a font collapse into a single run.
                if (runIndex >= 0 && runIndex < runCount)
                {
                    int runFont = text.SetupRequired.RTFRun(runIndex).FontIndex;
                    if (lastFont != runFont)
                    {
                        if (runFont >= 0)
                            runs.Add(new TRTFRun(i, runFont));
                        lastFont = runFont;
                    }
                }
            }

            // The reordered string and its rebuilt runs are wrapped with the original StreamLock
            // value.
            return new NodeType(new TRichString(new string(reordered), runs, workbook), text.StreamLock);
        }

        private static bool Intern(sbyte level)
        {
            // True only for levels 3, 4, 5 and 6.
            return level >= 3 && level <= 6;
        }

        private static int MovePointRight(ExcelFile workbook, TUIFont font, TUIColor color, TUITextDecoration textDecoration, double scale)
        {
            //This is private method, no need to check args.
            TFlxFont newFont = ExcelFont.CreateFont(font, color, textDecoration, scale);
            // Returns the workbook font index that AddFont gives for a font built from the UI
            // font, color, decoration and scale.
            return workbook.AddFont(newFont);
        }

        internal static void DeleteArea(ref TUIRectangle rect, double[] x, double[] y, double dx, double dy)
        {
            // Moves the text rectangle and every anchor point by the same dx and dy. When x is not
            // null, y must be at least as long as x.
            rect.Offset(dx, dy);

            if (x != null)
            {
                for (int i = 0; i < x.Length; i++)
                {
                    x[i] += dx;
                    y[i] += dy;
                }
            }
        }

        private static double WarnTest(ref TUIRectangle rect, double margin, double rotation, double lineHeight)
        {
            // Unrotated text gets the cell width less a margin on each side.
            if (rotation == 0)
                return rect.Right - rect.Left - 2 * margin;
            double sinAlpha = Math.Sin(rotation * Math.PI / 180);
            double cosAlpha = Math.Cos(rotation * Math.PI / 180);

            // Rotated text runs along a slanted line. The room left vertically, after the margins
            // and the cosine part of one line's height, is divided by |sin|. For example, at 90
            // degrees with a height of 100, a margin of 2 and a cos of nearly 0, the result is
            // about 96.
            return (rect.Height - 2 * margin - lineHeight * cosAlpha) / (Math.Abs(sinAlpha));
        }

        internal static void TestMinusZero(OrderStatus canvas, InputModel fontCache, double zoom, TUIRectangle cellRect, double margin, bool wrapText, double rotation, bool vertical, NodeType text, TUIFont font, TAdaptativeFormats formats, out TUISize textExtent, out AARole lines, out ToolBarLabel lineDescents)
        {
            textExtent = new TUISize(0, 0);
            lines = new AARole(); lineDescents = new ToolBarLabel();

            double availableWidth;

            // Wrapped or vertical text is broken into lines by SetupFixtures, against a width
            // derived from the height of NodeType.MasterColumn measured in this font.
            if (wrapText || vertical)
            {
                double firstDescent;
                double firstLineHeight = ConstantFold.CreateEventB(canvas, fontCache, zoom, font, NodeType.MasterColumn, out firstDescent).Height;

                availableWidth = WarnTest(ref cellRect, margin, rotation, firstLineHeight);

                ConstantFold.SetupFixtures(canvas, fontCache, zoom, text, font, availableWidth, lines, out textExtent, vertical, lineDescents, formats);
            }
            else
            {
                lines.Add(new CommitInfo(text, false,  0, 0, formats));

                double descent = 0;
                textExtent = ConstantFold.CreateEventB(canvas, fontCache, zoom, font, text, out descent);
                lines[0].AutoGenerated = textExtent.Width;
                lines[0].BytesPerRead = textExtent.Height;
                availableWidth = WarnTest(ref cellRect, margin, rotation, textExtent.Height);

                lineDescents.Add(descent);
            }

            // When the format has a wildcard position, the width is reduced by a further two
            // margins. Only horizontal text is then filled out to that width by PerformRight.
            if (formats != null && formats.WildcardPos >= 0)
            {
                availableWidth -= (2 * margin);
                if (!vertical)
                    PerformRight(canvas, fontCache, zoom, font, availableWidth, lines, ref textExtent);
            }
        }

        private static void PerformRight(OrderStatus canvas, InputModel fontCache, double zoom, TUIFont font, double availableWidth, AARole lines, ref TUISize textExtent)
        {
            CommitInfo wildcardLine = null;
            // Lines are scanned in order. The first one whose format has a wildcard is filled, but
            // a null line or a line with rich-text runs met before it stops the fill completely.
            foreach (CommitInfo line in lines)
            {
                if (line.RowKey == null || line.RowKey.SetupRequired.RTFRunCount > 0)
                    return;
                if (line.ServiceUri != null && line.ServiceUri.WildcardPos >= 0)
                {
                    wildcardLine = line;
                    break;
                }
            }
            if (wildcardLine == null)
                return;
            DoBothEdges(canvas, fontCache, zoom, font, availableWidth, ref textExtent, wildcardLine);
        }

        internal static void DoBothEdges(OrderStatus canvas, InputModel fontCache, double zoom, TUIFont font, double availableWidth, ref TUISize textExtent, CommitInfo line)
        {
            if (line == null || line.ServiceUri == null) //Nothing with wildcards.
                return;

            // Removes the fill character at the wildcard position, or two characters when
            // BuildRoutes holds there and a next character exists. The text is then measured with
            // the fill inserted one copy at a time until it no longer fits. For example, "ab*c"
            // with the wildcard at 2 starts as "abc", and while the measurement fits it grows to
            // "ab*c", then "ab**c", and so on.
            int wildcardPos = line.ServiceUri.WildcardPos;
            if (wildcardPos < 0)
                return;
            string text = line.RowKey.ToString();
            string fillChars = String.Concat(String.Empty, text[wildcardPos].ToString());
            if (InsertedBlock.BuildRoutes(text, wildcardPos) && wildcardPos + 1 < text.Length)
                fillChars = fillChars + text[wildcardPos + 1].ToString();

            string originalText = text; //the original, so we can compare the lengths at the end.
            text = text.Remove(wildcardPos, fillChars.Length);

            string bestText = text;

            double width;
            // If even the text without any fill does not fit, bestText stays the text without the
            // fill but bestWidth keeps the line's earlier width.
            double bestWidth = line.AutoGenerated;

            int iterations = 0;
            do
            {
                // The loop stops after more than 1000 measurements, even if the text still fits.
                if (iterations > 1000) //Just in case.
                    break;

                double descent;
                width = ConstantFold.CreateEventB(canvas, fontCache, zoom, font, new NodeType(new TRichString(text), line.RowKey.StreamLock), out descent).Width;

                if (width < availableWidth)
                {
                    bestText = text;
                    bestWidth = width;
                    text = text.Insert(wildcardPos, fillChars);
                }

                iterations++;
            } while (width < availableWidth);

            // The line text is replaced, and the format's positions after the wildcard are moved
            // by the change in length. For example, going from "ab*c" to "ab**c" calls XmlBody(2,
            // 1), while a shorter result calls TestUtf8 with the difference.
            line.RowKey = new NodeType(new TRichString(bestText), line.RowKey.StreamLock);
            if (originalText.Length > bestText.Length)
                line.ServiceUri.TestUtf8(wildcardPos, originalText.Length - bestText.Length);
            if (originalText.Length < bestText.Length)
                line.ServiceUri.XmlBody(wildcardPos, bestText.Length - originalText.Length);

            line.AutoGenerated = bestWidth;
            // The overall extent only ever widens here, to cover the filled line.
            if (textExtent.Width < bestWidth)
                textExtent.Width = bestWidth;
        }

        internal static TUIRectangle WriteHeader(out double[] x, out double[] y, NodeType text, TChartContext vPosition, ref CorTokenType hAlign, double indent, double rotation, TUIRectangle cellRect, double margin, TUISize textExtent, bool generalAlign, bool centerGeneral, double sinAlpha, double cosAlpha, AARole lines, double lineSpacing, TVFlxAlignment vAlignment, bool rightToLeft)
        {
            // Vertically justified or distributed text is laid out with a spacing of 1, because
            // CollapseLines adds the extra gap between lines itself.
            var spacing = (vAlignment == TVFlxAlignment.distributed || vAlignment == TVFlxAlignment.justify) ? 1 : lineSpacing;

            x = new double[lines.Count];
            y = new double[lines.Count];

            // Only CheckSwitch receives hAlign by reference, so only unrotated layout can change
            // the caller's alignment.
            if (rotation == 0)
                return CheckSwitch(x, y, vPosition, ref hAlign, indent, ref cellRect, margin, ref textExtent, generalAlign, centerGeneral, text.Runner, lines, spacing);
            return GetSearchPath(x, y, vPosition, hAlign, rotation, ref cellRect, margin, generalAlign, sinAlpha, cosAlpha, lines, spacing, rightToLeft);

        }

        private static TUIRectangle CheckSwitch(double[] x, double[] y, TChartContext vPosition, ref CorTokenType hAlign, double indent, ref TUIRectangle cellRect, double margin, ref TUISize textExtent, bool generalAlign, bool centerGeneral, bool alignRight, AARole lines, double lineSpacing)
        {
            double lineOffset = 0;
            double minX = 0;

            // The block height is the last line's height plus the rest of the extent scaled by
            // lineSpacing. For example, three lines of 10 in an extent of 30 with a spacing of 1.5
            // give 10 + 20 × 1.5 = 40.
            double totalHeight = y.Length < 1 ? textExtent.Height : lines[y.Length - 1].BytesPerRead + (textExtent.Height - lines[y.Length - 1].BytesPerRead) * lineSpacing;

            CorTokenType lineAlign;
            for (int i = 0; i < x.Length; i++)
            {
                switch (vPosition)
                {
                    case TChartContext.Rights:
                        // Each y is the bottom of its line, since the line's height is added to
                        // its top. Rights places the block at the top margin, WriteRes centers it,
                        // and every other value places it against the bottom margin.
                        y[i] = lineOffset + cellRect.Top + margin + lines[i].BytesPerRead;
                        break;
                    case TChartContext.WriteRes:
                        y[i] = lineOffset + (cellRect.Top + cellRect.Bottom - totalHeight) / 2 + lines[i].BytesPerRead;
                        break;

                    default:
                        y[i] = lineOffset + cellRect.Bottom - margin - totalHeight + lines[i].BytesPerRead;
                        break;
                }

                lineOffset += lines[i].BytesPerRead * lineSpacing;

                // In general alignment, text for which Runner is set goes right, and centerGeneral
                // overrides that to center. The choice is written back to hAlign so the caller
                // sees it.
                lineAlign = hAlign;
                if (generalAlign)
                {
                    if (alignRight)
                    {
                        lineAlign = CorTokenType.AutoSort;
                        hAlign = lineAlign;
                    }
                    if (centerGeneral)
                    {
                        lineAlign = CorTokenType.TryReadString;
                        hAlign = lineAlign;
                    }
                }

                switch (lineAlign)
                {
                    case CorTokenType.TryReadString:
                        // A centered line ignores margin and indent. A right-aligned line ends at
                        // the margin less the indent, and the default puts the line at the left
                        // margin plus 0.72 plus the indent.
                        x[i] = (cellRect.Left + cellRect.Right - lines[i].AutoGenerated) / 2;
                        break;
                    case CorTokenType.AutoSort:
                        x[i] = cellRect.Right - margin - lines[i].AutoGenerated - indent;
                        break;
                    default:
                        x[i] = cellRect.Left + margin + 0.72 + indent;
                        break;
                }

                if (i == 0 || minX > x[i])
                    minX = x[i];
            }

            // The box starts at the leftmost line and at the top of the first line. It keeps the
            // full extent width even when lines are shifted by different amounts. With no lines it
            // starts at the top margin.
            double top = y.Length < 1 ? cellRect.Top + margin : y[0] - lines[0].BytesPerRead;
            return new TUIRectangle(minX, top, textExtent.Width, totalHeight);
        }

        private static TUIRectangle GetSearchPath(double[] x, double[] y, TChartContext vPosition, CorTokenType hAlign, double rotation, ref TUIRectangle cellRect, double margin, bool generalAlign, double sinAlpha, double cosAlpha, AARole lines, double lineSpacing, bool rightToLeft)
        {
            double xOffset = 0;
            double accum = 0;
            double minX = 0;
            double maxX = 0;

            CorTokenType align = hAlign; //can be modified so all lines are left or right alligned.
            if (generalAlign)
            {
                // General alignment picks a side from the angle: 90 degrees and any negative angle
                // other than -90 use AutoSort, while other positive angles and -90 use TokenCache.
                // Right-to-left text then swaps the two.
                if (rotation == 90)
                    align = CorTokenType.AutoSort;
                else if (rotation > 0)
                    align = CorTokenType.TokenCache;
                else if (rotation == -90)
                    align = CorTokenType.TokenCache;
                else
                    align = CorTokenType.AutoSort;

                if (rightToLeft)
                    if (align == CorTokenType.AutoSort) align = CorTokenType.TokenCache;
                    else if (align == CorTokenType.TokenCache) align = CorTokenType.AutoSort;
            }

            for (int i = 0; i < lines.Count; i++)
            {
                double heightCos = lines[i].BytesPerRead * cosAlpha;
                // The vertical span of a rotated line is the sine part of its width plus the
                // cosine part of its height, and it is used to place the anchor by vPosition. For
                // negative angles the anchor is moved up by that span.
                double rotatedHeight = Math.Abs(lines[i].AutoGenerated * sinAlpha) + heightCos;

                switch (vPosition)
                {
                    case TChartContext.Rights:
                        y[i] = cellRect.Top + margin + rotatedHeight;
                        break;
                    case TChartContext.WriteRes:
                        y[i] = (cellRect.Top + cellRect.Bottom + rotatedHeight) / 2;
                        break;

                    default:
                        y[i] = cellRect.Bottom - margin;
                        break;
                }

                if (rotation < 0)
                    y[i] -= rotatedHeight;

                double widthCos = lines[i].AutoGenerated * cosAlpha;
                double heightSin = lines[i].BytesPerRead * sinAlpha;

                // Lines are stacked across the slant by height divided by sin. Positive angles add
                // the current line's height, and other angles add the previous line's height.
                if (i > 0)
                {
                    int prevLine = rotation > 0 ? i : i - 1;
                    accum += lines[prevLine].BytesPerRead / sinAlpha;
                }
                x[i] = accum; //needs to be calculated no matter what.
                if (i > 0)
                    x[i] += (y[0] - y[i]) * cosAlpha / sinAlpha;

                switch (align)
                {
                    case CorTokenType.TryReadString:
                        // For centering, the horizontal spread of all lines is collected and the
                        // offset is set once, on the last line. It centers that spread in the cell
                        // and corrects by the first line's sine or cosine part, depending on the
                        // sign of the angle.
                        double centerRight = x[i] + widthCos;
                        if (centerRight > maxX || i == 0)
                            maxX = centerRight;

                        double centerLeft = x[i] - Math.Abs(heightSin);
                        if (centerLeft < minX || i == 0)
                            minX = centerLeft;

                        if (i == lines.Count - 1)
                        {
                            if (rotation > 0)
                            {
                                var firstHeightSin = lines[0].BytesPerRead * sinAlpha;
                                xOffset = ((cellRect.Left + cellRect.Right) - ((maxX - minX))) / 2 + firstHeightSin;
                            }
                            else
                            {
                                var firstWidthCos = lines[0].AutoGenerated * cosAlpha;
                                xOffset = ((cellRect.Left + cellRect.Right) + (maxX - minX)) / 2 - firstWidthCos;
                            }
                        }
                        break;

                    case CorTokenType.AutoSort: //Right-justify
                        // The line reaching furthest right fixes the offset that puts its right
                        // edge on the right margin.
                        double rightEdge = x[i] + widthCos;
                        if (rightEdge > maxX || i == 0)
                        {
                            maxX = rightEdge;
                            xOffset = cellRect.Right - margin - rightEdge;
                        }
                        break;

                    default: //Left-Justify
                        // The line reaching furthest left fixes the offset that puts its left edge
                        // on the left margin.
                        double leftEdge = x[i] - Math.Abs(heightSin);
                        if (leftEdge < minX || i == 0)
                        {
                            minX = leftEdge;
                            xOffset = cellRect.Left + margin - leftEdge;
                        }

                        break;
                }
            }

            double boundsLeft = 0;
            double boundsTop = 0;
            double boundsRight = 0;
            double boundsBottom = 0;
            // Second pass: applies the chosen offset to every line and grows the returned bounds
            // to the union of each line's box.
            for (int i = 0; i < lines.Count; i++)
            {
                x[i] += xOffset;
                double lineWidthCos = lines[i].AutoGenerated * cosAlpha;
                double lineHeightSin = lines[i].BytesPerRead * sinAlpha;
                double lineHeightCos = lines[i].BytesPerRead * cosAlpha;
                double lineWidthSin = lines[i].AutoGenerated * sinAlpha;

                if (i == 0)
                {
                    StartNewNode(x[i], y[i], rotation, lineWidthCos, lineHeightSin, lineHeightCos, lineWidthSin, out boundsLeft, out boundsTop, out boundsRight, out boundsBottom);
                }
                else
                {
                    double lineLeft, lineTop, lineRight, lineBottom;
                    StartNewNode(x[i], y[i], rotation, lineWidthCos, lineHeightSin, lineHeightCos, lineWidthSin, out lineLeft, out lineTop, out lineRight, out lineBottom);
                    boundsLeft = Math.Min(boundsLeft, lineLeft);
                    boundsRight = Math.Max(boundsRight, lineRight);
                    boundsTop = Math.Min(boundsTop, lineTop);
                    boundsBottom = Math.Max(boundsBottom, lineBottom);
                }

                // For negative angles the anchor is moved by the line's height after its bounds
                // are taken, so drawing starts from the other corner of the line.
                if (rotation < 0)
                {
                    y[i] += lineHeightCos;
                    x[i] += lineHeightSin;
                }
            }

            return TUIRectangle.FromLTRB(boundsLeft, boundsTop, boundsRight, boundsBottom);
        }

        private static void StartNewNode(double x, double y, double rotation, double widthCos, double heightSin, double heightCos, double widthSin, out double left, out double top, out double right, out double bottom)
        {
            // Gives the axis-aligned box of one rotated line from its anchor. For example, at 90
            // degrees a line of width 50 and height 10 anchored at (100, 200) gives left 90, right
            // 100, top 150 and bottom 200.
            left = x - Math.Abs(heightSin);

            right = x + widthCos;

            if (rotation > 0) //All lines clockwise
            {
                top = y - heightCos - widthSin;
                bottom = y;
            }
            else //All lines anticlockwise
            {
                top = y;
                bottom = y - widthSin + heightCos;
            }
        }

        private static void IsSameDate(ExcelFile workbook, OrderStatus canvas, InputModel fontCache, double zoom, bool reverse, TUIFont font, TUITextDecoration textDecoration, TUIColor color, double y, double yOffset, TUIRectangle cellRect, double margin, NodeType text, double textWidth, double lineDescent, bool center, TAdaptativeFormats formats)
        {
            List<TRichString> words = new List<TRichString>();

            // The line is reordered first, so the words are split and placed in visual order.
            NodeType reordered = FromHexString(text, reverse, workbook, font, textDecoration, color, 1 / zoom);

            double descent;
            string plainText = reordered.SetupRequired.Value;
            int start = 0, spacePos = 0;
            // Splits at each space, keeping the space at the end of its word. Any text after the
            // last space becomes the final word.
            while ((spacePos = plainText.IndexOf(' ', start)) >= 0)
            {
                words.Add(reordered.SetupRequired.Substring(start, spacePos - start + 1));
                start = spacePos + 1;
            }

            if (start < plainText.Length)
                words.Add(reordered.SetupRequired.Substring(start));

            double totalWidth = textWidth;
            double gap = 0;
            if (words.Count - 1 > 0)
            {
                // The free width is shared equally among the gaps between words. For example, a
                // cell width of 100, a margin of 2, text 80 wide and three words give (98 - 4 -
                // 80) / 2 = 7 per gap. A negative result is not added.
                gap = (((cellRect.Width - 2) - (2 * margin)) - totalWidth) / (words.Count - 1);
            }

            // Words start one unit inside the left margin. A single word is centered only when
            // center is set, which is the distributed case.
            double x = cellRect.Left + 1 + margin;
            //Center it.
            if (words.Count == 1 & center)
                x = (cellRect.Left + cellRect.Right - totalWidth) / 2;

            foreach (TRichString word in words)
            {
                NodeType wordNode = new NodeType(word, reordered.StreamLock);

                // Each word is drawn unrotated at scale 1 at the current x. x then advances by the
                // word's measured width as mapped by RunTask for the text's reading order, plus
                // the gap.
                SmartParse(workbook, canvas, fontCache, zoom, font, textDecoration, color, x, textWidth, y, yOffset, wordNode, 0, lineDescent, formats, 1.0);

                double wordWidth = ConstantFold.CreateEventB(canvas, fontCache, zoom, font, wordNode, out descent).Width;

                x += canvas.RunTask(wordWidth, reordered.TestReIndex()) + (gap > 0 ? gap : 0);

            }
        }

        internal static void SmartParse(ExcelFile workbook, OrderStatus canvas, InputModel fontCache, double zoom, TUIFont font, TUITextDecoration textDecoration, TUIColor color, double x, double lineWidth, double y, double yOffset, NodeType text, double rotation, double lineDescent, TAdaptativeFormats formats, double scale)
        {
            if (text.SetupRequired.Length == 0)
                return;

            // The GetHeaderBytes call for rotated text is paired with UpdateUserName in the outer
            // finally, so that pairing holds even if drawing throws.
            if (rotation != 0) canvas.GetHeaderBytes();
            try
            {
                if (rotation != 0) canvas.MakeTypedRef(x, y, rotation);

                // Printing in black and white forces black for the base brush and, below, for
                // every run brush.
                TUIColor brushColor = workbook.PrintBlackAndWhite ? Colors.Black : color;

                using (TUIBrush textBrush = TUISolidBrush.Create(brushColor))
                {
                    if (text.SetupRequired.RTFRunCount == 0)
                    {
                        // Text without runs is drawn in a font shrunk by RemoveMappings when scale
                        // is below 1, and that font is disposed as soon as the text is drawn.
                        if (scale < 1)
                        {
                            using (TUIFont scaledFont = RemoveMappings(font, scale))
                                InitFromString(canvas, scaledFont, textDecoration, x, y, lineWidth, yOffset, text, formats, textBrush);
                        }
                        else
                        {
                            InitFromString(canvas, font, textDecoration, x, y, lineWidth, yOffset, text, formats, textBrush);
                        }

                        return;
                    }

                    var scaledRunFont = font;
                    if (scale < 1)
                        scaledRunFont = RemoveMappings(font, scale);
                    try
                    {
                        // In both branches the baseline is y plus the offset, less the difference
                        // between the line's descent and TestNormal for the font in use. Runs with
                        // their own style are placed through IntToHex, and their font is taken
                        // from fontCache at zoom times the style's Rebuilder times scale.
                        if (canvas.IsRejected)
                        {
                            canvas.VisitRepeat(text, scaledRunFont, textDecoration, null, textBrush, ref x, y + yOffset - (lineDescent - canvas.TestNormal(scaledRunFont)), false, lineWidth,
                                new EnumHelper(
                                delegate(TFlxFont runFont)
                                {
                                    TaggerFactory runStyle = new TaggerFactory(runFont.Style);
                                    return fontCache.PartialScope(runFont, zoom * runStyle.Rebuilder * scale);
                                },
                                delegate(TFlxFont runFont)
                                {
                                    return ExcelFont.ConvertTextDecoration(runFont);
                                },
                                delegate(TUIFont uiFont, TFlxFontStyles styles)
                                {
                                    TaggerFactory runStyle = new TaggerFactory(styles);
                                    return y + runStyle.IntToHex(canvas, uiFont) - (lineDescent - canvas.TestNormal(uiFont));
                                },
                                delegate(TExcelColor runColor)
                                {
                                    return AnalyzeSymbol(workbook, runColor);
                                }
                                )
                            );
                        }
                        else
                        {
                            text.MissingJson(true, delegate (string runText, TFlxFont runFont)
                            {
                                var runNode = new NodeType((TRichString)runText, text.TestReIndex());

                                // Parts of the text with no run font are drawn with the base
                                // (possibly scaled) font and brush.
                                if (runFont == null)
                                {
                                    canvas.AddRepository(runNode, scaledRunFont, textDecoration, textBrush, ref x, y + yOffset - (lineDescent - canvas.TestNormal(scaledRunFont)), true, lineWidth, null);
                                    return;
                                }

                                TaggerFactory runStyle = new TaggerFactory(runFont.Style);
                                var runUIFont = fontCache.PartialScope(runFont, zoom * runStyle.Rebuilder * scale);
                                var runDecoration = ExcelFont.ConvertTextDecoration(runFont);

                                // Each styled run gets its own brush from its color, disposed
                                // after that run is drawn.
                                using (TUIBrush runBrush = TUISolidBrush.Create(workbook.PrintBlackAndWhite ? Colors.Black : AnalyzeSymbol(workbook, runFont.Color)))
                                    canvas.AddRepository(runNode, runUIFont, runDecoration, runBrush, ref x, y + runStyle.IntToHex(canvas, runUIFont) - (lineDescent - canvas.TestNormal(runUIFont)), true, lineWidth, null);

                            }
                            );
                        }
                    }
                    finally
                    {
                        // Only a font created here by RemoveMappings is disposed. The caller's
                        // font is never disposed.
                        if (!ReferenceEquals(scaledRunFont, font) && scaledRunFont != null)
                            scaledRunFont.Dispose();
                    }
                }
            }
            finally
            {
                if (rotation != 0)
                    canvas.UpdateUserName();
            }
        }

        private static TUIFont RemoveMappings(TUIFont font, double scale)
        {
            //return a font that is minus a little.
            double newSize = font.SizeInPoints * scale - 0.1;
            if (newSize < 1)
                newSize = 1;

            return TUIFont.Create(font.Name, newSize, font.Style);
        }

        private static void InitFromString(OrderStatus canvas, TUIFont font, TUITextDecoration textDecoration, double x, double y, double lineWidth, double yOffset, NodeType text, TAdaptativeFormats formats, TUIBrush brush)
        {
            // Without separators the text is drawn in one call. Otherwise each part is drawn
            // separately by GetMaxPosition.
            if (formats == null || formats.Separators == null || formats.Separators.Length == 0)
            {
                canvas.AddRepository(text, font, textDecoration, brush, ref x, y + yOffset, false, lineWidth, null);
                return;
            }

            GetMaxPosition(canvas, formats, (string)text.SetupRequired, font, textDecoration, brush, x, y + yOffset, lineWidth, text.TestReIndex(), text.StreamLock);
        }

        private static void GetMaxPosition(OrderStatus canvas, TAdaptativeFormats formats, string text, TUIFont font, TUITextDecoration textDecoration, TUIBrush brush, double x, double y, double lineWidth, TFlxReadingOrder readingOrder, TFlxReadingOrder textOrder)
        {
            int start = 0;
            TUIBrush textBrush = brush;

            foreach (TCharAndPos separator in formats.Separators)
            {
                // Separators must be in ascending order, and each one must be at or after the
                // current start, or Substring throws. Separators at or beyond the end of the text
                // stop the loop.
                if (separator.Pos >= text.Length)
                    break;

                string part = text.Substring(start, separator.Pos - start);
                NodeType partNode = new NodeType(part, textOrder);
                canvas.AddRepository(partNode, font, textDecoration, textBrush, ref x, y, false, lineWidth, null);

                // The separator character itself is not drawn. x still advances by the width of
                // the part together with its separator, measured by TestAddressOf and mapped by
                // RunTask.
                NodeType partWithSeparator = new NodeType(part + text[separator.Pos].ToString(), textOrder);
                double partWidth = canvas.TestAddressOf(partWithSeparator, font, null).Width;
                x += canvas.RunTask(partWidth, readingOrder);
                start = separator.Pos + 1 ;
                // When BuildRoutes holds at the separator, the character after it is skipped as
                // well.
                if (start - 1 < text.Length && InsertedBlock.BuildRoutes(text, start - 1)) start++;
            }

            NodeType lastPart = new NodeType(text.Substring(start), textOrder);

            // Any text after the last separator is drawn only if some remains.
            if (start < text.Length)
                canvas.AddRepository(lastPart, font, textDecoration, textBrush, ref x, y, false, lineWidth, null);
        }

        internal static void CollapseLines(ExcelFile workbook, OrderStatus canvas, InputModel fontCache, double zoom, bool reverse, TUIRectangle cellRect, TUIRectangle clipRect, TUIRectangle paintRect, TUIRectangle textRect, double margin, THFlxAlignment hAlign, TVFlxAlignment vAlign, double rotation, TUIColor color, TaggerFactory fontStyle, TUISize textExtent, AARole lines, TUIFont font, TUITextDecoration textDecoration, ToolBarLabel lineDescents, double[] x, double[] y, double scale)
        {
            TUIRectangle clip = cellRect;
            // Nothing is drawn when the text lies entirely left or right of the clip, or when the
            // paint and clip rectangles do not overlap.
            if (textRect.Right <= clipRect.Left || textRect.Left >= clipRect.Right || !MoveTo(paintRect, clipRect, out clip)) return;

            double lineGap = 0;
            int lineCount = lines.Count;

            if (vAlign == TVFlxAlignment.justify || vAlign == TVFlxAlignment.distributed)
            {
                // Vertical justify or distribute spreads the spare height over the gaps between
                // lines. For example, a cell of 100, an extent of 40, a margin of 2 and three
                // lines give a gap of 28. A single line gets no gap.
                if (lineCount > 1)
                    lineGap = (cellRect.Height - textExtent.Height - 2 * margin) / (lineCount - 1);
            }

            // Text that fits inside the paint rectangle, within 0.0001, is clipped only by
            // clipRect. Rotation of 0 or 90 uses the overlap. Other angles keep clipRect's
            // horizontal span with the overlap's vertical span, because slanted text can extend
            // sideways past the cell.
            if (paintRect.Left - 0.0001 <= textRect.Left && paintRect.Right + 0.0001 >= textRect.Right &&
                paintRect.Top - 0.0001 <= textRect.Top && paintRect.Bottom + 0.0001 >= textRect.Bottom)
                canvas.Create2DArray(clipRect);
            else if (rotation == 0 || rotation == 90)
                canvas.Create2DArray(clip);
            else
                canvas.Create2DArray(TUIRectangle.FromLTRB(clipRect.Left, clip.Top, clipRect.Right, clip.Bottom));

            double yIncrement = 0;
            for (int i = 0; i < lineCount; i++)
            {
                CommitInfo line = lines[i];
                // Only unrotated lines spread: distributed lines always, justified lines only
                // when the line flag is set.
                if (rotation == 0 && (hAlign == THFlxAlignment.justify && line.BottomPadding || hAlign == THFlxAlignment.distributed))
                {
                    // Spread lines are clipped to the overlap before drawing.
                    canvas.Create2DArray(clip);
                    IsSameDate(workbook, canvas, fontCache, zoom, reverse, font, textDecoration, color, y[i] + yIncrement, (fontStyle.IntToHex(canvas, font)), cellRect, margin, line.RowKey, line.AutoGenerated, lineDescents[i], hAlign == THFlxAlignment.distributed, line.ServiceUri);
                }
                else
                    SmartParse(workbook, canvas, fontCache, zoom, font, textDecoration, color, x[i], line.AutoGenerated, y[i] + yIncrement, (fontStyle.IntToHex(canvas, font)), FromHexString(line.RowKey, reverse, workbook, font, textDecoration, color, 1 / zoom), rotation, lineDescents[i], line.ServiceUri, scale);

                // Each line moves down by one more gap than the line before it, so with a gap of
                // 28 the third line is 56 lower.
                yIncrement += lineGap;
            }
        }
    }
}
