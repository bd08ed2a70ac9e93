/*
 * Lays out and draws the text of one cell on a canvas. PagingEnabled measures the text and splits
 * it into lines, and it can resize a wildcard line through FitAdaptativeLine and CtorGoodUri.
 * ForJob then fills one X and one Y origin per line and returns the text's bounding rectangle,
 * taking either the unrotated or the rotated path. VisitTypeIs sets the clip and draws each line,
 * either word by word through DrawJustified or whole through AnyVerb, which splits rich text into
 * font runs. TextLines, X and Y pass from the layout steps to the drawing step, so the calls must
 * run in that order.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal static class TCellTextDrawer
	{
        /// <summary>
        /// Takes the larger left and top and the smaller right and bottom. It returns true only
        /// when the overlap is more than 0.001 wide and tall, so touching rectangles give false.
        /// Example: (0,0,10,10) and (5,5,20,20) give (5,5,10,10) and true.
        /// </summary>
        private static bool Intersect(TUIRectangle Rect1, TUIRectangle Rect2, out TUIRectangle Result)
		{
			Result = TUIRectangle.FromLTRB(Math.Max(Rect1.Left, Rect2.Left), Math.Max(Rect1.Top, Rect2.Top), Math.Min(Rect1.Right, Rect2.Right), Math.Min(Rect1.Bottom, Rect2.Bottom));
			return Result.Left < Result.Right - 0.001 && Result.Top < Result.Bottom - 0.001;
		}

        private static TUIColor GetColor(ExcelFile Workbook, TExcelColor ExcelColor)
        {
            return ExcelColor.ToColor(Workbook, Colors.Black);
        }

        /// <summary>
        /// Decides on the first character whose ResetLastError value is 6 or less: a value of 2 or
        /// less gives false, and 3 to 6 gives true. Characters with larger values are skipped.
        /// Empty text, or text with no deciding character, gives false. ForJob uses the result as
        /// IsRtl.
        /// </summary>
        internal static bool TestInclude(string Text)
        {
            for (int i = 0; i < Text.Length; i++)
            {
                sbyte Direction = Languages.ResetLastError(Text[i]);
                if (Direction <= 2) return false;
                if (Direction <= 6) return true;
            }
            return false;
        }

        /// <summary>
        /// The input instance is returned unchanged when the step is disabled, when the text is
        /// null or shorter than two characters, or when the mapping yields an ordinally equal
        /// string. Otherwise the result is built from the mapped string alone.
        /// </summary>
        internal static TRichString Delete3(TRichString Text, bool Enabled)
        {
            if (!Enabled) return Text;
            if (Text == null) return Text;
            if (Text.Length < 2) return Text;
            MacNewLine Mapper = new MacNewLine(8);

            string Mapped = Mapper.Unmap1(Text.Value);
            if (string.Equals(Text.Value, Mapped, StringComparison.Ordinal)) return Text;

            return new TRichString(Mapped);
        }

        /// <summary>
        /// IsAssetFile returns a permutation in which Order[i] is the source index of display
        /// position i. An identity order returns the original text. Example: Order {2,1,0} turns
        /// "abc" into "cba". The new TRichString is built from the characters only.
        /// </summary>
        internal static TRichString CreateLayout(TRichString Text, bool Reorder)
        {
            if (!Reorder) return Text;
            if (Text == null) return Text;
            if (Text.Length < 2) return Text;

            Languages Layout = new Languages(Text.Value);
            // The whole text is passed as one length.
            int[] Lengths = new int[] { Text.Length };
            
            int[] Order = Layout.IsAssetFile(Lengths);
            bool IsIdentity = true;
            for (int i = 0; i < Order.Length; i++)
            {
                if (Order[i] != i) 
                {
                    IsIdentity = false;
                    break;
                }
            }

            if (IsIdentity) return Text;

            char[] Chars = new char[Order.Length];
            for (int i = 0; i < Chars.Length; i++)
            {
                Chars[i] = Text[Order[i]];
            }


            return new TRichString(new string(Chars));
        }

        /// <summary>
        /// Shifts the rectangle and every line origin by the same amount, so they stay consistent
        /// after ForJob. Y is indexed by X's length, so both arrays must be the same size.
        /// </summary>
        internal static void HasHeader(ref TUIRectangle Rect, double[] X, double[] Y, double Dx, double Dy)
        {
            Rect.Offset(Dx, Dy);
            for (int i = 0; i < X.Length; i++)
            {
                X[i] += Dx;
                Y[i] += Dy;
            }
        }

        /// <summary>
        /// Horizontal text gets the cell width minus both margins. For rotated text, a line's
        /// length is the height left after the margins and one line's projected height, divided by
        /// |sin|. Example: height 100, margin 2, line height 10, angle 30 gives (100 - 4 - 8.66) /
        /// 0.5 = 174.68.
        /// </summary>
        private static double CalcTextWidth(ref TUIRectangle CellRect, double Margin, double Angle, double LineHeight)
        {
            if (Angle == 0) return CellRect.Right - CellRect.Left - 2 * Margin;
            double sigma = Math.Sin(Angle * Math.PI / 180);
            double cosigma = Math.Cos(Angle * Math.PI / 180);
            return (CellRect.Height - 2 * Margin - LineHeight * cosigma) / Math.Abs(sigma);
        }

        /// <summary>
        /// With word wrap or vertical text, the height of "M" sets the line height used for the
        /// available width, and GetStartLine fills TextLines, TextExtent and MaxDescent. Otherwise
        /// the whole text becomes one line that carries its own measured size.
        /// </summary>
        internal static void PagingEnabled(AttrManyRegSym Canvas, IntParser FontData, double Zoom100, TUIRectangle CellRect, double Margin, bool WordWrap, double Angle, bool Vertical, TRichString Text, TUIFont Font, TAdaptativeFormats AdaptFormat, out TUISize TextExtent, out RefValueExpr TextLines, out LeafRefSym MaxDescent)
        {
            // All three outputs are assigned here, so every path returns them set.
            TextExtent = new TUISize(0, 0);
            TextLines = new RefValueExpr();
            MaxDescent = new LeafRefSym();

            double AvailableWidth;
            double LineOffset;
            double MaxHeight;
            if (WordWrap || Vertical)
            {
                MaxHeight = MyEnum.WriteAcl(Canvas, FontData, Zoom100, Font, new TRichString("M"), out LineOffset).Height;
                AvailableWidth = CalcTextWidth(ref CellRect, Margin, Angle, MaxHeight);
                MyEnum.GetStartLine(Canvas, FontData, Zoom100, Text, Font, AvailableWidth, TextLines, out TextExtent, Vertical, MaxDescent, AdaptFormat);						
            }
            else
            {
                TextLines.Add(new MessageChunk(Text, false , 0, 0, AdaptFormat));
		
                double Metric;
                TextExtent = MyEnum.WriteAcl(Canvas, FontData, Zoom100, Font, Text, out Metric);
                // MHWND holds the line width and Milliseconds holds the line height. ForJob and
                // VisitTypeIs read them that way.
                TextLines[0].MHWND = TextExtent.Width;
                TextLines[0].Milliseconds = TextExtent.Height;

                AvailableWidth = CalcTextWidth(ref CellRect, Margin, Angle, TextExtent.Height);
                MaxDescent.Add(Metric);
            }


            if (AdaptFormat != null && AdaptFormat.WildcardPos >= 0)
            {
                // Margins are removed a second time. Example: cell width 100 and margin 2 give 96
                // from CalcTextWidth, and 92 here.
                AvailableWidth -= 2 * Margin;
                if (Vertical) return;
                FitAdaptativeLine(Canvas, FontData, Zoom100, Font, AvailableWidth, TextLines, ref TextExtent);
            }
        }

        /// <summary>
        /// Picks the first line with a wildcard position. A line with no text, or with font runs,
        /// met at or before that line cancels the fit, so only plain text is resized.
        /// </summary>
        private static void FitAdaptativeLine(AttrManyRegSym Canvas, IntParser FontData, double Zoom100, TUIFont Font, double AvailableWidth, RefValueExpr TextLines, ref TUISize TextExtent)
        {
            MessageChunk Target=null;

            foreach (MessageChunk Line in TextLines)
            {
                if (Line.CommandCaches == null || Line.CommandCaches.RTFRunCount > 0)
                    return;

                if (Line.DateOfBirthRow != null && Line.DateOfBirthRow.WildcardPos >= 0)
                {
                    Target = Line;
                    break;
                }
            }
            if (Target == null) return;

            CtorGoodUri (Canvas, FontData, Zoom100, Font, AvailableWidth, ref TextExtent, Target);
        }

        /// <summary>
        /// The character at Pos is the repeat unit. When HostFactory.TestGroup reports a pair at
        /// Pos, the next character joins the unit. The unit is removed first, and the line is
        /// measured. While the width stays below AvailableWidth, that value is kept as best and
        /// another unit is inserted at Pos. Example: "12*" in a cell that fits "12***" ends as
        /// "12***".
        /// </summary>
        internal static void CtorGoodUri(AttrManyRegSym Canvas, IntParser FontData, double Zoom100, TUIFont Font, double AvailableWidth, ref TUISize TextExtent, MessageChunk Line)
        {
            if (Line == null || Line.DateOfBirthRow == null) return;
            int Pos = Line.DateOfBirthRow.WildcardPos;
            if (Pos < 0) return;

            string BestValue;
            string OriginalValue;
            double NewWidth;
            double LastWidth;

            string Value = Line.CommandCaches.ToString();

            // Pos must lie inside Value, or the indexer throws.
            string Pair = string.Empty + Value[Pos];
            if (HostFactory.TestGroup(Value, Pos) && Pos + 1 < Value.Length) Pair += Value[Pos + 1];
            OriginalValue = Value;
            Value = Value.Remove(Pos, Pair.Length);

            // If even the text without the unit is too wide, the unit stays removed and LastWidth
            // keeps the line's previous width.
            BestValue = Value;
            LastWidth = Line.MHWND;
            int i = 0;
            do
            {
                double Descent;
                NewWidth = MyEnum.WriteAcl(Canvas, FontData, Zoom100, Font, new TRichString(Value), out Descent).Width;
                if (NewWidth < AvailableWidth)
                {
                    BestValue = Value;
                    LastWidth = NewWidth;
                    Value = Value.Insert(Pos, Pair);
                }
                i++;
            }
            while (i <= 1000 && NewWidth < AvailableWidth);

            Line.CommandCaches = new TRichString(BestValue);
            // The format is told how many characters moved at Pos. Example: "12*" growing to
            // "12***" calls Succeed(2, 2).
            if (OriginalValue.Length > BestValue.Length) Line.DateOfBirthRow.TestFindAll(Pos, OriginalValue.Length - BestValue.Length);
            if (OriginalValue.Length < BestValue.Length) Line.DateOfBirthRow.Succeed(Pos, BestValue.Length - OriginalValue.Length);	

            Line.MHWND = LastWidth;
            // TextExtent only grows here. A shrunken line leaves the overall width unchanged.
            if (TextExtent.Width < LastWidth) TextExtent.Width = LastWidth;
        }

        /// <summary>
        /// Justified and distributed vertical alignment force a spacing of 1, because VisitTypeIs
        /// spreads the leftover height itself. HPos is passed by ref because the unrotated path may
        /// overwrite it for General cells. SinAlpha and CosAlpha are used only by the rotated path.
        /// </summary>
        internal static TUIRectangle ForJob(out double[] X, out double[] Y, TRichString Text, CV_SourceFile VPos, ref ListExtensions HPos, double Indent, double Angle, TUIRectangle CellRect, double Margin, TUISize TextExtent, bool IsGeneral, bool CenterGeneral, double SinAlpha, double CosAlpha, RefValueExpr TextLines, double LineSpacing, TVFlxAlignment VJustify)
        {
            double Spacing = VJustify == TVFlxAlignment.distributed || VJustify == TVFlxAlignment.justify ? 1:LineSpacing;
            bool IsRtl = TestInclude(Text.ToString());

            X = new double[TextLines.Count];
            Y = new double[TextLines.Count];
            return Angle == 0?
                CalcUnrotatedCoords(X, Y, VPos, ref HPos, Indent, ref CellRect, Margin, ref TextExtent, IsGeneral, CenterGeneral, IsRtl, TextLines, Spacing):
                CalcRotatedCoords(X, Y, VPos, HPos, Angle, ref CellRect, Margin, IsGeneral, SinAlpha, CosAlpha, TextLines, Spacing);
        }

        /// <summary>
        /// Y[i] is a baseline: the top of the line plus its height. hs is the block height, made of
        /// the last line's height plus the rest of the extent times the spacing. Example: extent
        /// height 30, three 10-high lines and spacing 1.5 give hs = 10 + 20 * 1.5 = 40.
        /// </summary>
        private static TUIRectangle CalcUnrotatedCoords(double[] X, double[] Y, CV_SourceFile VPos, ref ListExtensions HPos, double Indent, ref TUIRectangle CellRect, double Margin, ref TUISize TextExtent, bool IsGeneral, bool CenterGeneral, bool IsRtl, RefValueExpr TextLines, double LineSpacing)
        {
            TUIRectangle Result;
			double rs = 0; 
			double min = 0; 
			double hs = Y.Length<1 ? TextExtent.Height: TextLines[Y.Length - 1].Milliseconds + (TextExtent.Height - TextLines[Y.Length - 1].Milliseconds) * LineSpacing;
			for (int i = 0; i < X.Length; i++) 
			{
                switch (VPos)
				{
                    case CV_SourceFile.UsingClauses:
						Y[i] = rs + CellRect.Top + Margin + TextLines[i].Milliseconds;
						break;
                    case CV_SourceFile.ParentVisitor:
						// Centers the whole block hs, not just this line, in the cell.
						Y[i] = rs + (CellRect.Top + CellRect.Bottom - hs) / 2 + TextLines[i].Milliseconds;
						break;
					default: 
						Y[i] = rs + CellRect.Bottom - Margin - hs + TextLines[i].Milliseconds;
						break;
				}
				// rs accumulates the offset from the first line to the next one.
				rs += TextLines[i].Milliseconds * LineSpacing;


                // For General cells, IsRtl selects the right-edge branch. CenterGeneral selects
                // the centered branch and wins because it is applied second. HPos is updated so
                // the caller sees the choice.
                ListExtensions Align = HPos;
				if (IsGeneral)
				{
					if (IsRtl)
					{
						Align = ListExtensions.NameComparer;
						HPos = Align;
					}
					if (CenterGeneral)
					{
						Align = ListExtensions.Intrusive;
						HPos = Align;
					}
				}
                switch (Align)
				{
                    case ListExtensions.NameComparer:
						X[i] = CellRect.Right - Margin - TextLines[i].MHWND - Indent;
						break;
                    case ListExtensions.Intrusive:
						X[i] = (CellRect.Left + CellRect.Right - TextLines[i].MHWND) / 2;
						break;
					default:
						// Left alignment adds the margin, a fixed 0.72 and the indent.
						X[i] = CellRect.Left + Margin + 0.72 + Indent;
						break;
				}

				// min tracks the leftmost line start, which becomes the rectangle's left edge. The
				// rectangle's width is the total TextExtent.Width.
				if (i == 0 || min > X[i]) min = X[i];
			}

			// Top is the first line's top, found by subtracting its height from its baseline.
			double Top = Y.Length < 1 ? CellRect.Top + Margin : Y[0] - TextLines[0].Milliseconds;
			Result = new TUIRectangle(min, Top, TextExtent.Width,hs);
			return Result;

        }

        /// <summary>
        /// For General cells, 90 and negative angles other than -90 use the right-edge branch.
        /// Other positive angles and -90 use SomeProp, which falls into the default left-edge
        /// branch. The first loop builds the relative line origins and finds leftBarrier, the shift
        /// that aligns the block. The second loop applies that shift and unions the line bounds
        /// into the result.
        /// </summary>
        private static TUIRectangle CalcRotatedCoords(double[] X, double[] Y, CV_SourceFile VPos, ListExtensions HPos, double Angle, ref TUIRectangle CellRect, double Margin, bool IsGeneral, double SinAlpha, double CosAlpha, RefValueExpr TextLines, double LineSpacing)
        {
			double leftBarrier;
			double xt, yt;
            ListExtensions Align = HPos;
			if (IsGeneral)
			{
				if (Angle == 90) 
				{
                    Align = ListExtensions.NameComparer;
				}
				else if (Angle > 0) 
				{
                    Align = ListExtensions.SomeProp;
				}
				else if (Angle == -90) 
				{
                    Align = ListExtensions.SomeProp;
				}
                else Align = ListExtensions.NameComparer;
			}

            leftBarrier = 0;
			double ffromx = 0, ffromy = 0;
			yt = 0;
			xt = 0;

			#region General Coord
			for (int i = 0; i < TextLines.Count; i++)
			{
				double LineH = TextLines[i].Milliseconds * CosAlpha;
                double LineW = TextLines[i].MHWND * SinAlpha;
                // Extent is the vertical space a rotated line takes: the projected width plus the
                // projected height.
                double Extent = Math.Abs(LineW) + LineH;

				switch (VPos)
				{
                    case CV_SourceFile.UsingClauses:
                        Y[i] = CellRect.Top + Margin + Extent;
						break;
                    case CV_SourceFile.ParentVisitor:
                        Y[i] = (CellRect.Top + CellRect.Bottom + Extent) / 2;
						break;
					default:
                        Y[i] = CellRect.Bottom - Margin;
						break;
				}

				// For negative angles the anchor moves up by the extent, so the text runs downward
				// from it.
				if (Angle < 0) Y[i] -= Extent;


				double consth = TextLines[i].MHWND * CosAlpha;
				double constv = TextLines[i].Milliseconds * SinAlpha;

				if (i > 0) 
				{
                    // The distance between parallel lines is the line height divided by sin.
                    // Positive angles use the current line's height and negative angles use the
                    // previous one.
                    int Prev = Angle > 0 ? i: i - 1;
					xt = TextLines[Prev].Milliseconds / SinAlpha;
					yt += xt;
				}

				X[i] = yt;

				// This compensates for different vertical anchors, so a line anchored higher or
				// lower is shifted along the slant.
				if (i > 0) X[i] += (Y[0] - Y[i]) * CosAlpha / SinAlpha;

                switch (Align)
				{
                    case ListExtensions.NameComparer:    
						double RightEdge = X[i] + consth;
						// Only a line reaching further right than all earlier ones moves
						// leftBarrier. The rightmost edge is placed at the right margin.
						if (RightEdge <= ffromx && i != 0) continue;
						ffromx = RightEdge;
						leftBarrier = CellRect.Right - Margin - RightEdge;
						break;
                    case ListExtensions.Intrusive:    
						double d1 = X[i] + consth;
						if (d1 > ffromx || i == 0) ffromx = d1;
						double d2 = X[i] - Math.Abs(constv);
						if (d2 < ffromy || i == 0) ffromy = d2;
						
						// Centering needs both extremes, so leftBarrier is set only after the last
						// line.
						if (i != TextLines.Count - 1) continue;
						
						if (Angle > 0) 
						{
							double left = TextLines[0].Milliseconds * SinAlpha;
							leftBarrier = (CellRect.Left + CellRect.Right - (ffromx - ffromy)) / 2 + left;
						} 
						else 
						{
							double right = TextLines[0].MHWND * CosAlpha;
							leftBarrier = (CellRect.Left + CellRect.Right + (ffromx - ffromy)) / 2 - right;
						}
						break;
					default:
						double d = X[i] - Math.Abs(constv);
						// Only a line starting further left than all earlier ones moves
						// leftBarrier. The leftmost edge is placed at the left margin.
						if (d >= ffromy && i != 0) continue;
						ffromy = d;
						leftBarrier = CellRect.Left + Margin - d;
						break;
				}
			}
			#endregion

			#region Coord Translation 
			double dx = 0, dy = 0, fx =0, fy = 0;
			for (int i = 0; i < TextLines.Count; i++)
			{	
				X[i] += leftBarrier;

                double w = TextLines[i].MHWND * CosAlpha;
				double h = TextLines[i].Milliseconds * SinAlpha;
				//Translation
				double tdx = TextLines[i].Milliseconds * CosAlpha;
				double tdy = TextLines[i].MHWND * SinAlpha;

				// The first line initialises the bounds, and later lines widen them.
				if (i == 0) GetLineBounds(X[i], Y[i], Angle, w, h, tdx, tdy, out dx, out dy,out fx, out fy);
				else
				{
                    double lx, ly, rx, ry;
                    GetLineBounds(X[i], Y[i], Angle, w, h, tdx, tdy, out lx, out ly, out rx, out ry);
					dx = Math.Min(dx, lx);
					fx = Math.Max(fx, rx);
					dy = Math.Min(dy, ly);
					fy = Math.Max(fy, ry);
				}

				// Negative angles move the drawing origin by the line's height components after
				// the bounds are taken, so the bounds use the unshifted origin.
				if (Angle < 0) 
				{
					Y[i] += tdx;
					X[i] += h;
				}							

			}
			#endregion
				
			return TUIRectangle.FromLTRB(dx, dy, fx, fy);
        }

        /// <summary>
        /// Left extends by the projected height and Right by the projected width. Positive angles
        /// rise from Y by both vertical projections. Negative angles end at Y - Tdy + Tdx, which
        /// lies below Y when Tdy is negative.
        /// </summary>
        private static void GetLineBounds(double X, double Y, double Angle, double W, double H, double Tdx, double Tdy, out double Left, out double Top, out double Right, out double Bottom)
        {
            Left = X - Math.Abs(H);
            Right = X + W;
			
			if (Angle > 0)
			{
				Top = Y - Tdy - Tdx;
                Bottom = Y;
			}
			else
			{
				Top = Y;
                Bottom = Y - Tdy + Tdx;
			}				
        }

        /// <summary>
        /// The text is split at spaces, and each token keeps its trailing space. The gap is (cell
        /// width - 2 - 2*margin - line width) / (tokens - 1). Example: cell 100, margin 2, width 60
        /// and 3 tokens give gaps of 17. Tokens come from the reordered text.
        /// </summary>
        private static void DrawJustified(ExcelFile Workbook, AttrManyRegSym Canvas, IntParser FontData, double Zoom100, bool Reorder, TUIFont Font, TUIColor FontColor, double Y, double YOffset, TUIRectangle CellRect, double Margin, TRichString Text, double TextWidth, double LineDescent, bool Distributed, TAdaptativeFormats AdaptFormat)
        {
            List<TRichString> Tokens = new List<TRichString>();
            Text = CreateLayout(Text, Reorder);

            string Value = Text.Value;
            int Start = 0;
            // Consecutive spaces yield tokens that are a single space.
            for (int Last = 0; (Last = Value.IndexOf(' ', Start)) >= 0; Start = Last + 1)
            {
                Tokens.Add(Text.Substring(Start, Last - Start + 1));
            }
            if (Start < Value.Length) Tokens.Add(Text.Substring(Start));

            double W;
            double UjbaterWidth = TextWidth;
            
            double MinespaceBetweenWords = 0;
            // The gap is negative when the line is wider than the cell, and then it is not added.
            if (Tokens.Count - 1 > 0) MinespaceBetweenWords = (CellRect.Width - 2 - 2 * Margin - UjbaterWidth ) / (Tokens.Count - 1);
            
            double X = CellRect.Left + 1 + Margin;

            //A single word is centered when the text is distributed.
            if (Tokens.Count == 1)
            {
                if (Distributed) X = (CellRect.Left + CellRect.Right - UjbaterWidth) / 2;
            }

            foreach (TRichString Token in Tokens)
            {
                AnyVerb(Workbook, Canvas, FontData, Zoom100, Font, FontColor, X, Y, YOffset, Token, 0, LineDescent, AdaptFormat);
                X += MyEnum.WriteAcl(Canvas, FontData, Zoom100, Font, Token, out W).Width;
                if (MinespaceBetweenWords > 0) X += MinespaceBetweenWords;
            }
        }

        /// <summary>
        /// Draws one line with its left baseline at X, Y. For a nonzero angle, PutConvention runs
        /// first and ResetDatabase runs in finally, so the pair stays balanced even if drawing
        /// throws. GetHistory gets X, Y and the angle. Rich text is drawn piece by piece, and X
        /// advances by each piece's measured width.
        /// </summary>
        internal static void AnyVerb(ExcelFile Workbook, AttrManyRegSym Canvas, IntParser FontData, double Zoom100, TUIFont Font, TUIColor FontColor, double X, double Y, double YOffset, TRichString Text, double Angle, double LineDescent, TAdaptativeFormats AdaptFormat)
		{
			// Empty text returns before PutConvention, so no reset is needed.
			if (Text.Length == 0) return;
			if (Angle != 0) Canvas.PutConvention();
			try
			{			
				if (Angle != 0) Canvas.GetHistory(X, Y, Angle);
                using (TUIBrush Brush = TUISolidBrush.Create(FontColor))
				{

					if (Text.RTFRunCount == 0) 
					{
                        if (AdaptFormat == null || AdaptFormat.Separators == null || AdaptFormat.Separators.Length == 0)
                        {
                            Canvas.TestDistinctId(Text.Value, Font, Brush, X, Y + YOffset);
                        }
                        else
                        {
                            DrawWithSeparators(Canvas, AdaptFormat, Text.Value, Font, Brush, X, Y + YOffset);
                        }
                    }
                    else
                    {
                        TUISize Size;
                        // Text before the first run uses the base font. It is shifted by
                        // LineDescent minus the font's OneWayBind value.
                        string FirstPart = Text.Value.Substring(0, Math.Min(Text.RTFRun(0).FirstChar, Text.Value.Length));
                        if (FirstPart.Length > 0)
                        {
                            Size = Canvas.RunEncodeTest(FirstPart, Font, new TPointF(X, Y));
                            Canvas.TestDistinctId(FirstPart, Font, Brush, X, Y + YOffset - (LineDescent - Canvas.OneWayBind(Font)));
                            X += Size.Width;
                        }
                        for (int i = 0; i < Text.RTFRunCount - 1; i++)
                        {
                            TFlxFont RunFont = Text.GetFont(Text.RTFRun(i).FontIndex);

                            HttpMethod RunFontData = new HttpMethod(RunFont.Style);
                            // Each run's font is resized by Zoom100 times the style factor
                            // CallerFilePath, and its color comes from the workbook.
                            TUIFont RunUIFont = FontData.ResizeItem(RunFont, Zoom100 * RunFontData.CallerFilePath);
                            using (TUIBrush RunBrush = TUISolidBrush.Create(GetColor(Workbook, RunFont.Color)))
                            {
                                int Start = Text.RTFRun(i).FirstChar;
                                // A run covers the text from its FirstChar up to the next run's
                                // FirstChar. Both ends are clamped to the length, so a start past
                                // the end yields an empty part.
                                if (Start >= Text.Length) Start = Text.Length;
                                int Len = Text.RTFRun(i + 1).FirstChar;
                                if (Len >= Text.Length) Len = Text.Length;
                                Len = Len - Start;
                                string Part = Text.Value.Substring(Start, Len);
                                Size = Canvas.RunEncodeTest(Part, RunUIFont, new TPointF(X, Y));
                                Canvas.TestDistinctId(Part, RunUIFont, RunBrush, X, Y + RunFontData.RecoverJobs(Canvas, RunUIFont) - (LineDescent - Canvas.OneWayBind(RunUIFont)));
                                X += Size.Width;
                            }
                        }

                        TFlxFont LastFont = Text.GetFont(Text.RTFRun(Text.RTFRunCount - 1).FontIndex);
                        HttpMethod LastFontData = new HttpMethod(LastFont.Style);
                        TUIFont LastUIFont = FontData.ResizeItem(LastFont, Zoom100 * LastFontData.CallerFilePath);
                        using (TUIBrush LastBrush = TUISolidBrush.Create(GetColor(Workbook, LastFont.Color)))
                        {
                            int LastStart = Text.RTFRun(Text.RTFRunCount - 1).FirstChar;
                            if (LastStart >= Text.Length) LastStart = Text.Length;
                            // The last run extends to the end of the text, or is empty when its
                            // start lies beyond it.
                            string LastPart = LastStart >= Text.Length ? string.Empty : Text.Value.Substring(LastStart);
                            Size = Canvas.RunEncodeTest(LastPart, LastUIFont, new TPointF(X, Y));
                            Canvas.TestDistinctId(LastPart, LastUIFont, LastBrush, X, Y + LastFontData.RecoverJobs(Canvas, LastUIFont)- (LineDescent - Canvas.OneWayBind(LastUIFont)));
                        }
                    }
				}
			}
			finally
			{
				if (Angle != 0) Canvas.ResetDatabase();
			}
		}

        /// <summary>
        /// Each piece before a separator is drawn without its separator character. X then advances
        /// by the width of the piece plus that character, which leaves space for it. If TestGroup
        /// reports a pair at the separator, the following character is also skipped. Positions must
        /// ascend, or Substring gets a negative length. The loop stops at the first position at or
        /// past the end.
        /// </summary>
        private static void DrawWithSeparators(AttrManyRegSym Canvas, TAdaptativeFormats AdaptFormat, string Text, TUIFont Font, TUIBrush Brush, double X, double Y)
        {
            int LastSeparator = 0;

            foreach (TCharAndPos Separator in AdaptFormat.Separators)
            {
                if (Separator.Pos >= Text.Length) break;
                string st = Text.Substring(LastSeparator, Separator.Pos - LastSeparator);
                Canvas.TestDistinctId(st, Font, Brush, X, Y);
                LastSeparator = Separator.Pos + 1;
                X += Canvas.ShortName(st + Text[Separator.Pos], Font).Width;
                if (LastSeparator - 1 < Text.Length && HostFactory.TestGroup(Text, LastSeparator - 1)) LastSeparator++;
            }

            if (LastSeparator < Text.Length)
            {
                Canvas.TestDistinctId(Text.Substring(LastSeparator), Font, Brush, X, Y);
            }
        }

        /// <summary>
        /// Draws only when the text overlaps the clip horizontally and the containing rectangle
        /// intersects it. X, Y, TextLines and MaxDescent must come from the earlier layout steps
        /// for the same text.
        /// </summary>
        internal static void VisitTypeIs(ExcelFile Workbook, AttrManyRegSym Canvas, IntParser FontData, double Zoom100, bool Reorder, ref TUIRectangle CellRect, ref TUIRectangle ClipRect, ref TUIRectangle ContainingRect, ref TUIRectangle TextRect, double Margin, THFlxAlignment HJustify, TVFlxAlignment VJustify, double Angle, TUIColor FontColor, HttpMethod FontMetrics, TRichString Text, TUISize TextExtent, RefValueExpr TextLines, TUIFont Font, LeafRefSym MaxDescent, double[] X, double[] Y)
		{
			TUIRectangle Clip = CellRect;
            if (TextRect.Right > ClipRect.Left && TextRect.Left < ClipRect.Right && Intersect(ContainingRect, ClipRect, out Clip))
			{
                double ExtraSpacing = 0;

                int Count = TextLines.Count;
                if (VJustify == TVFlxAlignment.justify || VJustify == TVFlxAlignment.distributed)
                {
                    // Leftover height is shared between the gaps. Example: cell height 100, extent
                    // 40, margin 2 and 3 lines give gaps of (100 - 40 - 4) / 2 = 28.
                    if (Count > 1) ExtraSpacing = (CellRect.Height - TextExtent.Height - 2 * Margin) / (Count - 1);
                }


                double ERROR_INCLUSIVE = 0.0001;
                // Text that fits inside the containing rectangle, within 0.0001, is clipped only
                // by ClipRect. Horizontal and 90-degree text that overflows is clipped to the
                // intersection. Other angles keep ClipRect's width and use only the intersection's
                // top and bottom.
                if (ContainingRect.Left - ERROR_INCLUSIVE <= TextRect.Left && ContainingRect.Right + ERROR_INCLUSIVE >= TextRect.Right && ContainingRect.Top - ERROR_INCLUSIVE <= TextRect.Top && ContainingRect.Bottom + ERROR_INCLUSIVE >= TextRect.Bottom)
                {
                    Canvas.ConvertBack(ClipRect);
                }
                else if (Angle == 0 || Angle == 90)
                {
                    Canvas.ConvertBack(Clip);
                }
                else
                {
                    Canvas.ConvertBack(TUIRectangle.FromLTRB(ClipRect.Left, Clip.Top, ClipRect.Right, Clip.Bottom));
                }

                double AccumulatedSpacing = 0;
                for (int i = 0; i < Count; i++)
                {
					MessageChunk Line = TextLines[i];

                    // Only unrotated text is drawn word by word: distributed text always, justified
                    // text only on lines of that kind.
                    if (Angle == 0 && (HJustify == THFlxAlignment.justify && Line.IsImplicit || HJustify == THFlxAlignment.distributed))
                    {
                        // Word-by-word lines are always clipped to the intersection.
                        Canvas.ConvertBack(Clip);
                        DrawJustified(Workbook, Canvas, FontData, Zoom100, Reorder, Font, FontColor, Y[i] + AccumulatedSpacing, FontMetrics.RecoverJobs(Canvas, Font), CellRect, Margin, Line.CommandCaches, Line.MHWND, MaxDescent[i],HJustify == THFlxAlignment.distributed, Line.DateOfBirthRow);
                    }
                    else
                    {
                        AnyVerb(Workbook, Canvas, FontData, Zoom100, Font, FontColor, X[i], Y[i] + AccumulatedSpacing, FontMetrics.RecoverJobs(Canvas, Font), CreateLayout(Line.CommandCaches, Reorder), Angle, MaxDescent[i], Line.DateOfBirthRow);
                    }

                    // Each later line moves down by one more gap.
                    AccumulatedSpacing += ExtraSpacing;
				}
			}
		}

	}
}
