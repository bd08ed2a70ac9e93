/*
 * Lays out and draws cell text for rendering. BuildRequest breaks the text into lines (a
 * FactoryHelper of StartOption entries), measures their total extent and per-line descents, and
 * can pad a wildcard character until the line fills the available width. StringifyHtml turns those
 * lines into per-line X and Y origins and a bounding rectangle, for horizontal or rotated text.
 * InfoFormat then sets clipping and draws each line, spreading justified or distributed lines
 * through DrawJustifiedText and sending the rest to GetUndoStack. OnRealized reorders
 * right-to-left text by embedding levels and rebuilds its font runs. InfoFormat expects X and Y
 * arrays holding one entry per line in TextLines, as StringifyHtml fills them.
 */
using System;

using FlexCel.Core;
using System.Collections.Generic;

#pragma warning disable 1591
namespace FlexCel.Render
{
	/// <summary>
	/// Utility class that has common code between several classes in the Render namespace.
	/// </summary>
	/// <remarks>Do not use this class directly from your code, it may be changed or removed in future releases.</remarks>
	static class JobFile
	{

		#region Text Rendering


		/// <summary>
		/// Result is set even when the rectangles do not overlap, and it may then be inverted. The
		/// method returns true only when the overlap is wider and taller than 0.001. For example,
		/// (0,0,10,10) and (10,0,20,10) give Left = Right = 10, so the result is false.
		/// </summary>
		private static bool Intersect(TUIRectangle Rect1, TUIRectangle Rect2, out TUIRectangle Result)
		{
			Result = TUIRectangle.FromLTRB(Math.Max(Rect1.Left, Rect2.Left), Math.Max(Rect1.Top, Rect2.Top),
				Math.Min(Rect1.Right, Rect2.Right), Math.Min(Rect1.Bottom, Rect2.Bottom));
			return (Result.Left < Result.Right - 0.001 && Result.Top < Result.Bottom - 0.001);
		}

		#endregion

		private static TUIColor GetColor(ExcelFile Workbook, TExcelColor Color)
		{
			// Colors.Black is passed as the default argument of ToColor when the Excel colour is
			// resolved against the workbook.
			return Color.ToColor(Workbook, Colors.Black);
		}

		internal static TRichString SortProperties(TRichString Text, bool Reverse, TFlxReadingOrder ReadingOrder, WriteResult Converter)
		{
			// Null text, a false Reverse flag, or text shorter than two characters comes back as
			// the same instance, with no conversion done.
			if ((Text == null) || (Reverse == false) || (Text.Length < 2)) return Text;

			string NewText = Converter.BuildNodeData(Text.Value);
            // When the converter leaves the plain value unchanged, the original rich string is
            // returned, so its formatting runs are kept. A changed value is rebuilt from the plain
            // string only, with no runs.
            if (String.Equals(Text.Value, NewText, StringComparison.Ordinal))
            {
                return Text;
            }


			return new TRichString(NewText);
		}


		internal static FlexCel.Core.CecilLoader OnRealized(FlexCel.Core.CecilLoader Text, bool Reverse, ExcelFile Workbook, TUIFont AFont, TUITextDecoration ADecoration, TUIColor AColor, double FontScale)
		{
			if (!Reverse) return Text;
			if (Text == null) return null;

            // Text without Configurators, or with TestString below 2, has nothing to reorder and
            // is returned unchanged.
            if (Text.Configurators == null || Text.TestString < 2) return Text;

			// The reading order is mapped to the direction value given to RestHelper: -1 for
			// context, 0 for left-to-right and 1 for right-to-left. Any other value keeps -1.
			sbyte NewDir = -1;
			switch (Text.OffsetPolygons())
			{
				case TFlxReadingOrder.Context:
					NewDir = -1;
					break;
				case TFlxReadingOrder.LeftToRight:
					NewDir = 0;
					break;
				case TFlxReadingOrder.RightToLeft:
					NewDir = 1;
					break;
			}

			RestHelper Bidi = new RestHelper(Text.Configurators.Value, NewDir);
			// IdxMap[i] is the source index of the character shown at visual position i. Levels
			// holds the level of each source character and is indexed through IdxMap.
			var IdxMap = Bidi.ProduceEvents(new int[]{Text.TestString});
			sbyte[] Levels = Bidi.NextLine;

			bool HasReverse = false;

			// An identity map means no character moves. The original text is then returned, which
			// avoids rebuilding the string and its runs.
			for (int i = 0; i < IdxMap.Length; i++)
			{
				if (IdxMap[i] != i) {HasReverse = true; break;}
			}

			if (HasReverse == false) return Text;

			char[] StrChars = new char[IdxMap.Length];
            List<TRTFRun> Runs = new List<TRTFRun>();
            int CurrFont = -1;
            // This count of formatting runs bounds the run index that GetFontForChar returns.
            // Despite its name, it is not a character count.
            int TextLength = Text.Configurators.RTFRunCount;
			for (int i = 0; i < StrChars.Length; i++)
			{
				// Each output character is taken from its source position and passed through
				// LinearStraight.TryWriteLock. The flag comes from that character's level.
				StrChars[i] = LinearStraight.TryWriteLock(Text.Configurators[IdxMap[i]], ShouldReverse(Levels[IdxMap[i]]));

                //Assign fonts
                int FontIndex = Text.Configurators.GetFontForChar(IdxMap[i]);
                // A character with no font after position 0 falls back to a font built from AFont,
                // AColor and ADecoration and added to the workbook. CurrFont makes sure a run is
                // only added when the font actually changes.
                if (FontIndex == -1 && i > 0) //start of a new paragraph, but no font information for this one.
                {
                    //Get the font for the default tag.
                    int TagFontIndex = GetFontIndex(Workbook, AFont, AColor, ADecoration, FontScale);
                    if (CurrFont != TagFontIndex)
                    {
                        if (TagFontIndex >= 0) Runs.Add(new TRTFRun(i, TagFontIndex));

                        CurrFont = TagFontIndex;
                    }
                }

                // A new run starts only where the font differs from the previous character's font.
                // For example, visual positions 0–2 in font 5 and 3–4 in font 7 give the runs
                // (0,5) and (3,7).
                if (FontIndex >= 0 && FontIndex < TextLength)
                {
                    int ReversedFontIndex = Text.Configurators.RTFRun(FontIndex).FontIndex;
                    if (CurrFont != ReversedFontIndex)
                    {
                        if (ReversedFontIndex >= 0) Runs.Add(new TRTFRun(i, ReversedFontIndex));
                        CurrFont = ReversedFontIndex;
                    }
                }
			}

			// The rebuilt text keeps the original reading order value (OriginalMethod) of the
			// input.
			return new CecilLoader(new TRichString(new string(StrChars), Runs, Workbook), Text.OriginalMethod);
		}

		/// <summary>
		/// Returns true only for levels 3 to 6 inclusive. Negative or higher levels leave the
		/// character unchanged.
		/// </summary>
		private static bool ShouldReverse(sbyte Level)
		{
			//Only reverse characters that represent letters, numbers and punctuation.
			return Level >=3 && Level <= 6;
		}

		/// <summary>
		/// Returns whatever index Workbook.AddFont gives for the font built from these UI
		/// attributes. OnRealized calls it each time a character after the first lacks a font.
		/// </summary>
		static int GetFontIndex(ExcelFile Workbook, TUIFont AFont, TUIColor AColor, TUITextDecoration ADecoration, double FontScale)
		{
			TFlxFont Font = ExcelFont.CreateFont(AFont, AColor, ADecoration, FontScale);
            return Workbook.AddFont(Font);
		}

		/// <summary>
		/// Moves the rectangle and every point by the same offset. Y must have at least as many
		/// entries as X.
		/// </summary>
		internal static void ScanGetter(ref TUIRectangle Rect, double[] X, double[] Y, double Dx, double Dy)
		{
			Rect.Offset(Dx, Dy);
			for (int i = 0; i < X.Length; i++)
			{
				X[i] += Dx;
				Y[i] += Dy;
			}
		}

		/// <summary>
		/// CellRect is passed by reference but is never modified. Alpha 0 is handled first, so the
		/// division by |sin| only happens for a nonzero angle.
		/// </summary>
		private static double GetAvailableWidth(ref TUIRectangle CellRect, double Margin, double Alpha, double FontHeight)
		{
			if (Alpha == 0) return (CellRect.Right - CellRect.Left - 2 * Margin);
			double SinA = Math.Sin(Alpha * Math.PI / 180.0);
			double CosA = Math.Cos(Alpha * Math.PI / 180.0);

			// For a rotated line, the usable length along the text is the height left after
			// margins and the font's vertical projection, divided by |sin|. For example, height
			// 100, margin 2, alpha 30 and font height 10 give (100 − 4 − 8.66) / 0.5 ≈ 174.7.
			return (CellRect.Height - 2 * Margin - FontHeight * CosA) / Math.Abs(SinA);
		}


		internal static void BuildRequest(MvxConsoleView Canvas, SetOperation FontCache, double Zoom, TUIRectangle CellRect, double Margin, bool MultiLine, double Alpha, bool Vertical, 
			FlexCel.Core.CecilLoader Text, TUIFont AFont, TAdaptativeFormats AdaptFormat, out TUISize TextExtent, out FactoryHelper TextLines, out ViewModel5 Descents)
		{
			TextExtent = new TUISize(0, 0);
			TextLines = new FactoryHelper();
			Descents = new ViewModel5();

			double UpperLimit;
			if (MultiLine || Vertical)
			{
				double A;

				// For wrapped or vertical text, the height that OptionsRoute.IsMissingType returns
				// for CecilLoader.PrefixElement stands in for the line height when the width limit
				// is computed. ParseFloat then fills TextLines, TextExtent and Descents.
				double Xh = OptionsRoute.IsMissingType(Canvas, FontCache, Zoom, AFont, CecilLoader.PrefixElement, out A).Height;
				UpperLimit = GetAvailableWidth(ref CellRect, Margin, Alpha, Xh);
				OptionsRoute.ParseFloat(Canvas , FontCache, Zoom, Text, AFont, UpperLimit, TextLines, out TextExtent, Vertical, Descents, AdaptFormat);
			}
			else
			{
				// Single-line text becomes one StartOption holding the whole text. Its RunningTime
				// and Router are set from the size returned for that text, and the out value is
				// stored as its descent.
				TextLines.Add(new StartOption(Text, false,0,0,AdaptFormat));
				double lm =0;
				TextExtent = OptionsRoute.IsMissingType(Canvas, FontCache, Zoom, AFont, Text, out lm);
				TextLines[0].RunningTime = TextExtent.Width;
				TextLines[0].Router = TextExtent.Height;
				UpperLimit = GetAvailableWidth(ref CellRect, Margin, Alpha, TextExtent.Height);
				Descents.Add(lm);
			}

			// With a wildcard, the limit loses another 2 × Margin. Padding is applied only to
			// horizontal text, because vertical layout does not adjust width.
			if (AdaptFormat != null && AdaptFormat.WildcardPos >= 0)
			{
				UpperLimit -= 2 * Margin;
				if (!Vertical) //only when adjusting width we must add the extra box.
					FillWildcard(Canvas, FontCache, Zoom, AFont, UpperLimit, TextLines, ref TextExtent);
			}		
		}

		/// <summary>
		/// Lines are scanned in order. The scan stops at the first line that has no StaticFields or
		/// has formatting runs, so only plain lines before that point can be padded, and only the
		/// first line with a wildcard is padded.
		/// </summary>
		private static void FillWildcard(MvxConsoleView Canvas, SetOperation FontCache, double Zoom, TUIFont AFont, double MaxWidth, FactoryHelper TextLines, ref TUISize TextExtent)
		{
			StartOption Found = null;
			foreach (StartOption Opt in TextLines)
			{
				if (Opt.StaticFields == null || Opt.StaticFields.Configurators.RTFRunCount > 0) break;
				if (Opt.Poly2Idx != null && Opt.Poly2Idx.WildcardPos >= 0)
				{
					Found = Opt;
					break;
				}
			}

			if (Found == null) return;

			ArrayListTest(Canvas, FontCache, Zoom, AFont, MaxWidth, ref TextExtent, Found);
		}

		/// <summary>
		/// The pad character at wpos is removed, and then reinserted one copy at a time while the
		/// measured width stays below MaxWidth. The last string that fits is kept. For example,
		/// "ab*c" with wpos 2 starts as "abc" and grows to "ab*c", then "ab**c", and so on.
		/// </summary>
		internal static void ArrayListTest(MvxConsoleView Canvas, SetOperation FontCache, double Zoom, TUIFont AFont, double MaxWidth, ref TUISize TextExtent, StartOption Line)
		{
			if (Line == null || Line.Poly2Idx == null) return;
			
			int wpos = Line.Poly2Idx.WildcardPos;

			if (wpos < 0) return;

			double W;
			string S = Line.StaticFields.ToString();
			string PadStr = string.Empty + S[wpos].ToString();
			// When EventSourced.GetLookupName reports true at wpos and a next character exists,
			// the pad unit is two characters long instead of one.
			if (EventSourced.GetLookupName(S, wpos) && wpos + 1 < S.Length)
				PadStr += S[wpos + 1].ToString();

			string InitS = S;
			S = S.Remove(wpos, PadStr.Length);
			string OldSFMT = S;


			// finalw starts at the line's current width. If not even the unpadded text fits, the
			// line width stays unchanged, and so does the text, which stays without its pad.
			double finalw = Line.RunningTime;

			int MaxIter = 0;
			do
			{
				double t;
				W = OptionsRoute.IsMissingType(Canvas, FontCache, Zoom, AFont,
					new FlexCel.Core.CecilLoader(new TRichString(S), Line.StaticFields.OriginalMethod), out t).Width;
				if (W < MaxWidth)
				{
					OldSFMT = S;
					finalw = W;
					S = S.Insert(wpos, PadStr);
				}

				MaxIter++;
			}
			while (MaxIter <= 1000 && W < MaxWidth); //we limit the number of iterations so if there is a bug when computing, this wont try forever.

            // The wildcard format is told how many characters were removed (CompareFloat) or
            // inserted (LoggedCatch) at wpos, so that its positions stay consistent with the new
            // text.
            Line.StaticFields = new FlexCel.Core.CecilLoader(new TRichString(OldSFMT), Line.StaticFields.OriginalMethod);
			if (InitS.Length > OldSFMT.Length) Line.Poly2Idx.CompareFloat(wpos, InitS.Length - OldSFMT.Length);
            if (InitS.Length < OldSFMT.Length) Line.Poly2Idx.LoggedCatch(wpos, OldSFMT.Length - InitS.Length);

			Line.RunningTime = finalw;

			if (TextExtent.Width < finalw) TextExtent.Width = finalw;
		}


		#region StringPaint
		internal static TUIRectangle StringifyHtml(out double[] X, out double[] Y, FlexCel.Core.CecilLoader Text, ByteSerializer VAlign, ref UnassignSeat HAlign, 
			double Indent, double Alpha, TUIRectangle CellRect, double Margin, TUISize TextExtent, bool GeneralAlign, bool CenterAlign, double SinAlpha, double CosAlpha, FactoryHelper TextLines, double LineGap,
			TVFlxAlignment CellVAlign, bool RightToLeft)
		{
			// Justified and distributed vertical alignment use a gap factor of 1, because
			// InfoFormat adds the extra spacing between lines itself through BottomDelta.
			double G2 = CellVAlign == TVFlxAlignment.distributed || CellVAlign == TVFlxAlignment.justify ? 1 : LineGap;

			X = new double[TextLines.Count];
			Y = new double[TextLines.Count];

			// Text.FaultedReason is passed as the RightAlign flag used for general alignment.
			// Alpha 0 goes to the horizontal path, which also keeps SinAlpha divisions out of it.
			if (Alpha == 0) return AlignHorizontalText(X, Y, VAlign, ref HAlign, Indent, 
				ref CellRect, Margin, ref TextExtent, GeneralAlign, CenterAlign, Text.FaultedReason, TextLines, G2);
			return AlignRotatedText(X, Y, VAlign, HAlign, Alpha, ref CellRect, Margin, 
				GeneralAlign, SinAlpha, CosAlpha, TextLines, G2, RightToLeft);
		}


		private static TUIRectangle AlignHorizontalText(double[] X, double[] Y, 
            ByteSerializer VAlign, ref UnassignSeat HAlign, double Indent, ref TUIRectangle CellRect, double Margin, ref TUISize TextExtent, bool GeneralAlign, bool CenterAlign,
			bool RightAlign, FactoryHelper TextLines, double LineGap)
		{
			double CurY = 0;

			double MinX = 0;
			// UsedH is the last line's height plus the remaining extent scaled by LineGap. For
			// example, three lines of height 10 with extent 30 and gap 1.2 give 10 + 20 × 1.2 =
			// 34. With no lines, it is the full extent.
			double UsedH = Y.Length < 1 ? TextExtent.Height : TextLines[Y.Length - 1].Router + (TextExtent.Height - TextLines[Y.Length - 1].Router) * LineGap;

			for (int i = 0; i < X.Length; i++)
			{ 
				switch (VAlign)
				{
					case (ByteSerializer.HwndParent):
						// Y[i] is the bottom of line i: CurY plus the block's top for the chosen
						// vertical alignment, plus the line height Router. CurY advances by each
						// line's height times LineGap.
						Y[i] = CurY + CellRect.Top + Margin + TextLines[i].Router;
						break;
					case (ByteSerializer.ConferenceCode):
						Y[i] = CurY + (CellRect.Top + CellRect.Bottom - UsedH)/2 + TextLines[i].Router;
						break;
					default:
						Y[i] = CurY + CellRect.Bottom - Margin - UsedH + TextLines[i].Router;
						break;
				}

				CurY += TextLines[i].Router * LineGap;
				UnassignSeat EffectiveAlignment = HAlign;

				// General alignment writes the chosen alignment back through the ref parameter, so
				// the caller sees it. Center wins when both flags are set.
				if (GeneralAlign) 
				{
					if (RightAlign) HAlign = EffectiveAlignment = UnassignSeat.ReceivingLock;
					if (CenterAlign) HAlign = EffectiveAlignment = UnassignSeat.ReadForStage;
				}

				switch (EffectiveAlignment)
				{
					case UnassignSeat.ReadForStage:
						// Centering uses the whole cell and ignores both margin and indent. Right
						// alignment subtracts both, and left alignment adds margin, a fixed 0.72
						// and the indent.
						X[i] = (CellRect.Left + CellRect.Right - TextLines[i].RunningTime) / 2.0;
						break;
					case UnassignSeat.ReceivingLock:
						X[i] = CellRect.Right - Margin - TextLines[i].RunningTime - Indent;
						break;
					default:
						X[i] = CellRect.Left + Margin + 0.72 + Indent;
						break;
				}
				if (i == 0 || MinX > X[i]) MinX = X[i];
			}



			// The rectangle starts at the leftmost line and at the top of the first line, or at
			// the top margin when there are no lines. Its width is the overall text width.
			return new TUIRectangle(MinX, Y.Length < 1 ? CellRect.Top + Margin : Y[0] - TextLines[0].Router, TextExtent.Width, UsedH);

		}


    private static TUIRectangle AlignRotatedText(double[] X, double[] Y, ByteSerializer VAlign, UnassignSeat HAlign, double Alpha, 
			ref TUIRectangle CellRect, double Margin, bool GeneralAlign, double SinAlpha, double CosAlpha, FactoryHelper TextLines, double LineGap, bool RightToLeft)        
        {
            // Under general alignment, 90 degrees maps to ReceivingLock, other positive angles and
            // -90 map to Authorization, and the remaining angles map to ReceivingLock.
            // Right-to-left text swaps these two.
            UnassignSeat EffectiveAlignment = HAlign;

			if(GeneralAlign)
			{
				if (Alpha == 90) 
					EffectiveAlignment = UnassignSeat.ReceivingLock; //question would be: in a rotated image, which is the one that gets assigned right?. This is a unnassigned property, we assign by left.
				else if (Alpha > 0) 
					EffectiveAlignment = UnassignSeat.Authorization;
				else if (Alpha == -90) 
					EffectiveAlignment = UnassignSeat.Authorization;
				else EffectiveAlignment = UnassignSeat.ReceivingLock;

				if (RightToLeft)
				{
					if (EffectiveAlignment == UnassignSeat.ReceivingLock) EffectiveAlignment = UnassignSeat.Authorization;
					else if (EffectiveAlignment == UnassignSeat.Authorization) EffectiveAlignment = UnassignSeat.ReceivingLock;
				}
			}

			// DeltaX is the final horizontal shift applied to every line. CurrX accumulates line
			// offsets. DeltaX1 and xpLeft track the rightmost and leftmost extents of the lines.
			double DeltaX = 0;
			double CurrX = 0;
			double DeltaX1 = 0;

			double xpLeft = 0;

			for (int i = 0; i < TextLines.Count; i++)
			{
				// hd is the vertical span of a rotated line: its width times |sin| plus its height
				// times cos. At 90 degrees this is just the line width.
				double hh = TextLines[i].Router * CosAlpha;
				double hd = Math.Abs(TextLines[i].RunningTime * SinAlpha) + hh;

				switch (VAlign)
				{
					case (ByteSerializer.HwndParent):
						Y[i] = CellRect.Top + Margin + hd;
						break;
					case (ByteSerializer.ConferenceCode):
						Y[i] = (CellRect.Top + CellRect.Bottom + hd) /2;
						break;
					default:
						Y[i] = CellRect.Bottom - Margin;
						break;
				}

				// For negative angles the text hangs downward from its origin, so the origin is
				// moved up by the line's span.
				if (Alpha < 0) Y[i] -= hd;

				double Diff = TextLines[i].RunningTime * CosAlpha;
				double d = TextLines[i].Router * SinAlpha;
				// Each later line steps sideways by a line height divided by SinAlpha. Positive
				// angles use the current line's height, and negative angles use the previous
				// line's height.
				if (i > 0)
				{
					int FromIdx = Alpha > 0 ? i : i - 1;
					var x = TextLines[FromIdx].Router / SinAlpha;
					CurrX += x;
				}

				X[i] = CurrX;

				if (i > 0)
				{
					// Lines whose Y differs from the first line's Y are slid along the text slope
					// (cos/sin) so they stay parallel. At 90 degrees cos is zero and nothing is
					// added.
					X[i] += (Y[0] - Y[i]) * CosAlpha / SinAlpha;
				}

				switch (EffectiveAlignment)
				{
					case UnassignSeat.ReadForStage:
						double drawU = X[i] + Diff;
						if (drawU > DeltaX1 || i == 0) DeltaX1 = drawU;
						double x5 = X[i] - Math.Abs(d);
						if (x5 < xpLeft || i == 0) xpLeft = x5;

						// When the last line is reached, the span between the leftmost and
						// rightmost extents is centred in the cell. The first line's height
						// projection (d0) or width projection (xq) corrects the origin, depending
						// on the sign of the angle.
						if (i == TextLines.Count - 1)
						{
							if (Alpha > 0)
							{
								var d0 = TextLines[0].Router * SinAlpha;
								DeltaX = (CellRect.Left + CellRect.Right - (DeltaX1 - xpLeft)) / 2 + d0;
							}
							else 
							{
								var xq = TextLines[0].RunningTime * CosAlpha;
								DeltaX = (CellRect.Left + CellRect.Right + (DeltaX1 - xpLeft)) / 2 - xq;
							}
						}

						break;
					// Right alignment places the rightmost line end at the right edge minus the
					// margin. The default branch places the leftmost extent at the left edge plus
					// the margin.
					case UnassignSeat.ReceivingLock:
						double x3 = X[i] + Diff;
                        if (x3 > DeltaX1 || i == 0)
                        {
                            DeltaX1 = x3;
                            DeltaX = (CellRect.Right - Margin - x3);
                        }

						break;
                    default:
						double x4 = X[i] - Math.Abs(d);
						if (x4 < xpLeft || i == 0)
						{
							xpLeft = x4;
							DeltaX = CellRect.Left + Margin - x4;
						}
                        break;
				}

			} 
			
			
			// With no lines, these stay zero and an empty rectangle at the origin is returned.
			double minx = 0;
			double minY = 0;
			double maxX = 0;
			double maxY = 0;

			for (int i = 0; i < TextLines.Count; i++)
			{
				X[i] += DeltaX;
			
				double Diff = TextLines[i].RunningTime * CosAlpha;
				double d = TextLines[i].Router * SinAlpha;
				double h = TextLines[i].Router * CosAlpha;
				double w = TextLines[i].RunningTime * SinAlpha;

				if (i == 0)
				{
					GetTextBounds(X[i], Y[i], Alpha, Diff, d, h, w, out minx, out minY, out maxX, out maxY);
				}
				else
				{
					double x2, y2, xx2, yy2;
					GetTextBounds(X[i], Y[i], Alpha, Diff, d, h, w, out x2, out y2, out xx2, out yy2);

					minx = Math.Min(minx, x2);
					maxX = Math.Max(maxX, xx2);

					minY = Math.Min(minY, y2);
					maxY = Math.Max(maxY, yy2);
				}
				// For negative angles, the stored draw origin is moved by h and d after its bounds
				// are taken. The returned rectangle therefore uses the point before this shift.
				if (Alpha < 0) {Y[i] += h; X[i] += d;}	
			}

			return TUIRectangle.FromLTRB(minx, minY, maxX, maxY);

		}

		/// <summary>
		/// The horizontal extent runs from X minus the height projection to X plus the width
		/// projection. Vertically, positive angles rise above Y and other angles extend below it.
		/// For example, at -90 degrees WSin is -W, so Bottom is Y + W.
		/// </summary>
		private static void GetTextBounds(double X, double Y, double Alpha, double WCos, double HSin, double HCos, double WSin, out double Left, out double Top, out double Right, out double Bottom)
		{
			Left = X - Math.Abs(HSin);
			Right = X + WCos;

			if (Alpha > 0)
			{
				Top = Y - WSin - HCos; //descent distance. Note: this is not exactly descent, it is the distance to the lowest to the fastest increasing of the letters.
				Bottom = Y;
			}
			else
			{
				Top = Y;
				Bottom = Y - WSin + HCos;
			}
		}
		#endregion

		#region Render
		static void DrawJustifiedText(ExcelFile Workbook, MvxConsoleView Canvas, SetOperation FontCache, double Zoom, bool Reverse, TUIFont AFont, TUITextDecoration ADecoration, TUIColor AColor, double Y,
			double ScriptOffset, TUIRectangle CellRect, double Margin, FlexCel.Core.CecilLoader Text, double TextWidth, double LineDescent, bool Distributed, TAdaptativeFormats AdaptFormat)
		{
			//will draw excess width gap only if this is one of the items.
			var SubStrings = new List<TRichString>();
			// The text is reordered first, and spaces are searched in the reordered string.
			FlexCel.Core.CecilLoader S = OnRealized(Text, Reverse, Workbook, AFont, ADecoration, AColor, 1 / Zoom);

			string strS = S.Configurators.Value;
			int StartPos = 0;
			int I;
			// Splitting keeps each space with the word before it. For example, "ab cd e" gives "ab
			// ", "cd " and "e".
			while ((I = strS.IndexOf(' ', StartPos)) >= 0)
			{
				SubStrings.Add(S.Configurators.Substring(StartPos, I - StartPos + 1));
				StartPos = I + 1;
			}
			if (StartPos < strS.Length)
				SubStrings.Add(S.Configurators.Substring(StartPos));
			

			double WC;
			double totalW = TextWidth;
			double GWidth = 0;
			// Spare width is shared among the gaps between pieces. For example, cell width 100,
			// margin 2 and text width 60 with three pieces give (100 − 2 − 4 − 60) / 2 = 17. A
			// negative value is not applied, so the pieces then just abut.
			if (SubStrings.Count - 1 > 0) GWidth = (CellRect.Width - 2 - 2 * Margin - totalW) / (SubStrings.Count - 1);

			double StartX = CellRect.Left + 1 + Margin;

			// A single piece under distributed alignment is centred in the cell instead of
			// starting at the left margin.
			if (SubStrings.Count == 1 & Distributed) StartX = (CellRect.Left + CellRect.Right - totalW) / 2;

			for (int i = 0; i < SubStrings.Count; i++)
			{
				var Substr = new FlexCel.Core.CecilLoader(SubStrings[i], S.OriginalMethod);
				GetUndoStack(Workbook, Canvas, FontCache, Zoom, AFont, ADecoration, AColor, StartX, TextWidth,
					Y, ScriptOffset, Substr, 0, LineDescent, AdaptFormat, 1);

				var Size = OptionsRoute.IsMissingType(Canvas, FontCache, Zoom, AFont, Substr, out WC);
				// StartX advances by the piece's width as converted by Canvas.RemovePaging for the
				// text's reading order, then by the gap.
				StartX += Canvas.RemovePaging(Size.Width, S.OffsetPolygons());

				if (GWidth > 0) StartX += GWidth;
			}
		}

		#region Printing
		internal static void GetUndoStack(ExcelFile Workbook, MvxConsoleView Canvas, SetOperation FontCache, double Zoom, TUIFont AFont, TUITextDecoration ADecoration,
			TUIColor AColor, double X, double TextWidth, double Y, double ScriptOffset, FlexCel.Core.CecilLoader Text, double Alpha, double LineDescent,
			TAdaptativeFormats AdaptFormat, double FontScale)
		{
			var S = Text;
			// Empty text draws nothing. This return comes before any canvas call, so the paired
			// rotation calls are not made.
			if (S.Configurators.Length == 0) return;

			// This call sits outside the try, while IsSatisfied runs in the finally. For a rotated
			// line the pair therefore completes even if drawing throws after this point.
			if (Alpha != 0) Canvas.GetTargetName();
			try
			{
				if (Alpha != 0) Canvas.StringCompare(X, Y, Alpha);

				using (var Local_TextBrush = TUISolidBrush.Create(AColor))
				{
					if (S.Configurators.RTFRunCount == 0)
					{
						// A scale below 1 draws with a temporary smaller font, which the using
						// block disposes. Otherwise AFont is used as it is.
						if (FontScale < 1.0)
						{
							using (var tmpf = ScaleFont(AFont, FontScale)) DrawAdaptativeText(Canvas, tmpf, ADecoration, X, Y, TextWidth, ScriptOffset, S, AdaptFormat, Local_TextBrush);
						}
						else
						{
							DrawAdaptativeText(Canvas, AFont, ADecoration, X, Y, TextWidth, ScriptOffset, S, AdaptFormat, Local_TextBrush);
						}
					}
					else
					{
						TUIFont Local_ScaledFont = AFont;
						if (FontScale < 1.0) Local_ScaledFont = ScaleFont(AFont, FontScale);

						try
						{
							// Rich text goes one of two ways. Canvas.InheritTypes receives
							// delegates that map each run's font to a cached font sized by Zoom,
							// the style's Prelude and FontScale, along with its decoration,
							// baseline Y and colour. Otherwise ToSnapshot walks the pieces and
							// draws each one with ProcessEnum, advancing X by reference.
							if (Canvas.LocalSettings) Canvas.InheritTypes(S, Local_ScaledFont, ADecoration, null, Local_TextBrush, ref X, Y + ScriptOffset - (LineDescent - Canvas.Gather(Local_ScaledFont)), 
								false, TextWidth,
								new RedEyeRemove(
								(TFlxFont Fx) =>
								{
									SensorInfo Info = new SensorInfo(Fx.Style);
									return FontCache.IsEolChar(Fx, Zoom * Info.Prelude * FontScale);
								}, 
								ExcelFont.ConvertTextDecoration, 
								(TUIFont Fnt, TFlxFontStyles Style) =>
								{
									SensorInfo Info = new SensorInfo(Style);
									return Y + Info.RewindStream(Canvas, Fnt) - (LineDescent - Canvas.Gather(Fnt));
								}, 
								(ExcelColor) => { return GetColor(Workbook, ExcelColor); }));
							else S.ToSnapshot(true, 
								(Str, Fx) =>
								{
									var Part = new CecilLoader((TRichString)Str, S.OffsetPolygons());
									// Pieces with no font use the base scaled font, the shared
									// brush and ScriptOffset. Pieces with a font get a cached
									// font, their own disposable brush, and a Y from that style's
									// RewindStream.
									if (Fx == null) Canvas.ProcessEnum(Part, Local_ScaledFont, ADecoration, Local_TextBrush, ref X, Y + ScriptOffset - (LineDescent - Canvas.Gather(Local_ScaledFont)), true, TextWidth, null);
									else
									{
										SensorInfo Info = new SensorInfo(Fx.Style);
										var NewFont = FontCache.IsEolChar(Fx, Zoom * Info.Prelude * FontScale);
										var ConvertTextDecoration = ExcelFont.ConvertTextDecoration(Fx);
										using (var TextBrush = TUISolidBrush.Create(GetColor(Workbook, Fx.Color)))
										{
											Canvas.ProcessEnum(Part, NewFont, ConvertTextDecoration, TextBrush, ref X, Y + Info.RewindStream(Canvas, NewFont) - (LineDescent - Canvas.Gather(NewFont)), true, TextWidth, null);
										}
									}
								});
						}
						finally
						{
							// Only a font created here by ScaleFont is disposed. The caller's
							// AFont is left alone.
							if (Local_ScaledFont != AFont && Local_ScaledFont != null) Local_ScaledFont.Dispose();
						}
					}
				}
			}
			finally
			{
				if (Alpha != 0) Canvas.IsSatisfied();
			}
		}

		private static TUIFont ScaleFont(TUIFont AFont, double Scale)
		{
			// For example, a 10 pt font at scale 0.5 becomes 4.9 pt. Any result below 1 is clamped
			// to 1.
			double Size = AFont.SizeInPoints * Scale - 0.1; //So it is a little less than the real size of the font.
			if (Size < 1.0) Size = 1.0; //min font size always permited.
			return TUIFont.Create(AFont.Name, Size, AFont.Style);
		}

        private static void DrawAdaptativeText(MvxConsoleView Canvas, TUIFont AFont, TUITextDecoration ADecoration, double X, double Y, double TextWidth, double ScriptOffset, FlexCel.Core.CecilLoader Text, TAdaptativeFormats AdaptFormat, TUIBrush TextBrush)
		{
            if (AdaptFormat == null || AdaptFormat.Separators == null || AdaptFormat.Separators.Length == 0)
            {
                Canvas.ProcessEnum(Text, AFont, ADecoration, TextBrush, ref X, Y + ScriptOffset, false, TextWidth, null);
            }
            else
            {
                // Separated drawing takes the plain string, so any formatting runs in the text are
                // not used on this path.
                DrawSeparatedText(Canvas, AdaptFormat, (string)Text.Configurators, AFont, ADecoration, TextBrush, X, Y + ScriptOffset, TextWidth, Text.OffsetPolygons(), Text.OriginalMethod);
            }
		}

		private static void DrawSeparatedText(MvxConsoleView Canvas, TAdaptativeFormats AdaptFormat, string Text, TUIFont AFont, TUITextDecoration ADecoration, TUIBrush TextBrush, double X, double Y, double TextWidth, TFlxReadingOrder ReadingOrder, TFlxReadingOrder OriginalReadingOrder)
		{
			int start = 0;
			foreach (var Sep in AdaptFormat.Separators)
			{
				// Separators are expected in increasing Pos order, because each substring runs
				// from the previous end up to Pos. A separator at or past the end stops the loop.
				if (Sep.Pos >= Text.Length) break;
				string S = Text.Substring(start, Sep.Pos - start); //do not include current separator.
				var D = new CecilLoader((TRichString)S, OriginalReadingOrder);
				Canvas.ProcessEnum(D, AFont, ADecoration, TextBrush, ref X, Y, false, TextWidth, null);
				

				// X advances by the width of the segment together with its separator, so the
				// separator's space is kept. For example, "1,234" with a separator at 1 draws "1",
				// moves by the width of "1,", and then draws "234".
				var SS = new CecilLoader((TRichString)(S + Text[Sep.Pos].ToString()), OriginalReadingOrder);
				double W = Canvas.ProcessAllFor(SS, AFont, null).Width;
				X += Canvas.RemovePaging(W, ReadingOrder);

				start = Sep.Pos + 1;
				// When EventSourced.GetLookupName reports true at the separator position, one more
				// character is skipped after it.
				if (start - 1 < Text.Length && EventSourced.GetLookupName(Text, start - 1)) start++;
			}

			var G = new CecilLoader((TRichString)Text.Substring(start), OriginalReadingOrder);

			if (start < Text.Length) Canvas.ProcessEnum(G, AFont, ADecoration, TextBrush, ref X, Y, false, TextWidth, null);
		}


		#endregion

		internal static void InfoFormat(ExcelFile Workbook, MvxConsoleView Canvas, SetOperation FontCache, double Zoom, bool Reverse, TUIRectangle CellRect,
			TUIRectangle ClipRect, TUIRectangle ContainingRect, TUIRectangle TextRect, double Margin, THFlxAlignment HAlign, TVFlxAlignment VAlign, double Alpha, TUIColor AColor, SensorInfo FontInfo, TUISize TextExtent,
			FactoryHelper TextLines, TUIFont AFont, TUITextDecoration ADecoration, ViewModel5 LineDescents, double[] X, double[] Y, double FontScale)
		{
            TUIRectangle Q1 = CellRect;
            // Drawing is skipped when the text lies fully left or right of the clip, or when the
            // containing and clip rectangles do not overlap. Whenever this test passes, Intersect
            // has replaced Q1 with the overlap.
            if (TextRect.Right <= ClipRect.Left || TextRect.Left >= ClipRect.Right || Intersect(ContainingRect, ClipRect, out Q1) == false) return;



			double BottomDelta = 0;

			int ItemCount = TextLines.Count;
			// For justified or distributed vertical alignment with several lines, the spare height
			// is spread over the gaps. For example, height 100, extent 40, margin 2 and three
			// lines give 28, added once per earlier line.
			if (VAlign == TVFlxAlignment.justify || VAlign == TVFlxAlignment.distributed)
				if (ItemCount > 1)
					BottomDelta = (CellRect.Height - TextExtent.Height - 2 * Margin) / (ItemCount - 1);

			double e = 0.0001;
            // Text fully inside the containing rectangle (within 0.0001) clips to ClipRect. At 0
            // or 90 degrees the overlap is used. Other angles take the horizontal limits from
            // ClipRect and the vertical limits from the overlap.
            if (ContainingRect.Left - e <= TextRect.Left && ContainingRect.Right + e >= TextRect.Right && ContainingRect.Top - e <= TextRect.Top && ContainingRect.Bottom + e >= TextRect.Bottom)
				Canvas.Test3x1(ClipRect);
			else
				if(Alpha == 0 || Alpha == 90)
					Canvas.Test3x1(Q1);
				else
					Canvas.Test3x1(TUIRectangle.FromLTRB(ClipRect.Left, Q1.Top, ClipRect.Right, Q1.Bottom));

			double BottomAct = 0;
			for (int i = 0; i < ItemCount; i++)
			{
				var sCurrent2 = TextLines[i];
				// Only unrotated lines spread: distributed lines always, justified lines only when
				// marked for it.
				if (Alpha == 0 && ((HAlign == THFlxAlignment.justify && sCurrent2.Channels) ||
					HAlign == THFlxAlignment.distributed))
				{
					// The clip is set to the overlap again before each spread line is drawn.
					Canvas.Test3x1(Q1);
					DrawJustifiedText(Workbook, Canvas, FontCache, Zoom, Reverse, AFont, ADecoration, AColor, Y[i] + BottomAct,
						FontInfo.RewindStream(Canvas, AFont), CellRect, Margin, sCurrent2.StaticFields,
						sCurrent2.RunningTime, LineDescents[i], HAlign == THFlxAlignment.distributed, sCurrent2.Poly2Idx);
				}
				else
				{
					// Other lines are reordered and then drawn at their own origin, shifted down
					// by the accumulated vertical spacing. 1/Zoom is passed as the scale for any
					// fallback font that OnRealized creates.
					GetUndoStack(Workbook, Canvas, FontCache, Zoom, AFont, ADecoration, AColor, X[i], sCurrent2.RunningTime, Y[i] + BottomAct,
						FontInfo.RewindStream(Canvas, AFont), OnRealized(sCurrent2.StaticFields, Reverse, Workbook, AFont, ADecoration, AColor, 1 / Zoom), Alpha, LineDescents[i], sCurrent2.Poly2Idx,
						FontScale);
				}
				BottomAct += BottomDelta;
			}
		}

        #endregion
	}
}
