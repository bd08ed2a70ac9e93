/*
 * Static helpers that measure, position and draw the text of a cell, plain or rotated, with
 * optional character reordering, justification and fill-character expansion. TestInsert splits or
 * measures the text into a KeywordEntry of lines, filling each line's width (AuthRequest) and
 * height (CacheName), the overall size and a CapturedScope of per-line offsets. AddToTextView
 * turns those lines into x and y arrays and a bounding rectangle, through either a horizontal or a
 * rotated layout. RemoveTriggers can shift that result. OnInlineInt64 then takes the lines,
 * offsets and position arrays, sets the clip and draws each line through DrawJustifiedLine or
 * BlogCodeSample.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.Render
{
    internal static class XshdKeywords
    {
        /// <summary>
        /// Overlap is the larger left and top with the smaller right and bottom; true only when it
        /// is more than 0.001 wide and tall, so rectangles that share an edge, as [0,10] and
        /// [10,20], give false, though intersection is set either way.
        /// </summary>
        private static bool Intersect(TUIRectangle rect1, TUIRectangle rect2, out TUIRectangle intersection)
        {
            intersection = TUIRectangle.FromLTRB(
                Math.Max(rect1.Left, rect2.Left),
                Math.Max(rect1.Top, rect2.Top),
                Math.Min(rect1.Right, rect2.Right),
                Math.Min(rect1.Bottom, rect2.Bottom));
            return intersection.Left < intersection.Right - 0.001 && intersection.Top < intersection.Bottom - 0.001;
        }

        /// <summary>
        /// Resolves an Excel color against the workbook, passing Colors.Black as the second
        /// argument of ToColor.
        /// </summary>
        private static TUIColor ToUIColor(ExcelFile xls, TExcelColor c)
        {
            return c.ToColor(xls, Colors.Black);
        }


        /// <summary>
        /// Returns the input itself when disabled, null or shorter than two characters; otherwise
        /// runs converter.PullAll over the plain value.
        /// </summary>
        internal static TRichString AsInterfaces(TRichString text, bool enabled, TFlxReadingOrder readingOrder, MathUtils converter)
        {
            if (!enabled || text == null || text.Length < 2) return text;

            string val = converter.PullAll(text.Value);

            // An ordinal match keeps the original instance with its font runs; a changed value
            // comes back as a new TRichString with no runs, so rich formatting is lost.
            if (string.Equals(text.Value, val, StringComparison.Ordinal)) return text;
            return new TRichString(val);
        }

        /// <summary>
        /// Returns n untouched when useCache is false, n or its RetType is null, or AssertMessage
        /// is below 2; otherwise it rebuilds the text in the order given by the index map from
        /// UnixNewLine.RequestGC.
        /// </summary>
        internal static NumberExpr OnCaretEvent(NumberExpr n, bool useCache, ExcelFile xls, TUIFont font, TUITextDecoration decoration, TUIColor color, double fontScale)
        {
            if (!useCache || n == null || n.RetType == null || n.AssertMessage < 2) return n;
            sbyte desiredReadingOrder = -1;

            // Reading order maps to -1 for Context, 0 for LeftToRight and 1 for RightToLeft; any
            // other value keeps -1.
            TFlxReadingOrder order = n.ParseXml();
            switch (order)
            {
                case TFlxReadingOrder.Context:
                    desiredReadingOrder = -1;
                    break;
                case TFlxReadingOrder.LeftToRight:
                    desiredReadingOrder = 0;
                    break;
                case TFlxReadingOrder.RightToLeft:
                    desiredReadingOrder = 1;
                    break;
            }

            UnixNewLine bidi = new UnixNewLine(n.RetType.Value, desiredReadingOrder);
            int[] charReqIndex = new int[]{n.AssertMessage};
            // Each entry of the returned array is the source index of the character to place at
            // that output position; its length sets the length of the rebuilt string.
            int[] charBidiIndex = bidi.RequestGC(charReqIndex);

            // When every position maps to itself nothing moved, so n is returned and no fonts are
            // added to the workbook.
            bool ident = true;
            for (int i = 0; i < charBidiIndex.Length; i++)
                if (charBidiIndex[i] != i)
                {
                    ident = false;
                    break;
                }
            if (ident) return n;

            char[] chars = new char[charBidiIndex.Length];
            List<TRTFRun> runs = new List<TRTFRun>();

            // lastIndex holds the font of the run opened last, so a new TRFRun is added only when
            // the font changes between consecutive output characters.
            int lastIndex = -1;
            int runCount = n.RetType.RTFRunCount;
            for (int i = 0; i < chars.Length; i++)
            {
                chars[i] = n.RetType[charBidiIndex[i]];
                int fi = n.RetType.GetFontForChar(charBidiIndex[i]);
                // A character with no font of its own takes a font built from the given font,
                // color, decoration and scale, except at position 0; each such character calls
                // xls.AddFont through GetFontIndex.
                if (fi == -1 && i > 0)
                {
                    int rfi = GetFontIndex(xls, font, color, decoration, fontScale);
                    if (lastIndex != rfi)
                    {
                        if (rfi >= 0) runs.Add(new TRTFRun(i, rfi));
                        lastIndex = rfi;
                    }
                }

                // Only font numbers inside the run count are looked up; a negative FontIndex still
                // updates lastIndex but adds no run.
                if (fi >= 0 && fi < runCount)
                {
                    int rfi = n.RetType.RTFRun(fi).FontIndex;
                    if (lastIndex != rfi)
                    {
                        if (rfi >= 0) runs.Add(new TRTFRun(i, rfi));
                        lastIndex = rfi;
                    }
                }
            }
            // StateDisplay is carried over unchanged to the reordered expression.
            return new NumberExpr(new TRichString(new string(chars), runs, xls), n.StateDisplay);
        }

        /// <summary>
        /// Builds a TFlxFont from the UI font, color, decoration and size scale, registers it
        /// through xls.AddFont and returns the index AddFont gives back.
        /// </summary>
        private static int GetFontIndex(ExcelFile xls, TUIFont font, TUIColor foreColor, TUITextDecoration decoration, double sizeScale)
        {
            TFlxFont newFont = ExcelFont.CreateFont(font, foreColor, decoration, sizeScale);
            return xls.AddFont(newFont);
        }


        /// <summary>
        /// Moves the rectangle and every x and y entry by the same offsets; y must have at least as
        /// many entries as x.
        /// </summary>
        internal static void RemoveTriggers(ref TUIRectangle rect, double[] x, double[] y, double fixX, double fixY)
        {
            rect.Offset(fixX, fixY);
            for (int i = 0; i < x.Length; i++)
            {
                x[i] += fixX;
                y[i] += fixY;
            }
        }

        /// <summary>
        /// Unrotated, the length is the width less padding on both sides. Rotated, the height less
        /// both paddings and the line height's vertical share (textHeight times cos) is divided by
        /// |sin| to get the room along the slope; for example height 100, pad 2, textHeight 10 at
        /// 30 degrees gives (100 - 4 - 8.66) / 0.5 = 174.68.
        /// </summary>
        private static double GetMaxTextLength(ref TUIRectangle rect, double pad, double angle,
            double textHeight)
        {
            if (angle == 0)
                return rect.Right - rect.Left - 2 * pad; //maxTextLength

            double senv = Math.Sin(angle * Math.PI / 180);
            double cenv = Math.Cos(angle * Math.PI / 180);

            return (rect.Height - 2 * pad - textHeight * cenv) / Math.Abs(senv); //maxTextLength
        }

        /// <summary>
        /// All three outputs start fresh. With wrapping or line breaks, the line height measured
        /// from NumberExpr.VerArgs sets the limit and PersonOne.BuildModules fills lines, textSize
        /// and lineOffsets; otherwise the text becomes one line with its measured width and height
        /// and tlHeight as its only offset.
        /// </summary>
        internal static void TestInsert(LocalBinding canvas, Watcher fontCache, double dpix, TUIRectangle cellRect, double padding, bool wrapText, double angle, bool breakLines, NumberExpr text, TUIFont font, TAdaptativeFormats adaptativeFormats, out TUISize textSize, out KeywordEntry lines, out CapturedScope lineOffsets)
        {
            textSize = new TUISize(0, 0);
            lines = new KeywordEntry();
            lineOffsets = new CapturedScope();

            double maxTextHeight;
            if (wrapText || breakLines)
            {
                double maxLength;
                TUISize emptySize = PersonOne.SetupFixtures(canvas, fontCache, dpix, font, NumberExpr.VerArgs, out maxLength);

                maxTextHeight = GetMaxTextLength(ref cellRect,
                   padding, angle, emptySize.Height); //maxTextLength

                PersonOne.BuildModules(canvas, fontCache, dpix, text, font, maxTextHeight, lines, out textSize, breakLines, lineOffsets, adaptativeFormats);
            }
            else
            {
                lines.Add(new AllCommand(text, false, 0, 0, adaptativeFormats));
                double tlHeight = 0;
                textSize = PersonOne.SetupFixtures(canvas, fontCache, dpix, font, text, out tlHeight);
                lines[0].AuthRequest = textSize.Width;
                lines[0].CacheName = textSize.Height;

                maxTextHeight = GetMaxTextLength(ref cellRect, padding,
                    angle, textSize.Height); //maxTextLength

                lineOffsets.Add(tlHeight);
            }

            // With a fill position, the limit loses two more paddings on top of the two
            // GetMaxTextLength removed; fill expansion then runs only when breakLines is false.
            if (adaptativeFormats != null && adaptativeFormats.WildcardPos >= 0)
            {
                maxTextHeight -= 2 * padding;
                if (!breakLines)
                    FitAdaptativeLine(canvas, fontCache, dpix, font, maxTextHeight, lines, ref textSize);
            }
        }



        /// <summary>
        /// Walks the lines in order and leaves everything unchanged as soon as it meets a line with
        /// no AttributeRole or with rich runs; otherwise the first line whose UsingVariable has a
        /// WildcardPos of 0 or more is expanded by FromBase64.
        /// </summary>
        private static void FitAdaptativeLine(LocalBinding canvas, Watcher fontCache, double dpix, TUIFont font, double maxWidth, KeywordEntry lines, ref TUISize textSize)
        {
            AllCommand line = null;
            foreach (AllCommand command in lines)
            {
                if ((command.AttributeRole == null) || (command.AttributeRole.RetType.RTFRunCount > 0))
                    return;
                if ((command.UsingVariable != null) && (command.UsingVariable.WildcardPos >= 0))
                {
                    line = command;
                    break;
                }
            }
            if (line == null)
                return;

            FromBase64(canvas, fontCache, dpix, font, maxWidth, ref textSize, line);
        }

        /// <summary>
        /// Repeats the character at WildcardPos until one more copy would reach maxWidth. When
        /// OrderDTO.AddBlockMap is true at that position, the next character joins the fill unit.
        /// For example, with "ab*c", '*' at 2 and maxWidth 50: "abc" measures 30, "ab*c" 40,
        /// "ab**c" 52, so "ab*c" is kept.
        /// </summary>
        internal static void FromBase64(LocalBinding canvas, Watcher fontCache, double dpix,
            TUIFont font, double maxWidth, ref TUISize textSize,
            AllCommand line)
        {
            if (line == null || line.UsingVariable == null) return;

            int specialPos = line.UsingVariable.WildcardPos;
            if (specialPos < 0)
                return;
            string text = line.AttributeRole.ToString();
            string fillChars = string.Empty + text[specialPos];
            if (OrderDTO.AddBlockMap(text, specialPos))
            {
                if (specialPos + 1 < text.Length)
                    fillChars += text[specialPos + 1];
            }
            string originalText = text;

            // The search starts from zero copies; if even that does not fit, the fill is dropped
            // and AuthRequest keeps its old width.
            text = text.Remove(specialPos, fillChars.Length);
            string bestText = text;

            double textWidth;

            double bestWidth = line.AuthRequest;
            int iterations = 0;
            // Each pass measures plain text with no runs; at most 1001 measurements are made, so a
            // zero-width fill cannot loop forever.
            do
            {
                double tmpHeight;
                textWidth = PersonOne.SetupFixtures(canvas, fontCache, dpix, font, new NumberExpr(new TRichString(text), line.AttributeRole.StateDisplay), out tmpHeight).Width;
                if (textWidth < maxWidth)
                {
                    bestText = text;
                    bestWidth = textWidth;
                    text = text.Insert(specialPos, fillChars);
                }
                iterations++;
            } while (iterations <= 1000 && textWidth < maxWidth);

            line.AttributeRole = new NumberExpr(new TRichString(bestText),
                line.AttributeRole.StateDisplay);

            // The length change is passed to UsingVariable at specialPos through OutputNode for a
            // shorter text or FolderExists for a longer one, with the number of characters as the
            // count.
            if (originalText.Length > bestText.Length)
                line.UsingVariable.OutputNode(specialPos, originalText.Length - bestText.Length);
            if (originalText.Length < bestText.Length)
                line.UsingVariable.FolderExists(specialPos, bestText.Length - originalText.Length);
            // The line takes the best measured width, and the overall size only ever grows to
            // match it.
            line.AuthRequest = bestWidth;
            if (textSize.Width < bestWidth)
                textSize.Width = bestWidth;
        }

        internal static TUIRectangle AddToTextView(out double[] x, out double[] y, NumberExpr n, ScanMode vAlign,
                                       ref StubNode hAlign, double indent, double angle, TUIRectangle rect, double pad,
                                       TUISize textSize, bool generalAlign, bool forceCenter, double sinAngle,
                                       double cosAngle, KeywordEntry lines, double lineSpacing, TVFlxAlignment vAlignment, bool rightToLeft)
        {
            // For justify and distributed vertical alignment lines are stacked at factor 1, since
            // OnInlineInt64 adds the spare height between lines; otherwise lineSpacing scales each
            // line's advance.
            double numLevels = vAlignment == TVFlxAlignment.distributed || vAlignment == TVFlxAlignment.justify ? 1 : lineSpacing;

            x = new double[lines.Count];
            y = new double[lines.Count];

            // n.FilteredItems becomes the alignRight flag of the horizontal layout; rotated layout
            // does not use it.
            if (angle == 0)
                return CalcHorizontalPositions(x, y, vAlign, ref hAlign, indent, ref rect, pad, ref textSize,
                    generalAlign, forceCenter, n.FilteredItems, lines, numLevels);

            return CalcRotatedPositions(x, y, vAlign, hAlign, angle, ref rect, pad, generalAlign,
                sinAngle, cosAngle, lines, numLevels, rightToLeft);
        }



        /// <summary>
        /// y[i] is the running top plus the line's height, so each y sits at the bottom of its
        /// line. textHeight is the last line plus the rest scaled by numLevels: three 10-high lines
        /// at 1.5 give 10 + 20 × 1.5 = 40, and y becomes 10, 25 and 40 before the alignment shift.
        /// </summary>
        private static TUIRectangle CalcHorizontalPositions(double[] x, double[] y, ScanMode vAlign, ref StubNode hAlign, double indent,
                                   ref TUIRectangle rect, double pad,
                                   ref TUISize textSize, bool generalAlign, bool forceCenter,
                                   bool alignRight, KeywordEntry lines, double numLevels)
        {
            double top = 0;
            double finLeft = 0;
            double textHeight = y.Length < 1 ? textSize.Height : lines[y.Length - 1].CacheName +
                                                           (textSize.Height - lines[y.Length - 1].CacheName) * numLevels;

            for (int i = 0; i < x.Length; i++)
            {
                // ScanMode.Exists places the block from rect.Top + pad, InvocableOnly centers it
                // between top and bottom without padding, and any other value ends it at
                // rect.Bottom - pad.
                switch (vAlign)
                {
                    case ScanMode.Exists:
                        y[i] = (top + rect.Top + pad + lines[i].CacheName);
                        break;
                    case ScanMode.InvocableOnly:
                        y[i] = (top + (rect.Top + rect.Bottom - textHeight) / 2 + lines[i].CacheName);
                        break;
                    default:
                        y[i] = (top + (rect.Bottom - pad) - textHeight + lines[i].CacheName);
                        break;
                }

                top += lines[i].CacheName * numLevels;

                StubNode anchH = hAlign;
                // With general alignment, alignRight picks MethodDefOrRef and forceCenter then
                // overrides it with EntityId; the choice is written back to hAlign for the caller.
                if (generalAlign)
                {
                    if (alignRight)
                    {
                        anchH = StubNode.MethodDefOrRef;
                        hAlign = anchH;
                    }
                    if (forceCenter)
                    {
                        anchH = StubNode.EntityId;
                        hAlign = anchH;
                    }
                }

                // EntityId centers the line between the rectangle edges with no padding;
                // MethodDefOrRef ends it at rect.Right - pad - indent; anything else starts it at
                // rect.Left + pad + indent plus a fixed 0.72.
                if (anchH == StubNode.EntityId)
                {
                    x[i] = (rect.Left + rect.Right - lines[i].AuthRequest) / 2;
                }
                else if (anchH == StubNode.MethodDefOrRef)
                {
                    x[i] = rect.Right - pad - lines[i].AuthRequest - indent;
                }
                else
                {
                    x[i] = rect.Left + pad + 0.72 + indent;
                }

                if (i == 0 || finLeft > x[i])
                    finLeft = x[i];
            }
            // The result starts at the smallest x and at the first line's top, with textSize.Width
            // as its width; with no lines it is placed at rect.Top + pad.
            return new TUIRectangle(finLeft, y.Length < 1 ? rect.Top + pad : y[0] - lines[0].CacheName, textSize.Width, textHeight);
        }





        /// <summary>
        /// General alignment picks MethodDefOrRef for exactly 90 degrees or for negative angles
        /// other than -90, and InSendBytes otherwise; right-to-left swaps the two. The first loop
        /// finds each line's offsets and the shift left that anchors the block; the second applies
        /// it and gathers the bounding box.
        /// </summary>
        private static TUIRectangle CalcRotatedPositions(double[] x, double[] y,
            ScanMode vAlign, StubNode hAlign, double angle,
            ref TUIRectangle rect, double pad, bool generalAlign,
            double sinAngle, double cosAngle, KeywordEntry lines, double numLevelsScaled, bool rightToLeft)
        {
            StubNode anch1 = hAlign;

            if (generalAlign)
            {
                if (angle == 90)
                    anch1 = StubNode.MethodDefOrRef;
                else if (angle > 0) anch1 = StubNode.InSendBytes;
                else if (angle == -90) anch1 = StubNode.InSendBytes;
                else anch1 = StubNode.MethodDefOrRef;

                if (rightToLeft)
                {
                    if (anch1 == StubNode.MethodDefOrRef) anch1 = StubNode.InSendBytes;
                    else if (anch1 == StubNode.InSendBytes)anch1 = StubNode.MethodDefOrRef;
                }
            }

            double left = 0, minOffsetX = 0, offsetRight = 0, maxOffsetX = 0;
            for (int i = 0; i < lines.Count; i++)
            {
                double charWidth = lines[i].CacheName * cosAngle;
                // hw is a line's vertical extent: the rotated width |AuthRequest × sin| plus the
                // height times cos.
                double hw = Math.Abs(lines[i].AuthRequest * sinAngle) + charWidth;
                switch (vAlign)
                {
                    case ScanMode.Exists:
                        y[i] = rect.Top + pad + hw;
                        break;
                    case ScanMode.InvocableOnly:
                        y[i] = (rect.Top + rect.Bottom + hw) / 2;
                        break;
                    default:
                        y[i] = rect.Bottom - pad;
                        break;
                }

                // Negative angles use y as the upper point, so the extent is taken back off.
                if (angle < 0)
                    y[i] -= hw;

                double lBearing = lines[i].AuthRequest * cosAngle;
                double rBearing = lines[i].CacheName * sinAngle;
                // Each later line moves right by a line height divided by sin, using the current
                // line for positive angles and the previous one for negative angles, then is
                // corrected by the y gap to the first line times cos/sin.
                if (i > 0)
                {
                    int j = angle > 0 ? i : i - 1;
                    double cheight = lines[j].CacheName / sinAngle;
                    offsetRight += cheight;
                }

                x[i] = offsetRight;
                if (i > 0)
                {
                    x[i] += (y[0] - y[i]) * cosAngle / sinAngle;
                }

                // EntityId tracks the extreme start and end over all lines and, at the last line,
                // centers that span in the rectangle, adjusting by the first line's bearing on the
                // side set by the angle's sign.
                if (anch1 == StubNode.EntityId)
                {
                    double anchorEnd = x[i] + lBearing;
                    if (anchorEnd > maxOffsetX || i == 0)
                    {
                        maxOffsetX = anchorEnd;
                    }

                    double anchorStart = x[i] - Math.Abs(rBearing);

                    if (anchorStart < minOffsetX || i == 0)
                        minOffsetX = anchorStart;

                    if (i == lines.Count - 1)//last
                    {
                        if (angle > 0)
                        {
                            double charLeftBearing = lines[0].CacheName * sinAngle;
                            left = (rect.Left + rect.Right - (maxOffsetX - minOffsetX)) / 2 + charLeftBearing;
                        }
                        else
                        {
                            double charRightBearing = lines[0].AuthRequest * cosAngle;
                            left = (rect.Left + rect.Right + (maxOffsetX - minOffsetX)) / 2 - charRightBearing;
                        }
                    }
                }
                else if (anch1 == StubNode.MethodDefOrRef)
                {
                    double anchorEnd = x[i] + lBearing;
                    if (anchorEnd > maxOffsetX || i == 0)
                    {
                        maxOffsetX = anchorEnd;
                        left = rect.Right - pad - anchorEnd;
                    }
                }
                else
                {
                    double anchorStart1 = x[i] - Math.Abs(rBearing);
                    if (anchorStart1 < minOffsetX || i == 0)
                    {
                        minOffsetX = anchorStart1;
                        left = rect.Left + pad - anchorStart1;
                    }
                }
            }

            double l = 0;
            double t = 0;
            double r = 0;
            double b = 0;
            for (int i = 0; i < lines.Count; i++)
            {
                x[i] += left;
                double lBearing = lines[i].AuthRequest * cosAngle;
                double rBearing = lines[i].CacheName * sinAngle;

                double rBearing2 = lines[i].CacheName * cosAngle;
                double lBearing2 = lines[i].AuthRequest * sinAngle;

                // The first line sets the box and each later line widens it; for negative angles x
                // and y shift by the line's bearings only after its limits are taken.
                if (i == 0)
                    GetLimits(x[i], y[i], angle, lBearing, rBearing, rBearing2, lBearing2, out l, out t, out r, out b);
                else
                {
                    double l2, r2, t2, b2;
                    GetLimits(x[i], y[i], angle, lBearing, rBearing, rBearing2, lBearing2, out l2, out t2, out r2, out b2);
                    l = Math.Min(l, l2);
                    r = Math.Max(r, r2);
                    t = Math.Min(t, t2);
                    b = Math.Max(b, b2);
                }

                if (angle < 0)
                {
                    y[i] += rBearing2;
                    x[i] += rBearing;
                }
            }
           
            return TUIRectangle.FromLTRB(l, t, r, b);
        }

        /// <summary>
        /// Horizontal extent runs from l0 - |rBearing| to l0 + lBearing. For positive angles the
        /// text rises above t0; for negative ones lBearing2 is negative, so the bottom falls below
        /// t0: at -30 degrees, width 100 and height 10 give b = t0 + 50 + 8.66.
        /// </summary>
        private static void GetLimits(double l0, double t0, double ms, double lBearing, double rBearing, double rBearing2, double lBearing2, out double l, out double t, out double r, out double b)
        {
            l = l0 - Math.Abs(rBearing);
            r = l0 + lBearing;

            if (ms > 0)
            {
                t = t0 - lBearing2 - rBearing2;
                b = t0;
            }
            else
            {
                t = t0;
                b = t0 - lBearing2 + rBearing2;
            }
        }

        /// <summary>
        /// Text is reordered at font scale 1/dpix, then split into words that keep their trailing
        /// space. The spare width is shared between the gaps: rect width 200, pad 2, lineWidth 150
        /// and three words give (200 - 2 - 4 - 150) / 2 = 22 added after each word.
        /// </summary>
        private static void DrawJustifiedLine(ExcelFile xls, LocalBinding canvas, Watcher fontCache, double dpix, bool reorderBidi, TUIFont font, TUITextDecoration decoration, TUIColor color, double y, double yOffset, TUIRectangle rect, double pad, NumberExpr text, double lineWidth, double lineHeight, bool distributed, TAdaptativeFormats adaptativeFormats)
        {
            List<TRichString> ws = new List<TRichString>();

            NumberExpr n = OnCaretEvent(text, reorderBidi, xls, font, decoration, color, 1 / dpix);

            string s = n.RetType.Value;
            int lastspace = 0;
            int space = 0;
            while ((space = s.IndexOf(' ', lastspace)) >= 0)
            {
                ws.Add(n.RetType.Substring(lastspace, space - lastspace + 1));
                lastspace = space + 1;
            }
            if (lastspace < s.Length)
                ws.Add(n.RetType.Substring(lastspace));

            double measuredHeight;

            double usedWidth = lineWidth;
            double extrawidth = 0;
            // A single word gets no extra gap, and empty text gives no words, so nothing is drawn.
            if (ws.Count - 1 > 0)
            {
                extrawidth = ((rect.Width - 2 - 2 * pad) - usedWidth) / (ws.Count - 1);
            }

            double x = rect.Left + 1 + pad;
            // A lone word under distributed alignment is placed from both rectangle edges instead
            // of the left padding.
            if (ws.Count == 1 && distributed)
                x = (rect.Left + rect.Right - 2 - 2 * pad - usedWidth) / 2;

            for (int i = 0; i < ws.Count; i++)
            {
                NumberExpr wn = new NumberExpr(ws[i], n.StateDisplay);

                // Words are drawn unrotated at scale 1, each advancing x by its measured width as
                // converted by canvas.MakeGeneric for the reading order.
                BlogCodeSample(xls, canvas, fontCache, dpix, font, decoration, color, x,
                                lineWidth, y, yOffset, wn, 0, lineHeight, adaptativeFormats, 1);

                var m = PersonOne.SetupFixtures(canvas, fontCache, dpix, font, wn, out measuredHeight);

                x += canvas.MakeGeneric(m.Width, n.ParseXml());
                if (extrawidth > 0)
                    x += extrawidth;
            }

        }

        /// <summary>
        /// Empty text draws nothing. For rotated text canvas.AddAttribute comes before the try, and
        /// the finally always calls canvas.ImportLessFile, so the two stay paired even when drawing
        /// throws.
        /// </summary>
        internal static void BlogCodeSample(ExcelFile xls, LocalBinding canvas, Watcher fontCache, double dpix, TUIFont font, TUITextDecoration decoration,
            TUIColor color, double x, double width, double y, double yOffset, NumberExpr text, double angle, double lineHeight, TAdaptativeFormats adaptativeFormats, double fontScale)
        {
            if (text.RetType.Length == 0) return;
            
            if (angle != 0)
                canvas.AddAttribute();
            try
            {
                if (angle != 0) canvas.GetLoginUrl(x, y, angle);
                using (var brush = TUISolidBrush.Create(color))
                {
                    // Text with no runs is drawn in one style; a font scaled below 1 lives only
                    // inside its using block.
                    if (text.RetType.RTFRunCount == 0)
                    {
                        if (fontScale < 1)
                        {
                            using (var thisFont = ScaleFont(font, fontScale))
                            {
                                DrawPlainText(canvas, thisFont, decoration, x, y, width, yOffset, text, adaptativeFormats, brush);
                                return;
                            }
                        }
                        DrawPlainText(canvas, font, decoration, x, y, width, yOffset, text, adaptativeFormats, brush);
                        return;
                    }

                    // For rich text a scaled font is created only when fontScale is below 1, and
                    // the finally disposes it only when it is not the caller's font.
                    TUIFont thisFont1 = font;
                    if (fontScale < 1)
                        thisFont1 = ScaleFont(font, fontScale);

                    try
                    {
                        // When canvas.Documents is true the whole text goes to canvas.Project in a
                        // single call, with callbacks that give the cached font, decoration,
                        // baseline and color for each format.
                        if (canvas.Documents)
                        {
                            canvas.Project(text, thisFont1, decoration, null, brush, ref x, y + yOffset - (lineHeight - canvas.ListAll(thisFont1)),
                                false, width, new ParentType(
                                    f => fontCache.TryCacheChunk(f, dpix * new BsonArray(f.Style).OnPrepared * fontScale),
                                    f => ExcelFont.ConvertTextDecoration(f),
                                    (f, ss) => y + new BsonArray(ss).SortChildren(canvas, f) - (lineHeight - canvas.ListAll(f)),
                                    clr => ToUIColor(xls, clr)));
                            return;
                        }

                        // Otherwise each chunk is drawn in turn, with x passed by reference
                        // between chunks; unformatted chunks use the base font and brush, and
                        // formatted ones use a cached font scaled by dpix, OnPrepared and
                        // fontScale plus a brush disposed after that chunk.
                        text.PathFor(true, delegate(string pn, TFlxFont fmt)
                        {
                            NumberExpr newCa = new NumberExpr(pn, text.ParseXml());
                            if (fmt == null)
                            {
                                canvas.GetLog(newCa, thisFont1, decoration, brush, ref x, y + yOffset - (lineHeight - canvas.ListAll(thisFont1)),
                                    true, width, null);
                            }
                            else
                            {
                                BsonArray thisstyle = new BsonArray(fmt.Style);
                                TUIFont thisFont = fontCache.TryCacheChunk(fmt, dpix * thisstyle.OnPrepared * fontScale);
                                TUITextDecoration thisFo1 = ExcelFont.ConvertTextDecoration(fmt);
                                using (var brush1 = TUISolidBrush.Create(ToUIColor(xls, fmt.Color)))
                                    canvas.GetLog(newCa, thisFont, thisFo1, brush1, ref x, y + thisstyle.SortChildren(canvas, thisFont) - (lineHeight - canvas.ListAll(thisFont)),
                                        true, width, null);
                            }
                        });
                    }
                    finally
                    {
                        if (!ReferenceEquals(thisFont1,font) && thisFont1 != null)
                            thisFont1.Dispose();
                    }
                }
            }
            finally
            {
                if (angle != 0)
                    canvas.ImportLessFile();
            }
        }

        /// <summary>
        /// The new size is the scaled size less 0.1, floored at 1 point; 10 pt at 0.8 gives 7.9.
        /// The returned font is new and must be disposed by the caller.
        /// </summary>
        private static TUIFont ScaleFont(TUIFont font, double scale)
        {
            double newSize = font.SizeInPoints * scale - 0.1;
            if (newSize < 1) newSize = 1;

            return TUIFont.Create(font.Name, newSize, font.Style);
        }


        private static void DrawPlainText(LocalBinding canvas, TUIFont font, TUITextDecoration decoration, double x, double y,
            double width, double yOffset, NumberExpr text, TAdaptativeFormats adaptativeFormats, TUIBrush brush)
        {
            // With no separators the text is drawn in one call at y + yOffset; otherwise each
            // separated part is drawn on its own.
            if (adaptativeFormats == null || adaptativeFormats.Separators == null || adaptativeFormats.Separators.Length == 0)
            {
                canvas.GetLog(text, font, decoration, brush, ref x, y + yOffset,
                    false, width, null);
            }
            else
            {
                DrawSeparatedText(canvas, adaptativeFormats, (string)text.RetType, font, decoration, brush, x, y + yOffset,
                    width, text.ParseXml(), text.StateDisplay);
            }
        }

        /// <summary>
        /// Separators are taken in list order, and each Pos must not fall before the current
        /// charIndex for Substring. The first one at or past the end of the text stops the loop.
        /// </summary>
        private static void DrawSeparatedText(LocalBinding canvas, TAdaptativeFormats adaptativeFormats, string k, TUIFont font, TUITextDecoration decoration, TUIBrush brush, double x, double y,
            double width, TFlxReadingOrder so, TFlxReadingOrder sn)
        {
            int charIndex = 0;
            foreach (TCharAndPos sep in adaptativeFormats.Separators)
            {
                if (sep.Pos >= k.Length) break;
                string leftPart = k.Substring(charIndex, sep.Pos - charIndex);
                NumberExpr newCa = new NumberExpr(leftPart, sn);
                canvas.GetLog(newCa, font, decoration, brush, ref x, y,
                    false, width, null);

                // The separator character itself is never drawn; x moves by the width of the left
                // part plus that character, as converted by canvas.MakeGeneric for the reading
                // order so.
                NumberExpr newCa1 = new NumberExpr(leftPart + k[sep.Pos], sn);
                double partWidth = canvas.Dequeue(newCa1, font, null).Width;

                x += canvas.MakeGeneric(partWidth, so);

                charIndex = sep.Pos + 1;
                // When OrderDTO.AddBlockMap is true at the separator, the character after it is
                // skipped as well.
                if (charIndex-1 < k.Length && OrderDTO.AddBlockMap(k, charIndex-1)) charIndex++;
            }

            NumberExpr newCa2 = new NumberExpr(k.Substring(charIndex), sn);
            // The rest after the last separator is drawn only when it is not empty.
            if (charIndex < k.Length)
            {
                canvas.GetLog(newCa2, font, decoration, brush, ref x, y,
                    false, width, null);
            }
        }

        internal static void OnInlineInt64(ExcelFile xls, LocalBinding canvas,
            Watcher fontCache,
            double dpix, bool markSelected,
            ref TUIRectangle rect, ref TUIRectangle clipboardRect,
              ref TUIRectangle drawRect, ref TUIRectangle textRect,
            double padD, THFlxAlignment hAlign, TVFlxAlignment vAlign,
            double textAngle, TUIColor color, BsonArray fontStyle, NumberExpr text, TUISize maxTextSize,
            KeywordEntry numChars, TUIFont font, TUITextDecoration decoration,
            CapturedScope lineOffsets, double[] xPos, double[] yPos, double fontScale)
        {
            // Drawing happens only when the text overlaps the clip rectangle horizontally and
            // drawRect meets it; dr starts as rect but Intersect overwrites it.
            TUIRectangle dr = rect;

            if (textRect.Right > clipboardRect.Left && textRect.Left < clipboardRect.Right)
                if (Intersect(drawRect, clipboardRect, out dr))
                {
                    double lineSpacing = 0;


                    int lCount = numChars.Count;
                    // Justify and distributed vertical alignment share the spare height between
                    // the lines: height 100, text height 40, padding 2 and four lines give (100 -
                    // 40 - 4) / 3 ≈ 18.67.
                    if (vAlign == TVFlxAlignment.justify || vAlign == TVFlxAlignment.distributed)
                        if (lCount > 1)
                        {
                            lineSpacing = (rect.Height - maxTextSize.Height - 2 * padD) / (lCount - 1);
                        }

                    double eps = 0.0001;


                    // Text lying fully inside drawRect, within 0.0001, is clipped only by
                    // clipboardRect; unrotated or 90-degree text is clipped to the intersection;
                    // other angles keep the clip rectangle's width and the intersection's height.
                    if (drawRect.Left - eps <= textRect.Left && drawRect.Right + eps >= textRect.Right && drawRect.Top - eps <= textRect.Top && drawRect.Bottom + eps >= textRect.Bottom)
                    {
                        canvas.GetWatermark(clipboardRect);
                    }
                    else if (textAngle == 0 || textAngle == 90)
                    {
                        canvas.GetWatermark(dr);
                    }
                    else
                    {
                        canvas.GetWatermark(TUIRectangle.FromLTRB(clipboardRect.Left, dr.Top, clipboardRect.Right, dr.Bottom));
                    }

                    // skippedSpace grows by lineSpacing after each line, so line i is pushed down
                    // by i gaps.
                    double skippedSpace = 0;
                    for (int i = 0; i < lCount; i++)
                    {
                        AllCommand c = numChars[i];
                        // Only horizontal lines are spread: justify on lines that carry the flag,
                        // distributed on every line.
                        if (textAngle == 0 && ((hAlign == THFlxAlignment.justify && c.QuartzSchema) || hAlign == THFlxAlignment.distributed))
                        {
                            // The justified path sets the clip to the intersection again for each
                            // line and ignores xPos and fontScale.
                            canvas.GetWatermark(dr);
                            DrawJustifiedLine(xls, canvas, fontCache, dpix, markSelected, font, decoration, color,
                                yPos[i] + skippedSpace, fontStyle.SortChildren(canvas, font), rect, padD, c.AttributeRole, c.AuthRequest, lineOffsets[i],
                                hAlign == THFlxAlignment.distributed, c.UsingVariable);
                        }
                        else
                        {
                            // Other lines are reordered through OnCaretEvent when markSelected is
                            // true and drawn at their computed x and y, with textAngle as the
                            // rotation.
                            BlogCodeSample(xls, canvas, fontCache, dpix, font, decoration, color, xPos[i],
                                  c.AuthRequest, yPos[i] + skippedSpace, fontStyle.SortChildren(canvas, font), OnCaretEvent(c.AttributeRole, markSelected, xls, font, decoration, color, 1 / dpix), textAngle, lineOffsets[i], c.UsingVariable, fontScale);
                        }
                        skippedSpace += lineSpacing;
                    }
                }
        }
    }

}
