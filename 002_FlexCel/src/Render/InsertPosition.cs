/*
 * Lays out and paints cell text on an IFlxGraphics canvas. TestParse measures the text into lines
 * (Invoice entries whose Mottos and SliceOffset hold each line's width and height) and can widen a
 * repeated wildcard char to fill the cell. InsertBatch turns those lines into per-line X and Y
 * positions, rotated or not, and returns the block bounds. SyncUpBase sets the clip and draws each
 * line, spreading justified or distributed lines word by word. ChangeDatabase reorders and
 * converts characters through PropertyTable when needed and rebuilds the font runs. SyncUpBase
 * expects the X, Y, TextLines and MaxDescent produced by the earlier steps.
 */
using FlexCel.Core;
using System;
using System.Collections.Generic;

namespace FlexCel.Render
{
	/// <summary>
	/// Holds only static helpers, so all state passes through parameters and the X, Y, TextLines
	/// and MaxDescent collections.
	/// </summary>
	internal static class InsertPosition
	{
		#region Helpers
		/// <summary>
		/// Builds the overlap from the larger left and top and the smaller right and bottom. It
		/// counts as an intersection only when both sides are longer than 0.001, so rectangles that
		/// just touch (0..10 and 10..20 give width 0) report false. Intersection is set even then.
		/// </summary>
		private static bool IntersectRects(TUIRectangle Rect1, TUIRectangle Rect2, out TUIRectangle Intersection)
		{
			Intersection = TUIRectangle.FromLTRB(Math.Max(Rect1.Left, Rect2.Left), Math.Max(Rect1.Top, Rect2.Top), Math.Min(Rect1.Right, Rect2.Right), Math.Min(Rect1.Bottom, Rect2.Bottom));
			return (Intersection.Left < Intersection.Right - 0.001 && Intersection.Top < Intersection.Bottom - 0.001);
		}

		/// <summary>
		/// Resolves an Excel color against the workbook, with black as the fallback passed to
		/// ToColor.
		/// </summary>
		private static TUIColor GetColor(ExcelFile Workbook, TExcelColor ExcelColor)
		{
			return ExcelColor.ToColor(Workbook, Colors.Black);
		}

		/// <summary>
		/// Returns the same TRichString object unless Converter.TestUnaryPlus gives a different
		/// string. Disabled, null, or text shorter than two chars is not passed to the converter. A
		/// changed result becomes a new TRichString built from the plain string, so the input's
		/// formatting runs are not carried over.
		/// </summary>
		internal static TRichString VisitChildren(TRichString Text, bool Enabled, TFlxReadingOrder ReadingOrder, IntegralSet Converter)
		{
			if (!Enabled || Text == null || Text.Length < 2) return Text;
			string s = Converter.TestUnaryPlus(Text.Value);
			if (String.Equals(Text.Value, s, StringComparison.Ordinal)) return Text;
			return new TRichString(s);
		}

		/// <summary>
		/// Returns TextInfo unchanged when shaping is off, the text is missing or under two chars,
		/// or PropertyTable yields the identity order. Otherwise output position i takes the source
		/// char at vIndex[i], converted by SystemAccount.ExecuteQuery. Font runs are rebuilt in the
		/// new order, and a run starts only where the font index changes. Zoom is used only to
		/// build the fallback font.
		/// </summary>
		internal static TTextAndUnicodeInfo ChangeDatabase(TTextAndUnicodeInfo TextInfo, bool ShapeText, ExcelFile Workbook, TUIFont Font, TUITextDecoration TextDecoration, TUIColor FontColor, double Zoom)
		{
			if (!ShapeText || TextInfo == null || TextInfo.Text == null || TextInfo.Length < 2) return TextInfo;

			// Maps the defined reading order to the sbyte PropertyTable takes: -1 for context, 0
			// for left-to-right, 1 for right-to-left. Any other value stays -1.
			sbyte FlxReadingOrderOrd = -1;
			TFlxReadingOrder FlxReadingOrder = TextInfo.DefinedReadingOrder();
			switch (FlxReadingOrder)
			{
					case TFlxReadingOrder.Context: FlxReadingOrderOrd = -1; break;
					case TFlxReadingOrder.LeftToRight: FlxReadingOrderOrd = 0; break;
					case TFlxReadingOrder.RightToLeft: FlxReadingOrderOrd = 1; break;
			}

			PropertyTable table = new PropertyTable(TextInfo.Text.Value, FlxReadingOrderOrd);
			// A single entry holding the whole length, so the text is processed as one piece.
			int[] c = new int[] {TextInfo.Length};
			int[] vIndex = table.RunEncodeTest(c);
			sbyte [] vs = table.NoRecurVar;

			bool r = true;
			// The text only needs rebuilding when some position maps to another index. For "abc"
			// with vIndex {0,1,2}, the original is returned.
			for (int i = 0; i < vIndex.Length; i++) if (vIndex[i] != i)
			{
				r = false;
				break;
			}
			if (r) return TextInfo; //Do not use arabic shaping when it is not needed.

			char[] chars = new char[vIndex.Length];
			List<TRTFRun> runs = new List<TRTFRun>();
			int oldFont = -1;
			int oldRTF = TextInfo.Text.RTFRunCount;
			for (int i = 0; i < chars.Length; i++)
			{
				// The ligature flag comes from the level of the source char, not of the output
				// position.
				chars[i] = SystemAccount.ExecuteQuery(TextInfo.Text[vIndex[i]], MemberIsLigature(vs[vIndex[i]]));
				int newFontAndGlyph = TextInfo.Text.GetFontForChar(vIndex[i]);
				// Chars with no font of their own (after the first) get the font passed in,
				// registered with the workbook. At i == 0 no run is opened for them.
				if (newFontAndGlyph == -1 && i > 0) 
				{
					int k = GetFontIndex(Workbook, Font, FontColor, TextDecoration, Zoom);
					if (oldFont != k)
					{
						if (k >= 0) runs.Add(new TRTFRun(i, k));
						oldFont = k;
					}
				}
				
				// Only indexes below the source run count are looked up. oldFont carries across
				// both branches, so consecutive chars in the same font share one run.
				if (newFontAndGlyph >= 0 && newFontAndGlyph < oldRTF)
				{
					int k = TextInfo.Text.RTFRun(newFontAndGlyph).FontIndex;
					if (oldFont != k)
					{
						if (k >= 0) runs.Add(new TRTFRun(i, k));
						oldFont = k;
					}
				}

			}
			// The new rich string holds the converted chars and rebuilt runs, and keeps the
			// source's context reading order.
			return new TTextAndUnicodeInfo(new TRichString(new String(chars), runs, Workbook), TextInfo.ContextReadingOrder);
		}

		/// <summary>
		/// Levels 3 through 6 inclusive count as ligature. Levels up to 2 and from 7 up do not.
		/// </summary>
		private static bool MemberIsLigature(sbyte Level)
		{
			return (Level >= 3 && Level <= 6);
		}

		/// <summary>
		/// Creates a TFlxFont from the UI font, color, decoration and zoom and returns the index
		/// AddFont gives. ChangeDatabase stores that index in a run only when it is not negative.
		/// </summary>
		private static int GetFontIndex(ExcelFile Workbook, TUIFont Font, TUIColor FontColor, TUITextDecoration TextDecoration, double Zoom)
		{
			TFlxFont f = ExcelFont.CreateFont(Font, FontColor, TextDecoration, Zoom);
			return Workbook.AddFont(f);
		}

		/// <summary>
		/// Moves the cell rectangle and every line coordinate by the same offset so they stay
		/// consistent. Coordinates are shifted only when both arrays exist, and Y is walked with
		/// X's length.
		/// </summary>
		internal static void AddArguments(ref TUIRectangle CellRect, double[] X, double[] Y, double OffsetX, double OffsetY)
		{
			CellRect.Offset(OffsetX, OffsetY);
			if (X != null && Y != null)
				for (int i = 0; i < X.Length; i++)
				{
					X[i] += OffsetX;
					Y[i] += OffsetY;
				}
		}

		/// <summary>
		/// Returns the width a line may take along its own direction. Unrotated, it is the cell
		/// width less both margins. Rotated, it is the height left after the margins and one line's
		/// vertical extent, divided by |sin|. Example: 45°, height 100, margin 2 and line height 10
		/// give (96 - 7.07) / 0.707 ≈ 125.8.
		/// </summary>
		private static double GetAvailableWidth(ref TUIRectangle CellRect, double Margin, double Rotation, double LineHeight)
		{
			if (Rotation == 0) return CellRect.Right - CellRect.Left -2 * Margin;
			double Sin = Math.Sin(Rotation * Math.PI / 180);
			double Cos = Math.Cos(Rotation * Math.PI / 180);

			return (CellRect.Height - 2 * Margin - LineHeight * Cos) / Math.Abs(Sin);
		}

		/// <summary>
		/// Measures the text and fills TextLines, TextExtent and MaxDescent. With wrapping or
		/// splitting, it measures a reference line (TTextAndUnicodeInfo.M) for the height
		/// GetAvailableWidth needs and lets LayoutRenderer.AnyNumber break the lines. Otherwise the
		/// whole text is one line. When an adaptive format has a wildcard, a further 2 * Margin is
		/// taken off the available width before fitting, and split lines are not fitted.
		/// </summary>
		internal static void TestParse(IFlxGraphics Canvas, UnknownType FontCache, double Zoom100, TUIRectangle CellRect, double Margin, bool WordWrap, double Rotation, bool SplitLines, TTextAndUnicodeInfo TextInfo, TUIFont Font, TAdaptativeFormats AdaptFormat, out TUISize TextExtent, out CallStackItem TextLines, out AXmlText MaxDescent) {
			TextExtent = new TUISize(0, 0);
			TextLines = new CallStackItem();
			MaxDescent = new AXmlText();

			double DesiredSize;
			if (WordWrap || SplitLines)
				{
				double Mul;
				double Height = LayoutRenderer.AllHeaderKeys(Canvas, FontCache, Zoom100, Font, TTextAndUnicodeInfo.M, out Mul).Height;
				DesiredSize = GetAvailableWidth(ref CellRect, Margin, Rotation, Height);
				LayoutRenderer.AnyNumber(Canvas, FontCache, Zoom100, TextInfo, Font, DesiredSize, TextLines, out TextExtent, SplitLines, MaxDescent, AdaptFormat);
			}
			else
			{
				// For one unwrapped line, Mottos and SliceOffset take the measured width and
				// height, and the measured descent is the only MaxDescent entry.
				TextLines.Add(new Invoice(TextInfo, false, 0, 0, AdaptFormat));
				double y = 0;
				TextExtent = LayoutRenderer.AllHeaderKeys(Canvas, FontCache, Zoom100, Font, TextInfo, out y);
				TextLines[0].Mottos = TextExtent.Width;
				TextLines[0].SliceOffset = TextExtent.Height;
				DesiredSize = GetAvailableWidth(ref CellRect, Margin, Rotation, TextExtent.Height);
				MaxDescent.Add(y);
			}

			if (AdaptFormat != null && AdaptFormat.WildcardPos >= 0)
			{
				DesiredSize -= 2 * Margin;
				if (!SplitLines) FitAdaptativeText(Canvas, FontCache, Zoom100, Font, DesiredSize, TextLines, ref TextExtent);
			}
		}

		/// <summary>
		/// Finds the first line whose adaptive format has a wildcard and widens it with
		/// WriteUInt16. The scan gives up with no change as soon as it meets a line without layout
		/// or with rich-text runs, so a line with runs is not padded here.
		/// </summary>
		private static void FitAdaptativeText (IFlxGraphics Canvas, UnknownType FontCache, double Zoom100, TUIFont Font, double AvailableWidth, CallStackItem TextLines, ref TUISize TextExtent)
			{
			Invoice LineToFix = null;
			foreach (Invoice line in TextLines)
				{
				if (line.CurrentLayout == null || line.CurrentLayout.Text.RTFRunCount > 0) return;
				if (line.StartOffset != null && line.StartOffset.WildcardPos >= 0)
				{
					LineToFix = line;
					break;
				}
			}
			if (LineToFix == null) return;
			WriteUInt16(Canvas, FontCache, Zoom100, Font, AvailableWidth, ref TextExtent, LineToFix);
		}

		/// <summary>
		/// Grows the repeated unit at WildcardPos until the line would reach AvailableWidth. The
		/// unit is removed first. Then, while the text measures narrower than AvailableWidth, it is
		/// kept and another copy is inserted, for at most 1001 measurements. Example with 10-unit
		/// chars and width 50: "a*b" becomes "ab" (20), "a*b" (30), "a**b" (40), then "a***b" (50,
		/// too wide), so "a**b" is kept.
		/// </summary>
		internal static void WriteUInt16(IFlxGraphics Canvas, UnknownType FontCache, double Zoom100, TUIFont Font, double AvailableWidth, ref TUISize TextExtent, Invoice Line)
		{
			if (Line == null || Line.StartOffset == null) return;
			int WildcardPos = Line.StartOffset.WildcardPos;
			if (WildcardPos < 0) return;
			string s = Line.CurrentLayout.ToString();
			// tocompare is the repeated unit. It takes one char, or two when JToken.ToHttpCall is
			// true at that position and a following char exists.
			string tocompare = String.Empty + s[WildcardPos];
			if (JToken.ToHttpCall(s, WildcardPos) && WildcardPos + 1 < s.Length) tocompare += s[WildcardPos + 1];

			string orgval = s;
			s = s.Remove(WildcardPos, tocompare.Length); //Remove one or two surrogate.
			// If even the text without the unit does not fit, this shorter text is kept with the
			// old line width.
			string goodVal = s;
			double w2;
			double sWidth = Line.Mottos;
			int count = 0;
			do
			{
				// Each width is measured from plain text, so any runs of the current layout are
				// dropped.
				w2 = LayoutRenderer.AllHeaderKeys(Canvas, FontCache, Zoom100, Font, new TTextAndUnicodeInfo(new TRichString(s), Line.CurrentLayout.ContextReadingOrder), out w2).Width;
				if (w2 < AvailableWidth) 
				{
					goodVal = s;
					sWidth = w2;
					s = s.Insert(WildcardPos, tocompare);
				}
				count++;
			} while (count <= 1000 && w2 < AvailableWidth);

			Line.CurrentLayout = new TTextAndUnicodeInfo(new TRichString(goodVal), Line.CurrentLayout.ContextReadingOrder);
			// The adaptive format is told where the length changed and by how much: TestAndInNotIn
			// when the text shrank, LocateCommand when it grew, and neither when the length is
			// equal.
			if (orgval.Length > goodVal.Length)	Line.StartOffset.TestAndInNotIn(WildcardPos, orgval.Length - goodVal.Length);
			if (orgval.Length < goodVal.Length) Line.StartOffset.LocateCommand(WildcardPos, goodVal.Length - orgval.Length);
			Line.Mottos = sWidth;
			// TextExtent only widens here. It does not shrink when the fitted line got shorter.
			if (TextExtent.Width < sWidth) TextExtent.Width = sWidth;
		}

		/// <summary>
		/// Allocates one X and Y per line and picks the unrotated or rotated layout. For justified
		/// or distributed vertical alignment, line spacing is forced to 1; SyncUpBase then spreads
		/// those lines with its own extra gap.
		/// </summary>
		internal static TUIRectangle InsertBatch(out double [] X, out double [] Y, TTextAndUnicodeInfo TextInfo, FlowBranching VAlign, ref EnumContainer HAlign, double Indent, double Rotation, TUIRectangle CellRect, double Margin, TUISize TextExtent, bool IsGeneral, bool CenterGeneral, double SinAlpha, double CosAlpha, CallStackItem TextLines, double LineSpacing, TVFlxAlignment VAlignment, bool RightToLeft)
		{
			double addLineHeigth = VAlignment == TVFlxAlignment.distributed || VAlignment == TVFlxAlignment.justify? 1: LineSpacing;
			X = new double[TextLines.Count];
			Y = new double[TextLines.Count];

			if (Rotation == 0) return CalcUnrotatedCoords(X, Y, VAlign, ref HAlign, Indent, ref CellRect, Margin, ref TextExtent, IsGeneral, CenterGeneral, TextInfo.TextStartsRightToLeft, TextLines, addLineHeigth);
			return CalcRotatedCoords(X, Y, VAlign, HAlign, Rotation, ref CellRect, Margin, IsGeneral, SinAlpha, CosAlpha, TextLines, addLineHeigth, RightToLeft);
		}

		/// <summary>
		/// Y[i] is the block start plus the scaled heights of earlier lines plus the line's own
		/// height, which is the lower edge of its box. Example: two lines of height 10,
		/// TextExtent.Height 20 and LineSpacing 1.5 give totalHeight = 10 + 10 * 1.5 = 25.
		/// Top-aligned with cell top 0 and margin 2, this gives Y = 12 and 27, ending at 2 + 25.
		/// </summary>
		private static TUIRectangle CalcUnrotatedCoords(double[] X, double[] Y, FlowBranching VAlign, ref EnumContainer HAlign, double Indent, ref TUIRectangle CellRect, double Margin, ref TUISize TextExtent, bool IsGeneral, bool CenterGeneral, bool RightToLeft, CallStackItem TextLines, double LineSpacing)
		{
			double headerAcc = 0;
			double left = 0;
			// The last line contributes its height unscaled. With no lines, the plain text height
			// is used.
			double totalHeight = Y.Length < 1? TextExtent.Height: TextLines[Y.Length -1].SliceOffset + (TextExtent.Height - TextLines[Y.Length -1].SliceOffset) * LineSpacing;
			for (int i = 0; i < X.Length; i++)
			{
				// MaskType measures from the top edge, LogFilePath centres the block between top
				// and bottom, and anything else places it against the bottom edge less the margin.
				switch (VAlign)
				{
					case FlowBranching.MaskType: Y[i] = headerAcc + CellRect.Top + Margin + TextLines[i].SliceOffset; break;
					case FlowBranching.LogFilePath: Y[i] = headerAcc + (CellRect.Top + CellRect.Bottom - totalHeight)/2 + TextLines[i].SliceOffset; break;
					default: Y[i] = headerAcc + CellRect.Bottom - Margin-  totalHeight + TextLines[i].SliceOffset; break;
				}
				headerAcc += TextLines[i].SliceOffset * LineSpacing;

				EnumContainer format = HAlign;
				// General-format text is right-aligned when it starts right-to-left and centred
				// when CenterGeneral is set; centring wins if both hold. HAlign is written back so
				// the caller sees the alignment used.
				if (IsGeneral)
				{
					if (RightToLeft) { format = EnumContainer.PrivacyLink; HAlign = format; }
					if (CenterGeneral) { format = EnumContainer.AmOrPm; HAlign = format; }
				}

				// Centred and right-aligned lines use each line's own width. The default left
				// position ignores it.
				switch (format)
				{
					case EnumContainer.AmOrPm: X[i] = (CellRect.Left + CellRect.Right - TextLines[i].Mottos)/2; break;
					case EnumContainer.PrivacyLink: X[i] = CellRect.Right - Margin - TextLines[i].Mottos - Indent; break;
					default: X[i] = CellRect.Left + Margin + 0.72 + Indent; break;
				}
				// left tracks the smallest X, so the returned rectangle starts at the leftmost
				// line.
				if (i == 0 || left > X[i]) left = X[i];
			}

			// The result spans TextExtent.Width from the leftmost line and totalHeight from the
			// first line's top. With no lines, it starts at the top margin.
			return new TUIRectangle(left, Y.Length < 1 ? CellRect.Top + Margin : Y[0] - TextLines[0].SliceOffset, TextExtent.Width, totalHeight);
		}

		/// <summary>
		/// Phase 1 sets each line's Y from VAlign and its X along the slant relative to the first
		/// line, then picks the block offset x from the horizontal alignment. Phase 2 adds x to
		/// every X and returns the union of the lines' rotated boxes from GetLineBounds as the text
		/// bounds.
		/// </summary>
		private static TUIRectangle CalcRotatedCoords(double[] X, double[] Y, FlowBranching VAlign, EnumContainer HAlign, double Rotation, ref TUIRectangle CellRect, double Margin, bool IsGeneral, double SinAlpha, double CosAlpha, CallStackItem TextLines, double LineSpacing, bool RightToLeft)
		{
			//This algorithm is divided in 2 stages.
			//first stage, in local coords (locals will be relative to a 0,0 drawstring.
			//second stage in local coords but with block coords and rtl.

			EnumContainer f = HAlign;
			// For General format, the side depends on the angle. Exactly 90 uses PrivacyLink (the
			// right-edge placement below). Other positive angles and -90 use NextLocalIndex, which
			// falls to the default left-edge case. Remaining negative angles use PrivacyLink.
			// Right-to-left text swaps the two.
			if (IsGeneral)
			{
				if (Rotation == 90) f = EnumContainer.PrivacyLink;
				else if (Rotation > 0) f = EnumContainer.NextLocalIndex;
				else if (Rotation == -90) f = EnumContainer.NextLocalIndex;
				else f = EnumContainer.PrivacyLink;
				
				if (RightToLeft)
				{
					if (f == EnumContainer.PrivacyLink) f = EnumContainer.NextLocalIndex;
					else if (f == EnumContainer.NextLocalIndex) f = EnumContainer.PrivacyLink;
				}
			}

			double x = 0;
			double w = 0;

			//Phase 1  In local coords.
			double headerAcc = 0;
			double minLeft = 0;
			double maxRight = 0;
			for (int i = 0; i < TextLines.Count; i++)
			{
				// rise is the vertical room a rotated line takes: its Mottos times |SinAlpha| plus
				// its SliceOffset times CosAlpha.
				double descent = TextLines[i].SliceOffset * CosAlpha;
				double rise = Math.Abs(TextLines[i].Mottos*SinAlpha) + descent;

				switch (VAlign)
				{
					case FlowBranching.MaskType: Y[i] = CellRect.Top + Margin + rise; break;
					case FlowBranching.LogFilePath: Y[i] = (CellRect.Top + CellRect.Bottom + rise)/2; break;
					default: Y[i] = CellRect.Bottom - Margin; break;
				}

				//The correciton is to include the descent for the vertical tabs.
				if (Rotation < 0) Y[i] -= rise;

				double w2 = TextLines[i].Mottos * CosAlpha;
				double h2 = TextLines[i].SliceOffset * SinAlpha;

				// Lines step sideways by height / SinAlpha. Positive rotation uses the current
				// line's height, and negative rotation uses the previous line's.
				if (i > 0)
				{
					int prevIndex = Rotation > 0? i: i-1;
					double h1 = TextLines[prevIndex].SliceOffset / SinAlpha;
					headerAcc += h1;
				}
				X[i] = headerAcc;

				// Later lines are shifted by their Y difference from the first line times CosAlpha
				// / SinAlpha, so a different Y keeps the same slanted start.
				if (i > 0) X[i] += (Y[0] - Y[i]) * CosAlpha / SinAlpha;

				switch (f)
				{
					// Centre tracks the extreme right (X + width·cos) and left (X - |height·sin|)
					// over all lines. At the last line, it centres that span in the cell,
					// correcting by the first line's height·sin or width·cos depending on the
					// rotation sign.
					case EnumContainer.AmOrPm:
						double newMaxRight = X[i] + w2;
						if (newMaxRight > maxRight || i == 0) maxRight = newMaxRight;

						double newMinLeft = X[i] - Math.Abs(h2);
						if (newMinLeft < minLeft || i == 0) minLeft = newMinLeft;

						if (i == TextLines.Count - 1)
						{
							if (Rotation > 0)	
							{	
								w = TextLines[0].SliceOffset * SinAlpha;
								x = (CellRect.Left + CellRect.Right - (maxRight - minLeft))/2 + w;
							}
							else
							{
								double h = TextLines[0].Mottos * CosAlpha;
								x = (CellRect.Left + CellRect.Right + (maxRight - minLeft))/2 - h;
							}
						}
						break;
					// Right: x comes from the line reaching furthest right, so that point lands at
					// CellRect.Right - Margin.
					case EnumContainer.PrivacyLink:
						double max = X[i] + w2;
						if (max > maxRight || i == 0)
						{
							maxRight = max;
							x = CellRect.Right - Margin - max;
						}
						break;
					// Left, including NextLocalIndex: x comes from the line reaching furthest
					// left, so that point lands at CellRect.Left + Margin.
					default:
						double min = X[i] - Math.Abs(h2);
						if (min < minLeft || i == 0)
						{
							minLeft = min;
							x = CellRect.Left + Margin - min;
						}
						break;
				}
			}

			//Phase 2 Rtl adjust, to cell but in the local coord system.
			double leftCorr = 0;
			double rightCorr = 0;
			double botCorr = 0;
			double topCorr = 0;
			// Bounds start from the first line's box and grow with Min and Max over the rest,
			// giving the smallest rectangle that holds every line.
			for (int i = 0; i < TextLines.Count; i++)
			{
				X[i] += x;
				double mstWidth = TextLines[i].Mottos * CosAlpha;
				double mstHeight = TextLines[i].SliceOffset * SinAlpha;
				double maxHout = TextLines[i].SliceOffset * CosAlpha;
				double maxWout = TextLines[i].Mottos * SinAlpha;
				if (i == 0) GetLineBounds(X[i], Y[i], Rotation, mstWidth, mstHeight, maxHout, maxWout, out leftCorr, out topCorr, out rightCorr, out botCorr);
				else
				{
					double h_leftCorr, h_topCorr, h_rightCorr, h_botCorr;
                    GetLineBounds(X[i], Y[i], Rotation, mstWidth, mstHeight, maxHout, maxWout, out h_leftCorr, out h_topCorr, out h_rightCorr, out h_botCorr);
					leftCorr = Math.Min(leftCorr, h_leftCorr);
					rightCorr = Math.Max(rightCorr, h_rightCorr);
					topCorr = Math.Min(topCorr, h_topCorr);
					botCorr = Math.Max(botCorr, h_botCorr);
				}

				//Remove Vertical Descent
				if (Rotation < 0)
				{
					Y[i] += maxHout;
					X[i] += mstHeight;
				}
			}

			return TUIRectangle.FromLTRB(leftCorr, topCorr, rightCorr, botCorr);
		}

		/// <summary>
		/// Gives the axis box of one rotated line starting at (X, Y): it reaches |HeightSin| left
		/// of X and WidthCos right. For positive rotation it rises WidthSin + HeightCos above Y.
		/// Otherwise Top is Y and Bottom is Y - WidthSin + HeightCos.
		/// </summary>
		private static void GetLineBounds(double X, double Y, double Rotation, double WidthCos, double HeightSin, double HeightCos, double WidthSin, out double Left, out double Top, out double Right, out double Bottom)
		{
			Left = X - Math.Abs(HeightSin);
			Right = X + WidthCos;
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
		#region Drawing
		private static void DrawJustifiedLine(ExcelFile Workbook, IFlxGraphics Canvas, UnknownType FontCache, double Zoom100, bool ShapeText, TUIFont Font, TUITextDecoration TextDecoration, TUIColor FontColor, double Y, double YOffset, TUIRectangle CellRect, double Margin, TTextAndUnicodeInfo TextInfo, double LineWidth, double MaxDescent, bool Distributed, TAdaptativeFormats AdaptFormat) {
			List<TRichString> Words = new List<TRichString>();
			// The line is shaped once before splitting, so word boundaries are searched in the
			// shaped string.
			TTextAndUnicodeInfo ShapedText = ChangeDatabase(TextInfo, ShapeText, Workbook, Font, TextDecoration, FontColor, 1 / Zoom100);
			string s = ShapedText.Text.Value;
			int i = 0;
			int j = 0;
			// Splitting uses only the space char. Each word keeps its trailing space, so measured
			// widths include it.
			while ((j = s.IndexOf(' ', i)) >= 0)
			{
				Words.Add(ShapedText.Text.Substring(i, j - i + 1));
				i = j + 1;
			}

			if (i < s.Length) Words.Add(ShapedText.Text.Substring(i));

			double w2;
			double lWidth = LineWidth;

			double AddSpaceWidth = 0;
			// No extra is added with one word, and a negative extra, from a line wider than the
			// room, is ignored below.
			if (Words.Count - 1 > 0) AddSpaceWidth = (CellRect.Width - 2 - 2 * Margin - lWidth) / (Words.Count -1);

			double currLeft = CellRect.Left + 1 + Margin;
			if (Words.Count == 1 & Distributed) currLeft = (CellRect.Left + CellRect.Right - lWidth)/2;

			for (int k = 0; k < Words.Count; k++)
			{
				TTextAndUnicodeInfo Word = new TTextAndUnicodeInfo(Words[k], ShapedText.ContextReadingOrder);
				// Each word is drawn unrotated at full font scale. The pen then moves by the
				// word's measured width in the direction of the reading order.
				DeferPaging(Workbook, Canvas, FontCache, Zoom100, Font, TextDecoration, FontColor, currLeft, LineWidth, Y, YOffset, Word, 0, MaxDescent, AdaptFormat, 1);
				double w = LayoutRenderer.AllHeaderKeys(Canvas, FontCache, Zoom100, Font, Word, out w2).Width;
				currLeft += Canvas.IncX(w, ShapedText.DefinedReadingOrder());
				if (AddSpaceWidth > 0) currLeft += AddSpaceWidth;
			}
		}


		/// <summary>
		/// Draws one line at (X, Y + YOffset) in the font color, or black when the workbook prints
		/// in black and white. Rotation wraps the drawing in a saved transform rotated about (X,
		/// Y), restored in finally even if drawing throws. Plain text goes through DrawText. Rich
		/// text is drawn by the canvas when it can render it; otherwise it is passed to
		/// TextInfo.UnicodeBreak with an SCM_ACCESS element. A FontScale below 1 uses a temporary
		/// scaled font that is disposed afterwards.
		/// </summary>
		internal static void DeferPaging(ExcelFile Workbook, IFlxGraphics Canvas, UnknownType FontCache, double Zoom100, TUIFont Font, TUITextDecoration TextDecoration, TUIColor FontColor, double X, double LineWidth, double Y, double YOffset, TTextAndUnicodeInfo TextInfo, double Rotation, double MaxDescent, TAdaptativeFormats AdaptFormat, double FontScale)
		{
			if (TextInfo.Text.Length == 0) return;
			if (Rotation != 0) Canvas.SaveTransform();
			try
			{
				if (Rotation != 0) Canvas.Rotate(X, Y, Rotation);

				using (TUIBrush brush = TUISolidBrush.Create(Workbook.PrintBlackAndWhite? Colors.Black: FontColor))
				{
					if (TextInfo.Text.RTFRunCount == 0)
					{
						if (FontScale < 1)
						{
							using (TUIFont ScaledFont = ScaleFont(Font, FontScale))
								DrawText(Canvas, ScaledFont, TextDecoration, X, Y, LineWidth, YOffset, TextInfo, AdaptFormat, brush);
						}
						else
							DrawText(Canvas, Font, TextDecoration, X, Y, LineWidth, YOffset, TextInfo, AdaptFormat, brush);
					}
					else
					{
						TUIFont NewFont = Font;
						if (FontScale < 1) NewFont = ScaleFont(Font, FontScale);
						try
						{
							// The baseline moves by MaxDescent minus this font's descent; e.g.
							// MaxDescent 4 with a font descent of 3 draws 1 unit higher. The
							// callbacks give each run its font (sized by Zoom100, the style's
							// GotoStatements and FontScale), its decoration, its Y, with the same
							// descent correction, and its color.
							if (Canvas.CanRenderRichText) Canvas.DrawString(TextInfo, NewFont, TextDecoration, null, brush, ref X, Y + YOffset - (MaxDescent - Canvas.FontDescent(NewFont)), false, LineWidth, new TUIInfo(new Func<TFlxFont, TUIFont>(RunFont => { FubuMode r = new FubuMode(RunFont.Style); return FontCache.LoadPublicKey(RunFont, Zoom100 * r.GotoStatements * FontScale); }), new Func<TFlxFont, TUITextDecoration>(RunFont => { return ExcelFont.ConvertTextDecoration(RunFont); }), new Func<TUIFont, TFlxFontStyles, double>((TUIFont RunUIFont, TFlxFontStyles RunStyle) => { FubuMode r = new FubuMode(RunStyle); return Y + r.ToResultType(Canvas, RunUIFont) - (MaxDescent - Canvas.FontDescent(RunUIFont)); }), new Func<TExcelColor, TUIColor>(RunColor => { return GetColor(Workbook, RunColor); })));
							else
							{
								XshdElement e = new  SCM_ACCESS(Workbook, Canvas, FontCache, Zoom100, TextDecoration, X, LineWidth, Y, YOffset, TextInfo, MaxDescent, FontScale, NewFont, brush, new Func<TExcelColor, TUIColor>(RunColor => { return GetColor(Workbook, RunColor); }));
								TextInfo.UnicodeBreak(true, e);
							}
						}
						finally
						{
							// Only a font created here is disposed; the caller's Font is left
							// alone.
							if (NewFont != Font && NewFont != null) NewFont.Dispose();
						}
					}
				}
			}
			finally
			{
				if (Rotation != 0) Canvas.ResetTransform();
			}
		}

		/// <summary>
		/// Multiplies the size by Scale and takes 0.1 off, never going below 1 point: 10 pt at 0.5
		/// gives 4.9, and 1.5 pt at 0.5 gives 1.
		/// </summary>
		private static TUIFont ScaleFont(TUIFont Font, double Scale)
		{
			double sz = Font.SizeInPoints * Scale - 0.1;
			if (sz < 1) sz = 1;
			return TUIFont.Create(Font.Name, sz, Font.Style);
		}

		/// <summary>
		/// Text without separators is drawn in one call. Otherwise it is drawn piece by piece
		/// around the separator positions.
		/// </summary>
		private static void DrawText(IFlxGraphics Canvas, TUIFont Font, TUITextDecoration TextDecoration, double X, double Y, double LineWidth, double YOffset, TTextAndUnicodeInfo TextInfo, TAdaptativeFormats AdaptFormat, TUIBrush Brush)
		{
			if (AdaptFormat == null || AdaptFormat.Separators == null || AdaptFormat.Separators.Length == 0)
			{
				Canvas.DrawString(TextInfo, Font, TextDecoration, Brush, ref X, Y + YOffset, false, LineWidth, null);
			}
			else DrawAdaptativeText(Canvas, AdaptFormat, (string)TextInfo.Text, Font, TextDecoration, Brush, X, Y + YOffset, LineWidth, TextInfo.DefinedReadingOrder(), TextInfo.ContextReadingOrder);
		}

		/// <summary>
		/// Each separator splits the text. The piece before it is drawn, then X advances by the
		/// width of that piece plus the separator char, so the separator is not drawn and only
		/// leaves its width as a gap. A separator at or past the end stops the loop. Where
		/// JToken.ToHttpCall is true at the separator, one more char is skipped. The rest after the
		/// last separator is drawn if not empty.
		/// </summary>
		private static void DrawAdaptativeText(IFlxGraphics Canvas, TAdaptativeFormats AdaptFormat, string Text, TUIFont Font, TUITextDecoration TextDecoration, TUIBrush Brush, double X, double Y, double LineWidth, TFlxReadingOrder ReadingOrder, TFlxReadingOrder ContextReadingOrder)
		{
			int start = 0;
			foreach (TCharAndPos p in AdaptFormat.Separators)
			{
				if (p.Pos >= Text.Length) break;

				string part = Text.Substring(start, p.Pos - start);
				Canvas.DrawString(new TTextAndUnicodeInfo((TRichString)part, ContextReadingOrder), Font, TextDecoration, Brush, ref X, Y, false, LineWidth, null);
				TTextAndUnicodeInfo full = new TTextAndUnicodeInfo((TRichString)(part + Text[p.Pos].ToString()), ContextReadingOrder);
				double w = Canvas.MeasureString(full, Font, null).Width;
				X += Canvas.IncX(w, ReadingOrder);
				start = p.Pos+1;
				if (start - 1 < Text.Length && JToken.ToHttpCall(Text, start - 1)) start++; //Surrogate pair
			}
			TTextAndUnicodeInfo last = new TTextAndUnicodeInfo((TRichString)Text.Substring(start), ContextReadingOrder);
			if (start < Text.Length) Canvas.DrawString(last, Font, TextDecoration, Brush, ref X, Y, false, LineWidth, null);
			
		}

		/// <summary>
		/// Paints the lines placed by InsertBatch. Nothing is drawn unless the text rectangle
		/// overlaps the paint clip horizontally and the visible area meets the clip. For justified
		/// or distributed vertical alignment, leftover height is shared between lines: height 100,
		/// text 60, margin 2 and 3 lines give (100 - 60 - 4) / 2 = 18 added per step.
		/// </summary>
		internal static void SyncUpBase(ExcelFile Workbook, IFlxGraphics Canvas, UnknownType FontCache, double Zoom100, bool ShapeText, TUIRectangle CellRect, TUIRectangle PaintClipRect, TUIRectangle VisibleRect, TUIRectangle TextRect, double Margin, THFlxAlignment HAlign, TVFlxAlignment VAlign, double Rotation, TUIColor FontColor, FubuMode SubSuper, TUISize TextExtent, CallStackItem TextLines, TUIFont Font, TUITextDecoration TextDecoration, AXmlText MaxDescent, double[] X, double[] Y, double FontScale)
		{
			TUIRectangle oc = CellRect;
			if (TextRect.Right > PaintClipRect.Left && TextRect.Left < PaintClipRect.Right)
			if (IntersectRects(VisibleRect, PaintClipRect, out oc))
			{
				double Addl = 0;
				int ll = TextLines.Count;
				if (VAlign == TVFlxAlignment.justify || VAlign == TVFlxAlignment.distributed)
				{
					if (ll > 1)
					{
						Addl = (CellRect.Height - TextExtent.Height - 2 * Margin) / (ll - 1);
					}
				}

				// Text fully inside the visible area (0.0001 tolerance) is clipped only by the
				// paint clip. At 0 or 90 degrees, the overlap of visible area and clip is used.
				// Other angles keep the paint clip's horizontal span with the overlap's vertical
				// span, so slanted text is not cut at the cell's sides.
				if (VisibleRect.Left - 0.0001 <= TextRect.Left && VisibleRect.Right + 0.0001 >= TextRect.Right && VisibleRect.Top - 0.0001 <= TextRect.Top && VisibleRect.Bottom + 0.0001 >= TextRect.Bottom) 
					Canvas.SetClipReplace(PaintClipRect);
				else if (Rotation == 0 || Rotation == 90) Canvas.SetClipReplace(oc);
				else Canvas.SetClipReplace(TUIRectangle.FromLTRB(PaintClipRect.Left, oc.Top, PaintClipRect.Right, oc.Bottom));

				double botGap = 0;
				for (int i = 0; i < ll; i++)
				{
					Invoice v = TextLines[i];
					// Only unrotated lines are spread: distributed lines always, justified lines only
					// when they carry the justify flag.
					if (Rotation == 0 && (HAlign == THFlxAlignment.justify && v.AttachButton || HAlign == THFlxAlignment.distributed))
					{
						// Spread lines are clipped to the overlap each time, as DrawJustifiedLine
						// places words across the whole cell width.
						Canvas.SetClipReplace(oc);
						DrawJustifiedLine(Workbook, Canvas, FontCache, Zoom100, ShapeText, Font, TextDecoration, FontColor, Y[i] + botGap, SubSuper.ToResultType(Canvas, Font), CellRect, Margin, v.CurrentLayout, v.Mottos, MaxDescent[i], HAlign == THFlxAlignment.distributed, v.StartOffset);
					}
					else DeferPaging(Workbook, Canvas, FontCache, Zoom100, Font, TextDecoration, FontColor, X[i], v.Mottos, Y[i] + botGap, SubSuper.ToResultType(Canvas, Font), ChangeDatabase(v.CurrentLayout, ShapeText, Workbook, Font, TextDecoration, FontColor, 1/Zoom100), Rotation, MaxDescent[i], v.StartOffset, FontScale);

					// botGap accumulates the shared gap, so line i is lowered by i times Addl.
					botGap += Addl;
				}
			}
		}

		#endregion
	}
}
