/*
 * Lays out and draws the text of a spreadsheet cell. ResolveType splits the text into lines and
 * measures them, and can repeat a fill character so a line stretches to the available width.
 * SerializeXNode then turns those measurements into one x and one y per line, plus a bounding
 * rectangle, for flat or rotated text. ParseRuntime sets the clip and draws each line, either
 * whole through ToBigInt or word by word through DrawJustifiedLine, reordering bidirectional text
 * with FindAllUsers just before drawing. The lines list, the xPos/yPos arrays and the line
 * descents are all read by the same index, so they must describe the same lines.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Runtime.CompilerServices;

namespace FlexCel.Render
{
    internal static class Output1
	{
        #region Private Methods

        /// <summary>
        /// The overlap takes the larger left and top and the smaller right and bottom, e.g.
        /// (0,0,10,10) and (5,5,20,20) give (5,5,10,10) and true. It returns false when the overlap
        /// is 0.001 wide or high or less, which covers touching or disjoint rectangles; result is
        /// assigned either way and may then be inverted.
        /// </summary>
        private static bool IntersectRect(TUIRectangle rect1, TUIRectangle rect2, out TUIRectangle result)
        {
            result = TUIRectangle.FromLTRB(Math.Max(rect1.Left, rect2.Left), Math.Max(rect1.Top, rect2.Top), Math.Min(rect1.Right, rect2.Right), Math.Min(rect1.Bottom, rect2.Bottom));
            return result.Left < result.Right - 0.001 && result.Top < result.Bottom - 0.001;
        }

        private static TUIColor GetColor(ExcelFile workbook, TExcelColor color)
        {
            return color.ToColor(workbook, Colors.Black);
		}

        /// <summary>
        /// Returns the same instance when apply is false, the text is null or shorter than two
        /// characters, or DeleteFromSEL leaves the string unchanged. Otherwise the new TRichString
        /// is built from the string alone, so no formatting runs carry over.
        /// </summary>
        internal static TRichString QueueTraffic(TRichString text, bool apply, TFlxReadingOrder readingOrder, PlainScript script)
        {
            if (!apply || text == null || text.Length < 2) return text;
            string result = script.DeleteFromSEL(text.Value);
            return string.Equals(text.Value, result, StringComparison.Ordinal) ? text : new TRichString(result);
		}

        /// <summary>
        /// Only acts when reverse is true and the text has at least two characters. SampleJob gives
        /// a map from visual position to source index, plus per-character levels. Each visual
        /// character copies its source character, passed through RestResponse.CreateUrl with a
        /// mirroring flag, and the font runs are rebuilt for the new order.
        /// </summary>
        internal static TTextAndUnicodeInfo FindAllUsers(TTextAndUnicodeInfo text, bool reverse, ExcelFile workbook, TUIFont font, TUITextDecoration decoration, TUIColor color, double scale)
		{
            if (!reverse || text == null || text.Text == null || text.Length < 2) return text;

            // -1 also remains for any reading order the switch does not list.
            sbyte behaviour = -1;
		    switch (text.DefinedReadingOrder())
            {
                case TFlxReadingOrder.Context:
                    behaviour = -1;
                    break;
                case TFlxReadingOrder.LeftToRight:
                    behaviour = 0;
                    break;
                case TFlxReadingOrder.RightToLeft:
                    behaviour = 1;
                    break;
            }

		    SampleJob bdi = new SampleJob(text.Text.Value, behaviour);
            // A one-element array holding the text length is passed in; the returned revMap is
            // read as visual position to source index, e.g. {2,1,0} puts source character 2 first.
            int[] indexMap = new int[]{text.Length}; 
            int[] revMap = bdi.EnterWriteLock(indexMap);
            // Read by source index, as the level handed to NeedsMirroring.
            sbyte[] clusterMask = bdi.Primary;

            // An identity map means nothing moves, so the original text, with its runs, is
            // returned without copying.
            bool same = true;
            for (int i = 0; i < revMap.Length; i++)
            {
                if (revMap[i] != i)
                {
                    same = false;
                    break;
                }
            }
            if (same) return text;

            char[] directionalText = new char[revMap.Length];
            List<TRTFRun> rtr = new List<TRTFRun>();

            // lastff is the font of the last run emitted, so consecutive characters with the same
            // font share one run.
            int lastff = -1;
            int oldcount = text.Text.RTFRunCount;
            for (int i = 0; i < directionalText.Length; i++)
            {
                directionalText[i] = (char)RestResponse.CreateUrl(text.Text[revMap[i]], NeedsMirroring(clusterMask[revMap[i]]));
				int ff = text.Text.GetFontForChar(revMap[i]);
				// A character with no run gets a font built from the passed font, color,
				// decoration and scale. At position 0 nothing is added, so that character keeps
				// the string's default font.
				if (ff == -1 && i > 0)
                {
                    int newff = AddFont(workbook, font, color, decoration, scale);
                    if (lastff != newff)
                    {
                        if (newff >= 0) rtr.Add(new TRTFRun(i, newff));
                        lastff = newff;
                    }
                }
                // ff is a run index, checked against the run count before its font index is read.
                if (ff >= 0 && ff < oldcount)
                {
                    int curff = text.Text.RTFRun(ff).FontIndex;
                    if (lastff != curff)
                    {
                        if (curff >= 0) rtr.Add(new TRTFRun(i, curff));
                        lastff = curff;
                    }
                }
            }
            // The reordered text keeps the context reading order of the input.
            return new TTextAndUnicodeInfo(new TRichString(new string(directionalText), rtr, workbook), text.ContextReadingOrder);
		}

        /// <summary>
        /// Levels 3 to 6 inclusive mark a character for mirroring; all others do not.
        /// </summary>
        private static bool NeedsMirroring(sbyte level)
        {
            return level >= 3 && level <= 6;
        }

        /// <summary>
        /// Registers the built font with the workbook and returns its index; FindAllUsers adds no
        /// run when the index is negative.
        /// </summary>
        private static int AddFont(ExcelFile workbook, TUIFont font, TUIColor color, TUITextDecoration decoration, double scale)
        {
            TFlxFont selFont = ExcelFont.CreateFont(font, color, decoration, scale);
            return workbook.AddFont(selFont);
        }

        /// <summary>
        /// Shifts the rectangle and every line position by the same dx, dy. The arrays are only
        /// shifted when both are present, and yPos must be at least as long as xPos.
        /// </summary>
        internal static void BuildRegex(ref TUIRectangle rect, double[] xPos, double[] yPos, double dx, double dy)
        {
            rect.Offset(dx, dy);

            if (xPos != null && yPos != null)
                for (int i = 0; i < xPos.Length; i++)
                {
                    xPos[i] += dx;
                    yPos[i] += dy;
                }
        }

        /// <summary>
        /// For flat text this is the cell width less both margins. For rotated text it is the line
        /// length that fits in the cell height: (height - 2*margin - lineHeight*cos) / |sin|.
        /// Example: height 100, margin 2, lineHeight 10 at 45 degrees gives (96 - 7.07) / 0.707 ≈
        /// 125.8. Only an exact 0 takes the first branch.
        /// </summary>
        private static double GetAvailableWidth(ref TUIRectangle cellRect, double margin, double rotation, double lineHeight)
        {
            if (rotation == 0) return cellRect.Right - cellRect.Left - 2 * margin;
            double s = Math.Sin(rotation * Math.PI / 180);
            double c = Math.Cos(rotation * Math.PI / 180);
            return (cellRect.Height - 2 * margin - lineHeight * c) / Math.Abs(s);
        }

        /// <summary>
        /// With wrapping or vertical text, the height of "M" stands in for a line height when
        /// computing the available length, and SetDropDups fills lines, textExtent and fitHeights.
        /// Otherwise the text is one line whose width and height are the measured extent. In lines,
        /// PInvokeMethod holds a line's width and SpecialName its height, as the alignment methods
        /// read them.
        /// </summary>
        internal static void ResolveType(IFlxGraphics canvas, InsertsEntity fontCache, double zoom, TUIRectangle cellRect, double margin, bool wrap, double rotation, bool vertical, TTextAndUnicodeInfo text, TUIFont font, TAdaptativeFormats adaptFormat, out TUISize textExtent, out ErrorType lines, out ScreenFunction fitHeights)
        {
            textExtent = new TUISize(0, 0);
            lines = new ErrorType();
            fitHeights = new ScreenFunction();
            double oh;
            if (wrap || vertical)
            {
                double dummy;
                double mh = AddressDetails.StartNewNode(canvas, fontCache, zoom, font, TTextAndUnicodeInfo.M, out dummy).Height;
                oh = GetAvailableWidth(ref cellRect, margin, rotation, mh);
                AddressDetails.SetDropDups(canvas, fontCache, zoom, text, font, oh, lines, out textExtent, vertical, fitHeights, adaptFormat);
            }
            else
            {
                lines.Add(new Service2(text, false, 0, 0, adaptFormat));
                double fitHeight = 0;
                textExtent = AddressDetails.StartNewNode(canvas, fontCache, zoom, font, text, out fitHeight);
                lines[0].PInvokeMethod = textExtent.Width;
                lines[0].SpecialName = textExtent.Height;
                oh = GetAvailableWidth(ref cellRect, margin, rotation, textExtent.Height);
                fitHeights.Add(fitHeight);
            }

            // With a wildcard position, a further 2*margin is taken off the available length
            // before the fill character is expanded. Vertical text is never expanded.
            if (adaptFormat != null)
            {
                if (adaptFormat.WildcardPos >= 0)
                {
                    oh -= 2 * margin;
                    if (!vertical) ExpandWildcards(canvas, fontCache, zoom, font, oh, lines, ref textExtent);
                }
            }
        }

        /// <summary>
        /// Returns without expanding as soon as a line before the wildcard line has no text or has
        /// rich-text runs. Only the first line carrying a wildcard position is expanded.
        /// </summary>
        private static void ExpandWildcards(IFlxGraphics canvas, InsertsEntity fontCache, double zoom, TUIFont font, double maxWidth, ErrorType lines, ref TUISize textExtent)
        {
            Service2 toFit = null;
            foreach (Service2 c in lines)
            {
                if (c.VimData == null || c.VimData.Text.RTFRunCount > 0) return;
                if (c.LogEnabled != null && c.LogEnabled.WildcardPos >= 0)
                {
                    toFit = c;
                    break;
                }
            }
            if (toFit == null) return;

            TestRawValues(canvas, fontCache, zoom, font, maxWidth, ref textExtent, toFit);
        }

        /// <summary>
        /// Repeats the character at WildcardPos for as long as the line stays narrower than
        /// maxWidth. The character is taken out first, then each pass measures the string, keeps it
        /// if it fits and inserts one more copy. Example: "1*" with pos 1, where three asterisks
        /// still fit: "1", "1*" and "1**" fit, "1***" does not, so the result is "1**".
        /// </summary>
        internal static void TestRawValues(IFlxGraphics canvas, InsertsEntity fontCache, double zoom, TUIFont font, double maxWidth, ref TUISize textExtent, Service2 line)
        {
            if (line == null || line.LogEnabled == null) return;

            int pos = line.LogEnabled.WildcardPos;
            if (pos < 0) return;

            string s = line.VimData.ToString();

            // When FakeProcessor.HttpUrl is true at pos, the next character goes with it and is
            // repeated as a two-character unit.
            string removedcount = string.Empty + s[pos];
            if (FakeProcessor.HttpUrl(s, pos) && pos + 1 < s.Length) removedcount += s[pos + 1];

			string ss = s;

            s = s.Remove(pos, removedcount.Length);

            // If even the string without the character is too wide, this shortened string is the
            // result, and the stored width rh stays unchanged.
            string doubledvalue = s;


            double rh = line.PInvokeMethod;
            double rWidth;

            int skipped = 0;

            // The loop ends at the first string that does not fit, or after at most 1001
            // measurements.
            do
            {
                double dummy;
                rWidth = AddressDetails.StartNewNode(canvas, fontCache, zoom, font, new TTextAndUnicodeInfo(new TRichString(s), line.VimData.ContextReadingOrder), out dummy).Width;
                if (rWidth < maxWidth)
                {
                    doubledvalue = s;
                    rh = rWidth;
                    s = s.Insert(pos, removedcount);
                }

                skipped++;
            } while (skipped <= 1000 & rWidth < maxWidth);

            line.VimData = new TTextAndUnicodeInfo(new TRichString(doubledvalue), line.VimData.ContextReadingOrder);

            // The format's later positions are shifted by the change in length: WithAttribute when
            // the text got shorter, GetForeignKey when it got longer, e.g. GetForeignKey(1, 1) in
            // the "1**" example.
            if (ss.Length > doubledvalue.Length) line.LogEnabled.WithAttribute(pos, ss.Length - doubledvalue.Length);
            if (ss.Length < doubledvalue.Length) line.LogEnabled.GetForeignKey(pos, doubledvalue.Length - ss.Length);
            line.PInvokeMethod = rh;

            // The overall extent only ever grows, up to the widest expanded line.
            if (textExtent.Width < rh) textExtent.Width = rh;
        }

        /// <summary>
        /// One x and one y is allocated per line. For justify or distributed vertical alignment the
        /// line spacing is forced to 1, since ParseRuntime spreads the spare height between lines
        /// itself.
        /// </summary>
        internal static TUIRectangle SerializeXNode(out double[] xPos, out double[] yPos, TTextAndUnicodeInfo text, Panorama vAlign, ref Analytics hAlign, double indent, double rotation, TUIRectangle cellRect, double margin, TUISize textExtent, bool generalAlign, bool centerGeneral, double sinAlpha, double cosAlpha, ErrorType lines, double lineSpacing, TVFlxAlignment vAlignment, bool swapAlign)
        {
            double space = (vAlignment == TVFlxAlignment.distributed || vAlignment == TVFlxAlignment.justify) ? 1 : lineSpacing;
            xPos = new double[lines.Count];
            yPos = new double[lines.Count];
            if (rotation == 0) 
				return AlignHorizontalText(xPos, yPos, vAlign, ref hAlign, indent, ref cellRect, margin, ref textExtent, generalAlign, centerGeneral, text.TextStartsRightToLeft, lines, space);
            else                   
				return AlignRotatedText(xPos, yPos, vAlign, hAlign, rotation, ref cellRect, margin, generalAlign, sinAlpha, cosAlpha, lines, space, swapAlign);
        }

        /// <summary>
        /// Each yPos is the bottom of its line: lastW, the running sum of earlier line heights
        /// times spacing, plus the line's own height, placed from the top, centre or bottom of the
        /// cell. General alignment becomes right for right-to-left text and centre when
        /// centerGeneral is set, and is written back through hAlign.
        /// </summary>
        private static TUIRectangle AlignHorizontalText(double[] xPos, double[] yPos, Panorama vAlign, ref Analytics hAlign, double indent, ref TUIRectangle cellRect, double margin, ref TUISize textExtent, bool generalAlign, bool centerGeneral, bool startsRtl, ErrorType lines, double lineSpacing)
        {
            double lastW = 0;
            double left = 0;
            double h = yPos.Length < 1 ? textExtent.Height : lines[yPos.Length - 1].SpecialName + (textExtent.Height - lines[yPos.Length - 1].SpecialName) * lineSpacing;
            for (int i = 0; i < xPos.Length; i++)
            {
                switch (vAlign)
                {
                    case Panorama.SkillConfig:
                        yPos[i] = lastW + cellRect.Top + margin + lines[i].SpecialName;
                        break;
                    case Panorama.BitwiseOr:
                        yPos[i] = lastW + (cellRect.Top + cellRect.Bottom - h) / 2 + lines[i].SpecialName;
                        break;
                    default:
                        yPos[i] = lastW + cellRect.Bottom - margin - h + lines[i].SpecialName;
                        break;
                }

                lastW += lines[i].SpecialName * lineSpacing;

                Analytics auto = hAlign;
                if (generalAlign)
                {
                    if (startsRtl)
                    {
                        auto = Analytics.CurveR;
                        hAlign = auto;
                    }
                    if (centerGeneral)
                    {
                        auto = Analytics.Register;
                        hAlign = auto;
                    }
                }
                switch (auto)
                {
                    case Analytics.Register:
                        xPos[i] = (cellRect.Left + cellRect.Right - lines[i].PInvokeMethod) / 2;
                        break;
                    case Analytics.CurveR:
                        xPos[i] = cellRect.Right - margin - lines[i].PInvokeMethod - indent;
                        break;
                    default:
                        // Left alignment adds the margin, a fixed 0.72 and the indent; right
                        // alignment subtracts margin and indent.
                        xPos[i] = cellRect.Left + margin + .72 + indent;
                        break;
                }
                if (i == 0 || left > xPos[i]) left = xPos[i];

            }
            // The rectangle starts at the leftmost line and the top of the first line, or at top
            // plus margin when there are no lines.
            return new TUIRectangle(left, yPos.Length < 1 ? cellRect.Top + margin : yPos[0] - lines[0].SpecialName, textExtent.Width, h);
        }

        /// <summary>
        /// Rotated text is placed in two passes. The first sets each line's y from the vertical
        /// alignment and the line's rotated height, then its x from the sum of the earlier line
        /// steps, and picks a horizontal offset. The second adds that offset and joins every line's
        /// bounds into the returned rectangle.
        /// </summary>
        private static TUIRectangle AlignRotatedText(double[] xPos, double[] yPos, Panorama vAlign, Analytics hAlign, double rotation, ref TUIRectangle cellRect, double margin, bool generalAlign, double sinAlpha, double cosAlpha, ErrorType lines, double lineSpacing, bool swapAlign)
        {
            Analytics auto = hAlign;

            // General alignment picks right at +90 and at negative angles other than -90, and the
            // other alignment at -90 and positive angles below 90; swapAlign exchanges the two.
            if (generalAlign)
            {
                if (rotation == 90) auto = Analytics.CurveR;
                else if (rotation > 0) auto = Analytics.TypeForwarders;
                else if (rotation == -90) auto = Analytics.TypeForwarders;
                else auto = Analytics.CurveR;

                if (swapAlign)
                {
                    if (auto == Analytics.CurveR) auto = Analytics.TypeForwarders;
                    else if (auto == Analytics.TypeForwarders) auto = Analytics.CurveR;
                }
            }

            double left = 0;
            double maxr = 0;
            double minl = 0;
            double w = 0;
            double maxright = 0;
            double minleft = 0;

			for (int i = 0; i < lines.Count; i++)
            {
                // w2 is the vertical span of the rotated line: its width times |sin| plus its
                // height times cos.
                double h = lines[i].SpecialName * cosAlpha;
                double w2 = Math.Abs(lines[i].PInvokeMethod * sinAlpha) + h;


				switch (vAlign)
                {
                    case Panorama.SkillConfig:
                        yPos[i] = cellRect.Top + margin +  w2;
                        break;
                    case Panorama.BitwiseOr:
                        yPos[i] = (cellRect.Top + cellRect.Bottom + w2) / 2;
                        break;
                    default:
                        yPos[i] = cellRect.Bottom - margin;
                        break;
                }
                if (rotation < 0) yPos[i] -= w2;

                double val = lines[i].PInvokeMethod * cosAlpha;
                double val2 = lines[i].SpecialName * sinAlpha;

                if (i > 0)
                {
                    // Each following line steps over by a height divided by sin, taken from the
                    // current line for positive angles and from the previous line otherwise.
                    int j = rotation > 0? i: i - 1;
                    double curw = lines[j].SpecialName / sinAlpha;
                    w += curw;
                }
                xPos[i] = w;

                // Lines whose y differs from the first line's are moved along the slant by the y
                // difference times cos/sin, so they stay in the same slanted column.
                if (i > 0) xPos[i] += (yPos[0] - yPos[i]) * cosAlpha / sinAlpha;

                switch (auto)
                {
                    case Analytics.Register:
                    {
                        double curr = xPos[i] + val;
                        if (curr > maxr || i == 0) maxr = curr;

                        double curl = xPos[i] - Math.Abs(val2);
                        if (curl < minl || i == 0) minl = curl;
                        // Centering waits for the last line, when the widest right edge and the
                        // smallest left edge of all lines are known, and centres that span in the
                        // cell.
                        if (i == lines.Count - 1)
                        {
                            if (rotation > 0)
                            {
                                double val3 = lines[0].SpecialName * sinAlpha;
                                left = (cellRect.Left + cellRect.Right - (maxr - minl)) / 2 + val3;

                            }
                            else
                            {
                                double val3 = lines[0].PInvokeMethod * cosAlpha;
                                left = (cellRect.Left + cellRect.Right + (maxr - minl)) / 2 - val3;
                            }
                        }
                        break;
                    }
                    case Analytics.CurveR:
                    {
                        double curr = xPos[i] + val;
                        // Right alignment follows the line reaching furthest right, placing its
                        // end at the cell's right edge minus the margin.
                        if (curr > maxright || i == 0)
                        {
                            maxright = curr;
                            left = cellRect.Right - margin - curr;
                        }
                        break;
                    }
                    default:
                    {
                        double curr = xPos[i] - Math.Abs(val2);
                        // The default follows the line reaching furthest left and places it at the
                        // cell's left edge plus the margin.
                        if (curr < minleft || i == 0)
                        {
                            minleft = curr;
                            left = cellRect.Left + margin - curr;
                        }
                        break;
                    }
                }
            }

            double min = 0;
            double max = 0;
            double minBroadcast = 0;
            double maxBroadcast = 0;
            for (int i = 0; i < lines.Count; i++)
            {
                xPos[i] += left;
                double val = lines[i].PInvokeMethod * cosAlpha;
                double val2 = lines[i].SpecialName * sinAlpha;

                double val4 = lines[i].SpecialName * cosAlpha;
                double val3 = lines[i].PInvokeMethod * sinAlpha;

                if (i == 0)
                {
                    GetLineBounds(xPos[i], yPos[i], rotation, val, val2, val4, val3, out min, out minBroadcast, out max, out maxBroadcast);
                }
                else
                {
                    double mini;
                    double minbr;
                    double maxi;
                    double maxbr;
                    GetLineBounds(xPos[i], yPos[i], rotation, val, val2, val4, val3, out mini, out minbr, out maxi, out maxbr);

                    min = Math.Min(min, mini);
                    max = Math.Max(max, maxi);

                    minBroadcast = Math.Min(minBroadcast, minbr);
                    maxBroadcast = Math.Max(maxBroadcast, maxbr);
                }

                // For negative angles the drawing origin of each line is moved by its height times
                // cos and times sin, after its bounds are taken.
                if (rotation < 0)
                {
                    yPos[i] += val4;
                    xPos[i] += val2;
                }
            }

            return TUIRectangle.FromLTRB(min, minBroadcast, max, maxBroadcast);
        }

        /// <summary>
        /// Horizontally a line spans from x minus |heightX| to x plus widthX. Vertically it lies
        /// above y for positive rotations and from y toward y - widthY + heightY otherwise.
        /// </summary>
        private static void GetLineBounds(double x, double y, double rotation, double widthX, double heightX, double heightY, double widthY, out double left, out double top, out double right, out double bottom)
        {
            left = x - Math.Abs(heightX);
            right = x + widthX;
            if (rotation > 0)
            {
                top = y - widthY - heightY;
                bottom = y;
            }
            else
            {
                top = y;
                bottom = y - widthY + heightY;
            }
        }

        /// <summary>
        /// The text is reordered, split after each space, and the spare width is shared evenly
        /// between the gaps. Example: cell width 100, margin 2, text width 60 and three pieces give
        /// (100 - 2 - 4 - 60) / 2 = 17 per gap. A negative share, when the text is wider than the
        /// cell, is ignored.
        /// </summary>
        private static void DrawJustifiedLine(ExcelFile workbook, IFlxGraphics canvas, InsertsEntity fontCache, double zoom, bool reverse, TUIFont font, TUITextDecoration decoration, TUIColor color, double y, double yOffset, TUIRectangle cellRect, double margin, TTextAndUnicodeInfo text, double textWidth, double lineDescent, bool distributed, TAdaptativeFormats adaptFormat)
        {
            List<TRichString> coll = new List<TRichString>();
            TTextAndUnicodeInfo tui = FindAllUsers(text, reverse, workbook, font, decoration, color, 1 / zoom);
            String s = tui.Text.Value;
            int j = 0;
            // Each piece runs up to and including its space; j then moves past that space.
            for (int i = 0; (i = s.IndexOf(' ', j)) >= 0; j = i + 1)
            {
                coll.Add(tui.Text.Substring(j, i - j + 1));
            }
            // Text after the last space, or the whole text when there is none, becomes the final
            // piece.
            if (j < s.Length) coll.Add(tui.Text.Substring(j));

            double dummy;
            double fitHeight = textWidth;
            double additionalspace = 0;
            if (coll.Count - 1 > 0) additionalspace = (cellRect.Width - 1 - 1 - 2 * margin - fitHeight) / (coll.Count - 1);
            double curleft = cellRect.Left + 1 + margin;
            // A single piece in distributed mode is centred instead of starting at the left.
            if (coll.Count == 1 & distributed) curleft = (cellRect.Left + cellRect.Right - fitHeight) / 2;

            for (int i = 0; i < coll.Count; i++)
            {
                TTextAndUnicodeInfo tui2 = new TTextAndUnicodeInfo(coll[i], tui.ContextReadingOrder);


                ToBigInt(workbook, canvas, fontCache, zoom,
                    font, decoration, color, curleft, textWidth, y, yOffset, tui2, 0, lineDescent, adaptFormat, 1);

                double w = AddressDetails.StartNewNode(canvas, fontCache, zoom, font, tui2, out dummy).Width;
                // The advance goes through canvas.IncX with the text's reading order before the
                // gap share is added.
                curleft += canvas.IncX(w, tui.DefinedReadingOrder());
                if (additionalspace > 0) curleft += additionalspace;
            }
        }

        /// <summary>
        /// Draws one line at (x, y); empty text draws nothing. For rotated text the transform is
        /// saved, rotated about (x, y) and reset in the finally block. When the workbook prints
        /// black and white, the brush is black whatever the color.
        /// </summary>
        internal static void ToBigInt(ExcelFile workbook, IFlxGraphics canvas, InsertsEntity fontCache, double zoom, TUIFont font, TUITextDecoration decoration, TUIColor color, double x, double textWidth, double y, double yOffset, TTextAndUnicodeInfo text, double rotation, double lineDescent, TAdaptativeFormats adaptFormat, double fontScale)
        {
            if (text.Text.Length == 0) return;

            if (rotation != 0) canvas.SaveTransform();
            try
            {
                if (rotation != 0) canvas.Rotate(x, y, rotation);
                using (TUIBrush selBrush = TUISolidBrush.Create(workbook.PrintBlackAndWhite ? Colors.Black : color))
                {
                    // Plain text uses one font; a scaled copy is only made, and disposed, when
                    // fontScale is below 1.
                    if (text.Text.RTFRunCount == 0)
                    {
                        if (fontScale < 1)
                        {
                            using (TUIFont proportionalFont = ScaleFont(font, fontScale))
                            {
                                DrawText(canvas, proportionalFont, decoration, x, y, textWidth, yOffset, text, adaptFormat, selBrush);
                            }
                        }
                        else
                        {
                            DrawText(canvas, font, decoration, x, y, textWidth, yOffset, text, adaptFormat, selBrush);
                        }
                    }
                    else
                    {
                        TUIFont runFont = font;
                        if (fontScale < 1)
                        {
                            runFont = ScaleFont(font, fontScale);
                        }
                        try
                        {
                            // A rich-text canvas gets callbacks for each run: a cached font sized
                            // by zoom, style factor and fontScale, its decoration, its y, and its
                            // resolved color. Otherwise a visitor walks the text through
                            // UnicodeBreak.
                            if (canvas.CanRenderRichText)
                            {
                                // y is moved down by yOffset and up by the line descent less this
                                // font's own descent.
                                canvas.DrawString(text, runFont, decoration, null,
                                    selBrush, ref x, y + yOffset - (lineDescent - canvas.FontDescent(runFont)), false, textWidth,
                                    new TUIInfo(delegate(TFlxFont f) { ConfigOption configs = new ConfigOption(f.Style); return fontCache.VisitNewLine(f, zoom * configs.Journal * fontScale);},
                                    delegate(TFlxFont f) { return ExcelFont.ConvertTextDecoration(f); },
                                    delegate(TUIFont f, TFlxFontStyles style) { ConfigOption configs = new ConfigOption(style); return y + configs.IsCompatible(canvas, f) - (lineDescent - canvas.FontDescent(f)); },
                                    delegate(TExcelColor c) { return GetColor(workbook, c);}));
                            }
                            else
                            {
                                Entity vis = new Attributable(workbook, canvas, fontCache, zoom, decoration,
                                    x, textWidth, y, yOffset, text, lineDescent, fontScale, runFont, selBrush, delegate(TExcelColor c) { return GetColor(workbook, c);});

                                text.UnicodeBreak(true, vis);
                            }
                        }
                        finally
                        {
                            // runFont differs from font only when ScaleFont made it, so only that
                            // copy is disposed.
                            if (runFont != font && runFont != null) runFont.Dispose();
                        }
                    }
                }
            }
            finally
            {
                if (rotation != 0) canvas.ResetTransform();
            }
        }

        /// <summary>
        /// The size is scaled and reduced by 0.1, with 1 point as the floor, e.g. 10 points at 0.5
        /// gives 4.9. The caller owns the new font.
        /// </summary>
        private static TUIFont ScaleFont(TUIFont font, double scale)
        {
            double size = font.SizeInPoints * scale - .1;
            if (size < 1) size = 1;
            return  TUIFont.Create(font.Name, size, font.Style);
        }

        /// <summary>
        /// Without separators the line is drawn in one call; otherwise it is drawn in pieces
        /// between separator positions.
        /// </summary>
        private static void DrawText(IFlxGraphics canvas, TUIFont font, TUITextDecoration decoration, double x, double y, double textWidth, double yOffset, TTextAndUnicodeInfo text, TAdaptativeFormats adaptFormat, TUIBrush brush)
        {
            if (adaptFormat == null || adaptFormat.Separators == null || adaptFormat.Separators.Length == 0)
                canvas.DrawString(text, font, decoration, brush, ref x, y + yOffset, false, textWidth);
            else
                DrawTextWithSeparators(canvas, adaptFormat, (string)text.Text, font, decoration, brush, x, y + yOffset, textWidth, text.DefinedReadingOrder(), text.ContextReadingOrder);
        }

        /// <summary>
        /// Separators must come in increasing position order. Each piece up to a separator is
        /// drawn, then x advances by the width of the piece plus the separator, but the separator
        /// itself is not drawn. Example: "1,234" with a separator at 1 draws "1", advances by the
        /// width of "1,", then draws "234".
        /// </summary>
        private static void DrawTextWithSeparators(IFlxGraphics canvas, TAdaptativeFormats adaptFormat, string text, TUIFont font, TUITextDecoration decoration, TUIBrush brush, double x, double y, double textWidth, TFlxReadingOrder definedOrder, TFlxReadingOrder contextOrder)
        {
            int k = 0;
            foreach (TCharAndPos it in adaptFormat.Separators)
            {
                // Separators at or past the end of the text end the loop.
                if (it.Pos >= (int)text.Length) break;
                string p = (string)text.Substring(k, it.Pos - k);
                TTextAndUnicodeInfo s = new TTextAndUnicodeInfo((TRichString)p, contextOrder);
                canvas.DrawString(s, font, decoration, brush, ref x, y, false, textWidth);
                
                TTextAndUnicodeInfo c = new TTextAndUnicodeInfo((TRichString)(p + text[it.Pos]), contextOrder);
                double w = canvas.MeasureString(c, font, null).Width;
                x += canvas.IncX(w, definedOrder);
                k = it.Pos + 1;
                // A separator for which FakeProcessor.HttpUrl is true counts as two characters, so
                // both are skipped.
                if (k - 1 < text.Length && FakeProcessor.HttpUrl(text, k - 1)) k++;
            }

            TTextAndUnicodeInfo tu = new TTextAndUnicodeInfo((TRichString)text.Substring(k), contextOrder);
            if (k < (int)text.Length) canvas.DrawString(tu, font, decoration, brush, ref x, y, false, textWidth);
        }


        /// <summary>
        /// Draws nothing unless the text overlaps the clip horizontally and the paint clip meets
        /// the clip. IntersectRect only runs when the first two tests pass, and selBounds then
        /// holds that intersection.
        /// </summary>
        internal static void ParseRuntime(ExcelFile workbook, IFlxGraphics canvas, InsertsEntity fontCache, double zoom, bool reverse, TUIRectangle cellRect, TUIRectangle clipRect, TUIRectangle paintClipRect, TUIRectangle textRect, double margin, THFlxAlignment hAlign, TVFlxAlignment vAlign, double rotation, TUIColor color, ConfigOption fontStyle, TUISize textExtent, ErrorType lines, TUIFont font, TUITextDecoration decoration, ScreenFunction lineDescents, double[] xPos, double[] yPos, double fontScale)
        {
            TUIRectangle selBounds = cellRect;
            if (textRect.Right > clipRect.Left && textRect.Left < clipRect.Right && IntersectRect(paintClipRect, clipRect, out selBounds))
            {
                double mh = 0;
                int realcount = lines.Count;
                // For justify or distributed vertical alignment the spare height is spread between
                // lines, e.g. cell 100, text 40, margin 2 and three lines give 28 per gap. A
                // single line gets none.
                if (vAlign == TVFlxAlignment.justify || vAlign == TVFlxAlignment.distributed) 
                    if (realcount > 1) mh = (cellRect.Height - textExtent.Height - 2*margin) / (realcount - 1);

                // If the paint clip holds the whole text rectangle (with a 0.0001 tolerance) the
                // clip rectangle is used. Otherwise flat and 90-degree text clip to the
                // intersection, and other angles keep the clip's width with the intersection's
                // height.
                if (paintClipRect.Left  - 0.0001 <= textRect.Left && paintClipRect.Right + 0.0001 >= textRect.Right &&
                    paintClipRect.Top - 0.0001 <= textRect.Top && paintClipRect.Bottom + 0.0001 >= textRect.Bottom)
                    canvas.SetClipReplace(clipRect);
                else
                {
                    if (rotation == 0 || rotation == 90) canvas.SetClipReplace(selBounds);
                    else canvas.SetClipReplace(TUIRectangle.FromLTRB(clipRect.Left, selBounds.Top, clipRect.Right, selBounds.Bottom));
                }

                double moveH = 0;
                for (int i = 0; i < realcount; i++)
                {
                    Service2 a = lines[i];
                    // Only unrotated text is spread word by word: distributed always, justify only
                    // on a line marked Indirect.
                    if (rotation == 0 && ((hAlign == THFlxAlignment.justify && a.Indirect) || hAlign == THFlxAlignment.distributed))
                    {

                        // Word-by-word lines always clip to the intersection.
                        canvas.SetClipReplace(selBounds);

                        DrawJustifiedLine(workbook, canvas, fontCache, zoom, reverse, font, decoration, color, yPos[i] + moveH, fontStyle.IsCompatible(canvas, font), cellRect, margin, a.VimData, a.PInvokeMethod, lineDescents[i], hAlign == THFlxAlignment.distributed, a.LogEnabled);
                    }
                    else
                    {
                        // Each line is drawn at its computed position plus the spread so far, with
                        // its own width, descent and format, and a yOffset that IsCompatible gives
                        // for the font.
                        ToBigInt(workbook, canvas, fontCache, zoom,
                            font, decoration, color, xPos[i],
                            a.PInvokeMethod, yPos[i] + moveH, fontStyle.IsCompatible(canvas, font),
                            FindAllUsers(a.VimData, reverse, workbook, font, decoration, color, 1 / zoom),
                            rotation, lineDescents[i], a.LogEnabled, fontScale);
                    }

                    // The offset grows by one gap per line, so line i moves down by i gaps.
                    moveH += mh;
                }
            }
        }



        #endregion //Private Methods
    }
}
