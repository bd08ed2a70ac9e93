/*
 * Lays out and draws the text of one cell inside its rectangle. TestFindType measures the text and
 * splits it into lines with their descents; on the unsplit path it can also widen a wildcard
 * character to fill the space, through FitWildcardLine and AddSchema. WriteFlags turns line widths
 * and heights into per-line x/y origins and returns the text's bounding rectangle, with separate
 * unrotated and rotated paths. GetFieldSig then sets clipping and draws each line, whole through
 * CopyWholeLine or word by word through DrawJustifiedLine, after NumberBasic reorders the
 * characters when reverse is set. The xs and ys arrays from WriteFlags are indexed by line, so
 * they must come from the same line list that GetFieldSig draws.
 */
#region Imports

using System;
using System.Collections.Generic;
using FlexCel.Core;

#endregion

namespace FlexCel.Render

{
    static class ExecuteMethod
    {


        /// <summary>
        /// The overlap is the larger left and top against the smaller right and bottom. Example:
        /// 0..10 and 5..20 overlap on 5..10. The method returns false unless both the width and the
        /// height exceed 0.001, so touching or disjoint rectangles count as no overlap. In that
        /// case result still holds the possibly inverted rectangle.
        /// </summary>
        private static bool IntersectRect(TUIRectangle r1, TUIRectangle r2, out TUIRectangle result)
        {
            result = TUIRectangle.FromLTRB(Math.Max(r1.Left, r2.Left), Math.Max(r1.Top, r2.Top), Math.Min(r1.Right, r2.Right), Math.Min(r1.Bottom, r2.Bottom));
            
            return result.Left < result.Right - 0.001 && result.Top < result.Bottom - 0.001;
        }

      


        /// <summary>
        /// Colors.Black is passed to ToColor as the default argument.
        /// </summary>
        private static TUIColor GetColor(ExcelFile xls, TExcelColor color)
        {
            return color.ToColor(xls, Colors.Black);
        }


        /// <summary>
        /// The input is returned unchanged unless reverse is set and the text has at least two
        /// characters. A new TRichString is created only when converter.AddAttributes changes the
        /// value under ordinal comparison. That string is built from plain text alone, so the
        /// original formatting runs are not carried over.
        /// </summary>
        internal static TRichString EmitForDispose(TRichString text, bool reverse, TFlxReadingOrder readingOrder, Placemark converter)
        {
            if (!reverse || text == null   || text.Length < 2) return text;
            string p = converter.AddAttributes(text.Value);
            if (string.Equals(text.Value, p, StringComparison.Ordinal)) return text;
            return new TRichString(p);

        }

        /// <summary>
        /// When reverse is set, builds a copy of the line with its characters in the order given by
        /// JsonConverter and rebuilds the font runs to follow the moved characters. Null text, text
        /// with fewer than two characters, and an order with no change all return the original
        /// object, which keeps its runs and avoids allocating.
        /// </summary>
        internal static TTextAndUnicodeInfo NumberBasic(TTextAndUnicodeInfo text, bool reverse, ExcelFile xls, TUIFont font, TUITextDecoration decoration, TUIColor fontColor, double scale)
        {
            if (!reverse  || text  == null ||text.Text == null ||  text.Length < 2) return text;

            // Any reading order that the switch does not list leaves ScriptState at -1, the same
            // value used for Context.
            sbyte ScriptState = -1;

            switch (text.DefinedReadingOrder())
            {
                case TFlxReadingOrder.Context: ScriptState = -1; break;
                case TFlxReadingOrder.LeftToRight: ScriptState = 0; break;
                case TFlxReadingOrder.RightToLeft: ScriptState = 1; break;
            }

            JsonConverter bn1Reorder = new JsonConverter(text.Text.Value, ScriptState);
            // The only entry passed to SmartFormat is the length of the whole text.
            int[] Ids = new int[] {text.Length};
            int[] neworder = bn1Reorder.SmartFormat(Ids);
            // Both classes and neworder are read at the source position neworder[i], never at the
            // output slot i.
            sbyte[] classes = bn1Reorder.Snapshots;

            // If every slot maps to itself, nothing moved and the original text, runs included, is
            // returned.
            bool ChangeOrder = false;
            for (int i = 0; i < neworder.Length; i++)
            {
                if (neworder[i] != i) { ChangeOrder = true; break;}
            }

            if (!ChangeOrder) return text;
            
            char[] NewText = new char[neworder.Length];
            List<TRTFRun> Runs = new List<TRTFRun>();

            // PrevFont keeps the font of the last run added, so a run is added only when the font
            // changes. Its start value of -1 means the first character with a font index of zero
            // or more always opens a run.
            int PrevFont = -1;
            int fCount = text.Text.RTFRunCount;
            for (int i = 0; i < NewText.Length; i++)
            {
                // Output slot i takes the character at source position neworder[i]. Whether that
                // character's class falls in the mirrored range sets the flag passed to
                // OAuthWindow.HeaderCulture.
                NewText[i] = OAuthWindow.HeaderCulture(text.Text[neworder[i]], IsMirroredClass(classes[neworder[i]]));
                int keyidx = text.Text.GetFontForChar(neworder[i]);
                // A character without a run, at any position after the first, gets the cell's base
                // font, added to the workbook through GetFontIndex. This gives it its own run when
                // plain characters follow formatted ones in the new order. GetFontIndex is called
                // again for each such character.
                if (keyidx == - 1 && i > 0)
                {
                    int FontIndex = GetFontIndex(xls, font, fontColor, decoration, scale);
                    if (PrevFont != FontIndex)
                    {
                        if (FontIndex >= 0) Runs.Add(new TRTFRun(i, FontIndex));
                        PrevFont = FontIndex;
                    }
                }

                // The run index is checked against RTFRunCount before RTFRun is read.
                if (keyidx >= 0  && keyidx < fCount)
                {
                    int FontIndex =text.Text.RTFRun(keyidx).FontIndex;
                    if (PrevFont != FontIndex) 
                    {
                        if (FontIndex >= 0) Runs.Add(new TRTFRun(i, FontIndex));
                        PrevFont = FontIndex; 
                    }
                }
                
            }

            // The rebuilt string keeps the caller's ContextReadingOrder.
            return new TTextAndUnicodeInfo(new TRichString(new string(NewText), Runs, xls), text.ContextReadingOrder);
        }

        /// <summary>
        /// Classes 3 through 6 inclusive count as mirrored.
        /// </summary>
        private static bool IsMirroredClass(sbyte charClass)
        {
            return charClass >= 3 && charClass <= 6;
        }

        /// <summary>
        /// Builds a TFlxFont from the UI font, color, decoration and scale, then returns the index
        /// that xls.AddFont gives for it. The callers in this class pass 1/zoom as the scale.
        /// </summary>
        private static int GetFontIndex(ExcelFile xls, TUIFont font, TUIColor color, TUITextDecoration decoration, double scale)
        {
            TFlxFont rf = ExcelFont.CreateFont(font, color, decoration, scale);
            return xls.AddFont(rf);
        }


        /// <summary>
        /// Moves the rectangle and every line origin by the same offset, so they stay consistent.
        /// The arrays are shifted only when both are non-null, and the loop runs over xs.Length, so
        /// ys must be at least that long.
        /// </summary>
        internal static void RestoreAsync(ref TUIRectangle rect, double[] xs, double[] ys, double dx, double dy)
        {
            rect.Offset(dx, dy);	
            if (xs != null && ys != null)
            {
                for (int i = 0; i < xs.Length; i++) 
                {
                    xs[i] += dx; 
                    ys[i] += dy;
                }
            }
        }


        /// <summary>
        /// For angle 0 this is the cell width less both margins. Otherwise it is the length along
        /// the rotated baseline that fits in the cell height once margins and the line's own height
        /// projection are taken off. Example: height 100, margin 2, lineHeight 10 at 90 degrees
        /// gives 96; at 30 degrees it gives (100 - 4 - 8.66) / 0.5 = 174.68. Small non-zero angles
        /// divide by a sine near zero and give large widths.
        /// </summary>
        private static double GetAvailableWidth(ref TUIRectangle cellRect, double margin, double angle, double lineHeight)
        {
            if (angle== 0 ) return cellRect.Right - cellRect.Left - 2 * margin;

            double s =  Math.Sin(angle * Math.PI / 180);
            double c = Math.Cos(angle * Math.PI / 180);
    
            return (cellRect.Height - 2 * margin - lineHeight * c) / Math.Abs(s);
        }


        /// <summary>
        /// Wrapping and forced splitting break the text into many lines through
        /// MonoSymbolFile.TearDown. Otherwise the whole text becomes one line, measured directly.
        /// In both cases the available width then drives the wildcard fitting.
        /// </summary>
        internal static void TestFindType(IFlxGraphics canvas, OAuthReporting metrics, double  zoom, TUIRectangle cellRect, double margin, bool wordWrap, double angle, bool  forceSplit, TTextAndUnicodeInfo text, TUIFont font,
            TAdaptativeFormats adaptFormat, out TUISize textExtent, out MiscExtensions lines, out FirstChrome lineDescents)
        {
            textExtent = new TUISize(0,0);
            lines = new MiscExtensions();
            lineDescents = new FirstChrome();

            double MaxClimb;

            if  (wordWrap || forceSplit )
            {
                double lc;
                // The lines do not exist yet, so the height of TTextAndUnicodeInfo.M serves as the
                // line height when the available width is computed.
                double ArrowNextState = MonoSymbolFile.ReplaceItem(canvas, metrics,  zoom, font, TTextAndUnicodeInfo.M, out lc).Height;
                MaxClimb = GetAvailableWidth(ref cellRect, margin, angle, ArrowNextState);
                // TearDown fills lines, textExtent and lineDescents in place, which is why these
                // were created empty above.
                MonoSymbolFile.TearDown(canvas, metrics, zoom, text, font, MaxClimb, lines, out textExtent, forceSplit, lineDescents, adaptFormat);
            }
            else
            {
                // The single line's width and height are copied from the full-text measurement,
                // and its descent becomes the only entry in lineDescents.
                lines.Add(new OuterDest(text, false, 0, 0, adaptFormat));
                double lc;
                textExtent  = MonoSymbolFile.ReplaceItem(canvas, metrics, zoom , font, text, out lc);
                lines[0].WordNavigator = textExtent.Width;
                lines[0].Sub2ProperName = textExtent.Height;
                MaxClimb = GetAvailableWidth(ref cellRect, margin, angle, textExtent.Height);
                lineDescents.Add(lc);
            }

            // With a wildcard, two more margins come off the width, which for unrotated text
            // leaves the cell width less four margins. Forced splits skip the wildcard expansion.
            if (adaptFormat != null && adaptFormat.WildcardPos >= 0)
            {
                MaxClimb -= 2 * margin;
                if (!forceSplit)
                    FitWildcardLine(canvas, metrics, zoom, font, MaxClimb, lines, ref textExtent);
            }
        }

        /// <summary>
        /// Finds the first line whose MoreData has a wildcard position and expands it. It stops
        /// without changes as soon as any line up to and including that one has no text or carries
        /// rich-text runs, so only plain lines are expanded.
        /// </summary>
        private static void FitWildcardLine(IFlxGraphics canvas, OAuthReporting metrics, double zoom, TUIFont font, double availableWidth, MiscExtensions lines, ref TUISize textExtent)
        {
            OuterDest r = null;

            foreach (OuterDest pw in lines)
            {
                if (pw.BadSignature == null || pw.BadSignature.Text.RTFRunCount > 0) return;
                if (pw.MoreData != null && pw.MoreData.WildcardPos >= 0)
                {
                    r = pw;
                    break;
                }
            }

            if (r == null) return;

            
            AddSchema(canvas, metrics, zoom, font, availableWidth, ref textExtent, r);
        }


        /// <summary>
        /// Repeats the character at the wildcard position as many times as fits in availableWidth.
        /// The unit is first removed; then each measured string that fits is recorded and gets one
        /// more unit inserted. Example: "ab*c" with xi 2 tries "abc", then "ab*c", then "ab**c",
        /// and keeps the last one narrower than the width. If even "abc" does not fit, the line
        /// loses the wildcard and keeps its old width.
        /// </summary>
        internal static void AddSchema(IFlxGraphics canvas, OAuthReporting metrics, double zoom, TUIFont font,  double availableWidth, ref TUISize textExtent, OuterDest line)
        {
            if (line == null || line.MoreData == null) return;
            int xi = line.MoreData.WildcardPos;
            if (xi < 0) return;
            
            string bestFilter = line.BadSignature.ToString();
            string bestString = string.Empty + bestFilter[xi];
            // When PosConverter.ODataStyleUrl is true at xi and another character follows, the two
            // characters are repeated together as one unit.
            if (PosConverter.ODataStyleUrl(bestFilter, xi) && xi +1 < bestFilter.Length)
                bestString += bestFilter[xi +1];
            string oldFilter = bestFilter;

            bestFilter = bestFilter.Remove(xi, bestString.Length);
            string filter = bestFilter;

            double best = line.WordNavigator;

            // The loop is capped at 1001 measurements, which bounds the work for very wide cells.
            for (int i = 0; i <= 1000; i++)
            {   
                double lc;
                double f = MonoSymbolFile.ReplaceItem(canvas, metrics, zoom, font, new TTextAndUnicodeInfo(new TRichString(bestFilter), line.BadSignature.ContextReadingOrder), out lc).Width; 

                // The comparison is strict, so a string exactly as wide as the space is rejected.
                if (f < availableWidth) 
                {
                    filter = bestFilter;
                    best = f;
                    bestFilter = bestFilter.Insert(xi, bestString);
                }
                else
                    break;
            }

            // The expanded line is plain text that keeps the old context reading order.
            line.BadSignature = new TTextAndUnicodeInfo(new TRichString(filter), line.BadSignature.ContextReadingOrder);


            // MoreData is told the length change at xi: TestAbs when the text got shorter,
            // DefineBuilders when it grew.
            if (oldFilter.Length > filter.Length)
            {
                line.MoreData.TestAbs(xi, oldFilter.Length - filter.Length);
            }
            else if (oldFilter.Length < filter.Length)
            {
                line.MoreData.DefineBuilders(xi, filter.Length - oldFilter.Length);
            }
            line.WordNavigator = best;


            // The overall extent can only grow here, never shrink.
            if (textExtent.Width < best) textExtent.Width = best;
        }




        /// <summary>
        /// Lines get one x/y origin each, and the text's bounding rectangle is returned. Justify
        /// and distributed vertical alignment force a line spacing of 1, because GetFieldSig
        /// spreads those lines itself. Only the unrotated path can write a changed hAlign back to
        /// the caller.
        /// </summary>
        internal static TUIRectangle WriteFlags(out double[] xs, out double[] ys, TTextAndUnicodeInfo text, AttachedEvent vAlign, ref MatchResult hAlign, double indent, double angle, 
            TUIRectangle cellRect, double margin,TUISize textExtent, bool isGeneral, bool isCentered, double sinAlpha, double cosAlpha, MiscExtensions lines, double lineSpacing, TVFlxAlignment vAlignment, bool flipAlign)
        {

            bool RightToLeft = text.TextStartsRightToLeft;

            double RotateAngle = vAlignment == TVFlxAlignment.distributed || vAlignment == TVFlxAlignment.justify ? 1: lineSpacing;

            xs = new double[lines.Count];
            ys = new double[lines.Count];
        
            if (angle == 0) 
            {
                return CalcHorizontalCoords(xs, ys, vAlign, ref hAlign, indent, ref cellRect, margin, ref textExtent, isGeneral, isCentered, RightToLeft, lines, RotateAngle); 
            }
            else
            {
                return CalcRotatedCoords(xs, ys, vAlign, hAlign, angle, ref cellRect, margin, isGeneral, sinAlpha, cosAlpha, lines, RotateAngle, flipAlign); 
            }
        }


        /// <summary>
        /// Each ys entry is the running total of earlier line heights times lineSpacing, plus the
        /// line's own height, placed from the top, center or bottom. TotalHeight scales every line
        /// but the last by the spacing. Example: three lines of height 10, extent 30, spacing 1.5
        /// give 10 + 20 * 1.5 = 40. Top-aligned with top 0 and margin 2, ys become 12, 27 and 42.
        /// </summary>
        private static TUIRectangle CalcHorizontalCoords(double[] xs, double[] ys, AttachedEvent vAlign, ref MatchResult hAlign, double indent, ref TUIRectangle cellRect, double margin, ref TUISize textExtent, bool isGeneral, bool isCentered, bool rightToLeft, MiscExtensions lines, double lineSpacing)
        {
            double total = 0;

            double Total2 = 0;

            double TotalHeight = ys.Length < 1 ? textExtent.Height : lines[ys.Length - 1].Sub2ProperName + (textExtent.Height - lines[ys.Length - 1].Sub2ProperName) * lineSpacing;

            for (int i = 0; i < xs.Length; i++)
            {
                // AttachedEvent.Prefix starts the block below the top margin. UriRegex centers
                // TotalHeight in the cell. Any other value ends the block at the bottom margin.
                switch (vAlign) 
                {
                    case AttachedEvent.Prefix:{
                        ys[i] = total + cellRect.Top + margin + lines[i].Sub2ProperName;
                        break;
                    }
                    case AttachedEvent.UriRegex: {
                        ys[i] = total + (cellRect.Top + cellRect.Bottom - TotalHeight) / 2 + lines[i].Sub2ProperName;
                        break;
                    }
                    default: {
                        ys[i] = total + cellRect.Bottom - margin - TotalHeight + lines[i].Sub2ProperName;
                        break;
                    }
                }

                total += lines[i].Sub2ProperName * lineSpacing;

                // For general alignment, right-to-left text uses InlineMethod and centered text
                // uses HZTerms. The centered check runs second, so it wins. The choice is written
                // back into hAlign.
                MatchResult m = hAlign;
                if (isGeneral)
                {
                    if (rightToLeft) {m = MatchResult.InlineMethod; hAlign = m;}
                    if (isCentered) {m = MatchResult.HZTerms; hAlign = m;}
                }

                // InlineMethod aligns the line's right edge to the right margin less the indent.
                // HZTerms centers the line in the full cell, ignoring margin and indent. Any other
                // value starts from the left margin plus a fixed 0.72 plus the indent.
                switch (m)
                {
                    case MatchResult.InlineMethod: 
                    {
                        xs[i] = cellRect.Right - margin - lines[i].WordNavigator - indent;                        
                        break;
                    }

                    case MatchResult.HZTerms: 
                    {
                        xs[i] = (cellRect.Left + cellRect.Right - lines[i].WordNavigator) /2;
                        break;
                    }

                    default: 
                    {
                        xs[i] = cellRect.Left + margin + 0.72 + indent; break;
                    }

                }

                // Total2 keeps the smallest x, which becomes the left edge of the returned
                // rectangle.
                if (i == 0 || Total2 > xs[i]) Total2 = xs[i];
            }

            // The top is the first line's y less its height, or the top margin when there are no
            // lines. The width is the text extent, not the span of the xs values.
            return new TUIRectangle(Total2, ys.Length < 1 ? cellRect.Top + margin : ys[0] - lines[0].Sub2ProperName, textExtent.Width, TotalHeight);
        }


        /// <summary>
        /// For general alignment the side depends on the angle: 90 and other negative angles use
        /// InlineMethod, while other positive angles and -90 use SharedCache. flipAlign swaps the
        /// two. SharedCache is handled by the default branch below. hAlign is passed by value, so
        /// the caller never sees this choice.
        /// </summary>
        private static TUIRectangle CalcRotatedCoords(double[] xs, double[] ys, AttachedEvent vAlign, MatchResult hAlign, double angle, ref TUIRectangle cellRect, double margin, bool isGeneral, double sinAlpha, double cosAlpha, 
            MiscExtensions lines, double lineSpacing, bool  flipAlign)
        {
            MatchResult m = hAlign;
            if (isGeneral)
            {
                if (angle == 90)
                    m = MatchResult.InlineMethod;
                else if (angle > 0)
                    m = MatchResult.SharedCache;
                else if (angle == -90)
                    m = MatchResult.SharedCache;
                else
                    m = MatchResult.InlineMethod;

                if (flipAlign)
                {
                    if (m == MatchResult.InlineMethod)  
                    {
                        m = MatchResult.SharedCache;
                    }
                    else if (m == MatchResult.SharedCache)
                    {
                        m = MatchResult.InlineMethod;
                    }
 
                }

            }

            double MinX = 0;
            double TopR = 0;
            double MaxX = 0;
            double LeftS = 0;

            double Total = 0;

            double TotalOpposite = 0;

            for (int i = 0; i < lines.Count; i++)
            {

                // OverH is the vertical reach of the rotated line: |width * sin| plus height *
                // cos.
                double OppositeSub = lines[i].Sub2ProperName * cosAlpha;
                double OverH = Math.Abs(lines[i].WordNavigator * sinAlpha) + OppositeSub;

                switch (vAlign) 
                {
                    case AttachedEvent.Prefix:{
                        ys[i] = cellRect.Top + margin + OverH;
                        break;
                    }

                    case AttachedEvent.UriRegex: {
                        ys[i] = (cellRect.Top + cellRect.Bottom + OverH) / 2;
                        break;
                    }

                    default: {
                        ys[i] = cellRect.Bottom - margin; break;
                    }
                }

                // For negative angles the origin moves up by the line's vertical reach.
                if (angle < 0) ys[i] -= OverH;

                double Sub = lines[i].WordNavigator * cosAlpha;
                double Sub2 = lines[i].Sub2ProperName * sinAlpha;

                // Each line after the first moves sideways by a line height divided by sin.
                // Positive angles use the current line's height and negative angles the previous
                // one's. Example: at 90 degrees with heights of 10, the offsets are 0, 10 and 20.
                if (i > 0)
                {
                    int last = angle > 0 ? i : i - 1;
                    double ExtraSpace = lines[last].Sub2ProperName / sinAlpha;
                    TotalOpposite += ExtraSpace;
                }

                xs[i] = TotalOpposite;

                if (i > 0)
                {
                    // A vertical difference from the first line is turned into the matching
                    // horizontal shift along the slant, dy * cos / sin.
                    xs[i] += (ys[0] - ys[i]) * cosAlpha / sinAlpha;
                }

                // This pass only measures: it tracks the extreme rotated edges and sets MaxX, the
                // single offset later added to every x. InlineMethod puts the largest right edge
                // at the right margin. The default branch puts the smallest left edge at the left
                // margin. HZTerms uses both extremes.
                switch (m)
                {
                   
                    case MatchResult.InlineMethod: 
                    {

                        double x = xs[i] + Sub;
                        if (x > LeftS || i == 0) 
                        {
                            LeftS = x;
                            MaxX = cellRect.Right - margin - x; 
                        }


                        break;
                    }
                 

                    case MatchResult.HZTerms: 
                    {
                        double y = xs[i] + Sub;
                        if (y > LeftS || i == 0) 
                        {
                            LeftS = y;
                        }

                        double z = xs[i] - Math.Abs(Sub2);
                        if (z < MinX || i == 0) 
                        {
                            MinX = z; 
                        }
                        

                        // Centering needs both extremes, so MaxX is set only after the last line.
                        // It is corrected by the first line's height or width projection,
                        // depending on the sign of the angle.
                        if (i == lines.Count - 1) //only on last element.
                        {
                            if (angle > 0)
                            {
                                double Sub2p = lines[0].Sub2ProperName * sinAlpha;
                                MaxX = (cellRect.Left + cellRect.Right - (LeftS - MinX))/2 + Sub2p;
                            }
                            else
                            {
                                double Subp = lines[0].WordNavigator * cosAlpha;
                                MaxX = (cellRect.Left + cellRect.Right + (LeftS - MinX))/2 - Subp;
                            }
                        }


                        break;
                    }

                    default: 
                    {
                        double x = xs[i] - Math.Abs(Sub2);
                        if (x < MinX || i == 0)
                        {
                            MinX = x; 
                            MaxX = cellRect.Left + margin - x; 
                        }
                        break;
                    }

                }
            }

            
            double left_ = 0;
            double top_ = 0;
            double right_ = 0;
            double bottom_ = 0;


            // Offsets are applied and each line's bounds are merged into one rectangle. For
            // negative angles the drawing origin moves afterwards by height * cos down and height
            // * sin right. The bounds are computed before that move, from the unmoved origin.
            for (int i = 0; i < lines.Count; i++)
            {
                xs[i] += MaxX;
                double Sub = lines[i].WordNavigator * cosAlpha;
                double Sub2 = lines[i].Sub2ProperName * sinAlpha;
                double OppositeSub = lines[i].Sub2ProperName * cosAlpha;
                double OppositeSub2 = lines[i].WordNavigator * sinAlpha;

                if (i == 0)
                {
                    GetLineBounds(xs[i],ys[i], angle,  Sub, Sub2, OppositeSub, OppositeSub2, out left_, out top_, out right_, out bottom_);
                }
                else
                {
                    double left2_, top2_, right2_, bottom2_;

                    GetLineBounds(xs[i],ys[i], angle,  Sub, Sub2, OppositeSub, OppositeSub2, out left2_, out top2_, out right2_, out bottom2_);
                    left_ = Math.Min(left_, left2_);
                    right_ = Math.Max(right_, right2_);
                    top_ = Math.Min(top_, top2_);
                    bottom_ = Math.Max(bottom_, bottom2_);
                }

                if (angle < 0) 
                {
                    ys[i] += OppositeSub;
                    xs[i] += Sub2;
                }

            }

            return TUIRectangle.FromLTRB(left_, top_, right_, bottom_);
        }


        /// <summary>
        /// The horizontal span runs from x less |sub2| to x plus sub. For positive angles the box
        /// rises above y by both opposite projections. Otherwise it starts at y and ends at y -
        /// oppositeSub2 + oppositeSub.
        /// </summary>
        private static void GetLineBounds(double x, double y, double angle, double sub, double sub2, double oppositeSub, double oppositeSub2, out double left, out double top, out double right, out double bottom)
        {
               
            left = x - Math.Abs(sub2);
            right = x + sub;
            if (angle > 0)
            {
                top = y - oppositeSub2 - oppositeSub;
                bottom = y;
            }
            else
            {
                top = y;
                bottom = y - oppositeSub2 + oppositeSub;
            }
        }

        /// <summary>
        /// The line is reordered, then split after each space, so every word keeps its trailing
        /// space. The leftover width is shared equally between the gaps. Example: cell width 100,
        /// margin 2, textWidth 60 and three words give (100 - 2 - 4 - 60) / 2 = 17 per gap. A
        /// single distributed word is centered instead.
        /// </summary>
        private static void DrawJustifiedLine(ExcelFile xls, IFlxGraphics canvas, OAuthReporting metrics, double zoom, bool reverse, TUIFont font, TUITextDecoration decoration, TUIColor fontColor, double y, double yOffset, 
            TUIRectangle cellRect, double margin, TTextAndUnicodeInfo text, double textWidth, double lineDescent, bool distributed, TAdaptativeFormats adaptFormat)
        {
            List<TRichString> Words = new List<TRichString>(); 

            TTextAndUnicodeInfo OtherWay = NumberBasic(text, reverse, xls, font, decoration, fontColor, 1f / zoom);
            string ContentValues = OtherWay.Text.Value;

            int Last = 0; 
            int i = 0;
            while ((i = ContentValues.IndexOf(' ', Last)) >= 0)
            {
                Words.Add(OtherWay.Text.Substring(Last, i - Last + 1));
                Last = i + 1;
            }

            // Text after the last space becomes the final word; a trailing space adds no empty
            // word.
            if (Last < ContentValues.Length) Words.Add(OtherWay.Text.Substring(Last));

            double left = textWidth;
            double total = 0;

            // With a single word the gap stays 0.
            if (Words.Count - 1 > 0) 
                total = (cellRect.Width - 2 - 2 * margin - left) / (Words.Count - 1);

            double X = cellRect.Left + 1 + margin;
            if (Words.Count == 1 & distributed)
                X = (cellRect.Left + cellRect.Right - 2 - 2 * margin - left)/ 2;

            // Each word is drawn unrotated at scale 1, then X advances by its measured width,
            // adjusted by canvas.IncX for the reading order. A negative gap, when the text is
            // wider than the cell, is not added.
            for (int j = 0; j < Words.Count; j++)
            {
                TTextAndUnicodeInfo t = new TTextAndUnicodeInfo(Words[j], OtherWay.ContextReadingOrder);
                CopyWholeLine(xls, canvas, metrics, zoom, font, decoration, fontColor, X, textWidth, y, yOffset, t, 0, lineDescent, adaptFormat, 1);

                double lc; 
                double Width = MonoSymbolFile.ReplaceItem(canvas, metrics, zoom, font, t, out lc).Width;
                X += canvas.IncX(Width, OtherWay.DefinedReadingOrder());
                if (total > 0) X += total;
            }
        }

        /// <summary>
        /// Empty text draws nothing. A rotation is applied around (x, y) and the transform is reset
        /// in the finally block even if drawing throws. Print-black-and-white workbooks use a black
        /// brush. Text without runs is drawn plainly. Rich text uses the canvas's own rich
        /// rendering when the canvas supports it; otherwise each piece goes through a CloneContext
        /// renderer driven by UnicodeBreak.
        /// </summary>
        internal static void CopyWholeLine(ExcelFile xls, IFlxGraphics canvas, OAuthReporting metrics, double zoom, TUIFont font, TUITextDecoration decoration, TUIColor fontColor, double x, double width, double y, double yOffset,
            TTextAndUnicodeInfo text, double angle, double lineDescent, TAdaptativeFormats adaptFormat, double scale)
        {

            if (text.Text.Length == 0) return;

            if (angle != 0) canvas.SaveTransform();
            try
            {
                if (angle != 0) canvas.Rotate(x, y, angle);

                using (TUIBrush b = TUISolidBrush.Create(xls.PrintBlackAndWhite ? Colors.Black : fontColor))
                {


                    //No Richtext, just go and draw it.
                    if (text.Text.RTFRunCount == 0)
                    {
                        if (scale < 1)
                        {
                            // The scaled font is created per call and disposed by the using block.
                            using (TUIFont bf = ScaleFont(font, scale)) DrawPlainText(canvas, bf, decoration, x, y, width, yOffset, text, adaptFormat, b);
                            return;
                        }

                        DrawPlainText(canvas, font, decoration, x, y, width, yOffset, text, adaptFormat, b);
                        return;
                    }


                    // df is a new font only when scale is below 1, and the finally block disposes
                    // it only in that case, so the caller's font is never disposed.
                    TUIFont df = font;
                    if (scale < 1) df = ScaleFont(font, scale);

                    try
                    {
                        if (canvas.CanRenderRichText)
                        {
                            // The baseline moves up by how much the line's descent exceeds this
                            // font's descent. Example: line descent 4 and font descent 3 draw at y
                            // + yOffset - 1. The callbacks size each run's font by zoom, the style
                            // attribute and scale, shift its baseline the same way, and resolve
                            // its colors through the workbook.
                            canvas.DrawString(text, df, decoration, null, b, ref x, y + yOffset - (lineDescent - canvas.FontDescent(df)), false, width, new TUIInfo
                            (
                                (flxFont) =>
                                {
                                    Model3 attr = new Model3(flxFont.Style);
                                    return metrics.ImportLessFile(flxFont, zoom * attr.ConsoleOutName * scale);
                                },

                                (flxFont) => ExcelFont.ConvertTextDecoration(flxFont),


                                (uiFont, fontStyle) =>  
                                {
                                    Model3 attr = new Model3(fontStyle);
                                    return  y + attr.BaseCtorCall(canvas, uiFont) - (lineDescent - canvas.FontDescent(uiFont));
                                },


                                (excelColor) => GetColor(xls, excelColor)
                            ));
                            return;
                        }


                        LayoutRenderer renderer = new CloneContext(xls, canvas, metrics, zoom, decoration, x, width, y, 
                            yOffset, text, lineDescent, scale, df, b, (excelColor) => GetColor(xls, excelColor));

                        text.UnicodeBreak (true, renderer);

                    }
                    finally
                    {
                        if(df!= font && df != null)  df.Dispose();
                    }
                }
            }
            finally 
            {
                if (angle != 0) canvas.ResetTransform();
            }
        }

        /// <summary>
        /// The size is scaled, reduced by 0.1 and clamped to at least 1 point. Example: 10 pt at
        /// scale 0.5 gives 4.9. The caller owns the returned font and must dispose it.
        /// </summary>
        private static TUIFont ScaleFont(TUIFont font, double scale)
        {
            double CustomSize = font.SizeInPoints * scale - 0.1;
            if (CustomSize < 1) CustomSize = 1;
            return TUIFont.Create(font.Name, CustomSize, font.Style);
        }

        private static void DrawPlainText(IFlxGraphics canvas, TUIFont font, TUITextDecoration decoration, double x, double y, double width, double yOffset,
            TTextAndUnicodeInfo text, TAdaptativeFormats adaptFormat, TUIBrush brush)
        {
            // Without separators the whole text is drawn in one call.
            if (adaptFormat == null || adaptFormat.Separators == null || adaptFormat.Separators.Length == 0) 
            {
                canvas.DrawString(text, font, decoration, brush, ref x, y + yOffset, false, width, null);
                return;
            }

            DrawBetweenSeparators(canvas, adaptFormat, (string) text.Text, font, decoration, brush, x, y + yOffset, width, text.DefinedReadingOrder(), text.ContextReadingOrder);
        }


        /// <summary>
        /// Draws each segment between separator positions, then advances x by the width of the
        /// segment together with its separator. The separator itself is not drawn, but its space is
        /// kept. Example: "12,345" with a separator at 2 draws "12", advances by the width of
        /// "12,", and draws "345". Separators must be in ascending position order, because each
        /// Substring runs from the previous cut.
        /// </summary>
        private static void DrawBetweenSeparators(IFlxGraphics canvas, TAdaptativeFormats adaptFormat, string text, TUIFont font, TUITextDecoration decoration, TUIBrush brush, double x, double y, double width, TFlxReadingOrder readingOrder, TFlxReadingOrder contextReadingOrder)
        {
            int JustAfter = 0;

            foreach (var p in adaptFormat.Separators)
            {
                if (p.Pos >= text.Length) break;  //the entity is beyond the text, this is a programing error, but well ignore it.

                string k = text.Substring(JustAfter, p.Pos - JustAfter);
                TTextAndUnicodeInfo subt = new TTextAndUnicodeInfo(k, contextReadingOrder);
                canvas.DrawString(subt, font, decoration, brush, ref x, y, false, width, null);
                TTextAndUnicodeInfo et = new TTextAndUnicodeInfo(k + text[p.Pos], contextReadingOrder);
                double w = canvas.MeasureString(et, font, null).Width;
                x += canvas.IncX(w, readingOrder);

                JustAfter = p.Pos + 1;
                // When PosConverter.ODataStyleUrl is true at the separator position, the character
                // after it is skipped as well.
                if (JustAfter - 1 < text.Length && PosConverter.ODataStyleUrl(text, JustAfter - 1))
                    JustAfter++;
            }

            TTextAndUnicodeInfo tEnd = new TTextAndUnicodeInfo(text.Substring(JustAfter), contextReadingOrder);
            // The tail is drawn only if characters remain after the last separator.
            if (JustAfter < text.Length)  canvas.DrawString(tEnd, font, decoration, brush, ref x, y, false, width, null);
        }


        /// <summary>
        /// Nothing is drawn when the text rectangle lies entirely left or right of clipRect, or
        /// when paintClipRect and clipRect do not overlap. Lines are drawn at the coordinates from
        /// WriteFlags.
        /// </summary>
        internal static void GetFieldSig(ExcelFile xls, IFlxGraphics canvas, OAuthReporting metrics, double zoom, bool reverse, TUIRectangle cellRect, TUIRectangle clipRect, TUIRectangle paintClipRect, TUIRectangle textRect, double margin, 
            THFlxAlignment hAlign, TVFlxAlignment vAlign, double angle, TUIColor fontColor, Model3 fontAttributes, TUISize textExtent, MiscExtensions lines, TUIFont font, TUITextDecoration decoration, FirstChrome lineDescents, 
            double[] xs, double[] ys, double scale)
        {

            // The cellRect value is overwritten by IntersectRect before it is used.
            TUIRectangle ir = cellRect;

            if (textRect.Right <= clipRect.Left) return;
            if (textRect.Left >= clipRect.Right) return;


            if (!IntersectRect(paintClipRect, clipRect, out ir)) return;
            double w = 0;


            int lineCount = lines.Count;

            // Justify and distributed vertical alignment add equal space between lines. Example:
            // cell height 100, text height 40, margin 2 and three lines give 28, so lines move
            // down by 0, 28 and 56.
            if (vAlign == TVFlxAlignment.justify || vAlign == TVFlxAlignment.distributed)
            {
                if (lineCount > 1)
                    w = (cellRect.Height - textExtent.Height - 2 * margin) / (lineCount - 1 );
            }

            // If the paint clip fully contains the text (within 0.0001), clipRect is used.
            // Otherwise unrotated and 90-degree text clips to the overlap, and other angles keep
            // clipRect's horizontal range with only the overlap's vertical range.
            if (paintClipRect.Left - 0.0001 <= textRect.Left && paintClipRect.Right + 0.0001 >= textRect.Right && paintClipRect.Top -  0.0001 <= textRect.Top && paintClipRect.Bottom + 0.0001 >= textRect.Bottom)
            {
                canvas.SetClipReplace(clipRect);
            }
            else
            {
                if (angle == 0 || angle == 90)
                    canvas.SetClipReplace(ir);
                else 
                    canvas.SetClipReplace(TUIRectangle.FromLTRB(clipRect.Left, ir.Top, clipRect.Right, ir.Bottom));
            }

            double LeftPlus = 0;

            for (int i = 0; i < lineCount; i++)
            {
                OuterDest bs = lines[i];
                // Only unrotated text is drawn word by word: distributed text always, justify only
                // for lines with MinusAssign set.
                if (angle == 0 && (hAlign == THFlxAlignment.justify && bs.MinusAssign || hAlign == THFlxAlignment.distributed))
                {
                    // The clip is replaced before each justified line.
                    canvas.SetClipReplace(ir);
                    DrawJustifiedLine(xls, canvas, metrics, zoom, reverse, font, decoration, fontColor, ys[i] + LeftPlus, fontAttributes.BaseCtorCall(canvas, font), cellRect, margin, bs.BadSignature, bs.WordNavigator, lineDescents[i], hAlign == THFlxAlignment.distributed, bs.MoreData);
                }
                else
                {
                    // Each line is reordered per call, with new fonts added to the workbook at
                    // scale 1/zoom. The vertical offset comes from the font attributes'
                    // BaseCtorCall.
                    CopyWholeLine(xls, canvas, metrics, zoom, font, decoration, fontColor, xs[i], bs.WordNavigator, ys[i] + LeftPlus, fontAttributes.BaseCtorCall(canvas, font), NumberBasic(bs.BadSignature, reverse, xls, font, decoration, fontColor, 1f / zoom), angle, lineDescents[i], bs.MoreData, scale); 
                }
                // The cumulative offset grows by the justify spacing after each line.
                LeftPlus += w;
            }
        }





    }
}
