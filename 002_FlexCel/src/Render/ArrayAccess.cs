/*
 * Lays out and paints the text of a cell. SetCondition measures the text and splits it into lines,
 * filling a StringLiteral whose CustomCodec entries carry each width in ReadIndex and each height
 * in StatePlayback, plus a NonRequest of descents. Populate turns those sizes into parallel left
 * and top arrays, for straight or rotated text, and returns the bounding rectangle. BuildResult
 * then sets clipping and draws line i at lineLeft[i], lineTop[i] with descents[i], so the line
 * list and all three arrays must stay index-aligned. ListOneTime reorders characters and rebuilds
 * font runs just before drawing.
 */
#nullable disable
using System;
using System.Collections.Generic;
using FlexCel.Core;

#nullable disable

namespace FlexCel.Render
{
	static class ArrayAccess 
	{
		/// <summary>
		/// The overlap is built even when the rectangles do not meet, so result may be inverted.
		/// The method returns true only if the overlap is more than 0.001 wide and tall. For
		/// example, horizontal spans [0,10] and [10,20] give Left=Right=10, which returns false, so
		/// touching edges do not count.
		/// </summary>
		static private bool IntersectRect(TUIRectangle rect1, TUIRectangle rect2, out TUIRectangle result)
		{
			result = TUIRectangle.FromLTRB(Math.Max(rect1.Left, rect2.Left), Math.Max(rect1.Top, rect2.Top), Math.Min(rect1.Right, rect2.Right), Math.Min(rect1.Bottom, rect2.Bottom));
			return result.Left < result.Right - 0.001 && result.Top < result.Bottom - 0.001;
		}

		static private TUIColor GetColor(ExcelFile xls, TExcelColor color)
		{
			// Black is the fallback when the Excel color cannot be resolved against the file.
			return color.ToColor(xls, Colors.Black);
		}

		#region RemoveLinks
		static internal TRichString RemoveAllLinks(TRichString s, bool trimEnd, TFlxReadingOrder valueRTL, CV_LABEL_TYPE hasRTLChar)
		{
			// Input is returned untouched when not trimming, when it is null, or when it has fewer
			// than two characters.
			if (!trimEnd || s == null || s.Length < 2) return s;

			string res = hasRTLChar.InitToolbar(s.Value); 
			// The original instance is reused when the ordinal text is unchanged, keeping its
			// formatting runs; otherwise a TRichString is built from the returned string alone.
			if (String.Equals(s.Value, res, StringComparison.Ordinal)) return s;
			return new TRichString(res);
		}
		#endregion

		#region Unicode Break Func
		
		static internal TTextAndUnicodeInfo ListOneTime(TTextAndUnicodeInfo tu, bool trimEnd, ExcelFile xls, TUIFont TheFont, TUITextDecoration TextDecoration, TUIColor DefaultColor, double scaleFactor)
		{
			// The same guard as RemoveAllLinks applies: no trimming, no text, or under two
			// characters returns the input itself.
			if (!trimEnd || tu == null || tu.Text == null || tu.Length < 2) return tu;

			// The defined reading order maps to -1 (context), 0 (left to right) or 1 (right to
			// left) for AXmlAttribute. Any other value keeps -1.
			sbyte isRTL = -1;
			TFlxReadingOrder isrtlc = tu.DefinedReadingOrder();
			switch (isrtlc)
			{
				case TFlxReadingOrder.Context: 
					isRTL = -1;
					break;
				case TFlxReadingOrder.LeftToRight: 
					isRTL = 0;
					break;
				case TFlxReadingOrder.RightToLeft: 
					isRTL = 1;
					break;
			}
			AXmlAttribute alb = new AXmlAttribute(tu.Text.Value, isRTL);
			int[] pos = new int[]{tu.Length};
			int[] newPos = alb.VisitField(pos);
			sbyte[] inlineSwitch = alb.InlineSwitch;
			
			// The check is true only when every index maps to itself, that is, when the order is
			// the identity. In that case the original object is returned and no font is created.
			bool sameLen = true;
			for(int i = 0; i < newPos.Length; i++)
				if (newPos[i] != i)
				{
					sameLen = false;
					break;
				}
			if (sameLen) return tu;

			char[] newstring = new char[newPos.Length];
			List<TRTFRun> newformats = new List<TRTFRun>();
			int lastFont = -1;
			int rtfCount = tu.Text.RTFRunCount;
			// Character i of the result is taken from source index newPos[i] and passed through
			// CV_integral.TestPassword, flagged by IsSwitchedChar for that source position. Runs
			// are rebuilt in the new order, and a TRTFRun is added only when the font index
			// differs from the last one added.
			for(int i = 0; i < newstring.Length; i++)
			{
				newstring[i] = CV_integral.TestPassword(tu.Text[newPos[i]], IsSwitchedChar(inlineSwitch[newPos[i]]));
				int oldf = tu.Text.GetFontForChar(newPos[i]);
				// A character with no run (oldf == -1) after position 0 gets a font built from
				// TheFont, DefaultColor and decoration. At i == 0 nothing is added, so the
				// string's default format covers it.
				if (oldf == -1 && i > 0)
				{
					int nf = CreateFontIndex(xls, TheFont, DefaultColor, TextDecoration, scaleFactor);
					if (lastFont != nf)
					{
						if (nf >= 0) newformats.Add(new TRTFRun(i, nf));
						lastFont = nf;
					}
				}
				// Only run indexes inside the run count are used; the run's FontIndex becomes the
				// font at new position i.
				if (oldf >= 0 && oldf < rtfCount)
				{
					int nf = tu.Text.RTFRun(oldf).FontIndex;
					if (lastFont != nf)
					{
						if (nf >= 0) newformats.Add(new TRTFRun(i, nf));
						lastFont = nf;
					}					
				}

			}
			// The context reading order is carried over unchanged to the rebuilt text.
			return new TTextAndUnicodeInfo(new TRichString(new string(newstring), newformats, xls), tu.ContextReadingOrder);
		}
		#endregion

		static private bool IsSwitchedChar(sbyte r)
		{
			// Only inlineSwitch values 3 through 6 inclusive set the flag passed to TestPassword.
			return r >= 3 && r <= 6;
		}

		static private int CreateFontIndex(ExcelFile xls, TUIFont TheFont, TUIColor DefaultColor, TUITextDecoration TextDecoration, double scaleFactor)
		{
			// Each call adds the built font to xls, and the returned index is used as a run font.
			// Negative results are skipped by the caller.
			TFlxFont fnt = ExcelFont.CreateFont(TheFont, DefaultColor, TextDecoration, scaleFactor);
			return xls.AddFont(fnt);
		}

		/// <summary>
		/// The rectangle and every line origin are shifted by the same dx and dy, in place. If
		/// either array is null, only rect moves. lineTop must be at least as long as lineLeft.
		/// </summary>
		static internal void DeleteTrigger(ref TUIRectangle rect, double[] lineLeft, double[] lineTop, double dx, double dy)
		{
			rect.Offset(dx, dy);
			if (lineLeft != null && lineTop != null)
				for(int i = 0; i < lineLeft.Length; i++)
				{
					lineLeft[i] += dx;
					lineTop[i] += dy;
				}
		}


		/// <summary>
		/// Returns the length available along the text direction. Zero rotation is handled apart
		/// because the rotated formula divides by sin. For a rotation of 90 with height 100, margin
		/// 2 and textHeight 10: cos is about 0 and sin is 1, giving 96. For 30 degrees: (100 - 4 -
		/// 8.66) / 0.5 = 174.68.
		/// </summary>
		static private double FullLine(ref TUIRectangle rect, double margin, double rotation, double textHeight)
		{
			if (rotation == 0)
			{
				return rect.Right - rect.Left - 2 * margin;
			}

			double r = Math.Sin((rotation * Math.PI) / 180);
			double c = Math.Cos((rotation * Math.PI) / 180);
			return (rect.Height - 2 * margin - textHeight * c) / Math.Abs(r);
		}


		static internal void SetCondition(IFlxGraphics g, Provenance palr, double dpiFactor, TUIRectangle rect, double margin, bool wordWrap, double rotation, bool justify,
			TTextAndUnicodeInfo text, TUIFont font, TAdaptativeFormats fmts, out TUISize textSize, out StringLiteral lines, out NonRequest descents)
		{
			textSize = new TUISize(0, 0);
			lines = new StringLiteral();
			descents = new NonRequest();
			double maxWidth;

			// With wrapping or justifying, the height of the sample TTextAndUnicodeInfo.M sets the
			// rotated line budget. MergeResult.TypedInvoke then fills lines, textSize and
			// descents.
			if (wordWrap || justify)
			{
				double descent;
				double lineHeight = MergeResult.Distance(g, palr, dpiFactor, font, TTextAndUnicodeInfo.M, out descent).Height;
				maxWidth = FullLine(ref rect, margin, rotation, lineHeight);
				MergeResult.TypedInvoke(g, palr, dpiFactor, text, font, maxWidth, lines, out textSize, justify, descents, fmts);
			}
			else
			{
				// Without wrapping, the whole text is one line. Its measured width goes to
				// ReadIndex, its height to StatePlayback, and its single descent is recorded.
				lines.Add(new CustomCodec(text, false, 0, 0, fmts));
				double descent = 0;

				textSize = MergeResult.Distance(g, palr, dpiFactor, font, text, out descent);
				lines[0].ReadIndex = textSize.Width;
				lines[0].StatePlayback = textSize.Height;
				maxWidth = FullLine(ref rect, margin, rotation, textSize.Height);
				descents.Add(descent);
			}
			// When the formats hold a wildcard position, the width budget drops by both margins a
			// second time (FullLine already removed them once). Unless justifying, the wildcard
			// line is then grown to fit.
			if (fmts != null && fmts.WildcardPos >= 0)
			{
				maxWidth -= 2 * margin;
				if (!justify) FitWildcard(g, palr, dpiFactor, font, maxWidth, lines, ref textSize);
			}
		}

		/// <summary>
		/// Lines are scanned in order. Expansion stops with no change if any line up to the
		/// wildcard line has no NormalMode or has rich text runs. Only the first line whose Bubbles
		/// has a WildcardPos of 0 or more is expanded.
		/// </summary>
		static private void FitWildcard(IFlxGraphics g, Provenance palr, double dpiFactor, TUIFont font, double maxWidth, StringLiteral lines, ref TUISize result)
		{
			CustomCodec wildcardLine = null;
			foreach (CustomCodec line in lines)
				if (line.NormalMode == null || line.NormalMode.Text.RTFRunCount > 0)
					return;
				else
				{
					if (line.Bubbles != null && line.Bubbles.WildcardPos >= 0)
					{
						wildcardLine = line;
						break;
					}
				}

			if (wildcardLine == null) return;

			CoalesceTest(g, palr, dpiFactor, font, maxWidth, ref result, wildcardLine);			
		}

		/// <summary>
		/// The character at WildcardPos (two when Installation.DoActivated holds and a next
		/// character exists) is removed. It is then re-inserted at the same position while the
		/// measured width stays under maxWidth, and the last text that fit is kept. Example: "ab*c"
		/// with position 2 starts as "abc"; if that fits, the loop tries "ab*c", then "ab**c", and
		/// so on. If even "abc" is too wide, the line keeps "abc" and its old ReadIndex. The guard
		/// limits the loop to 1001 measurements.
		/// </summary>
		static internal void CoalesceTest(IFlxGraphics g, Provenance palr, double dpiFactor, TUIFont font, double maxWidth, ref TUISize result, CustomCodec line)
		{
			if (line == null || line.Bubbles == null) return;
			int wildcardPos = line.Bubbles.WildcardPos;
			if (wildcardPos < 0) return;
			string wholeText = line.NormalMode.ToString();
			string wildCard = string.Empty + wholeText[wildcardPos];
			if (Installation.DoActivated(wholeText, wildcardPos) && wildcardPos + 1 < wholeText.Length) wildCard += wholeText[wildcardPos + 1];
			string originalText = wholeText;

			wholeText = wholeText.Remove(wildcardPos, wildCard.Length);
			string addedText = wholeText;
			double updatedWidth;
			double minWidth = line.ReadIndex;

			int guard = 0;
			do
			{
				double d;
				updatedWidth = MergeResult.Distance(g, palr, dpiFactor, font, new TTextAndUnicodeInfo(new TRichString(wholeText), line.NormalMode.ContextReadingOrder), out d).Width;
				if (updatedWidth < maxWidth)
				{
					addedText = wholeText;
					minWidth = updatedWidth;

					wholeText = wholeText.Insert(wildcardPos, wildCard);
				}
				guard++;
			}
			while (guard <= 1000 && updatedWidth < maxWidth);

			// The line becomes plain text. Bubbles positions are shifted by the length difference
			// at wildcardPos: Upsert when characters were removed, MapType when characters were
			// added.
			line.NormalMode = new TTextAndUnicodeInfo(new TRichString(addedText), line.NormalMode.ContextReadingOrder);
			if (originalText.Length > addedText.Length) line.Bubbles.Upsert(wildcardPos, originalText.Length - addedText.Length);
			if (originalText.Length < addedText.Length) line.Bubbles.MapType(wildcardPos, addedText.Length - originalText.Length);

			// The line width is updated, but the overall textSize width only ever grows here.
			line.ReadIndex = minWidth;
			if (result.Width < minWidth) result.Width = minWidth;
		}

		/// <summary>
		/// The output arrays get one slot per line. Distributed or justified vertical alignment
		/// uses a factor of 1, so line steps are not scaled; BuildResult spreads the leftover space
		/// instead.
		/// </summary>
		static internal TUIRectangle Populate(out double[] cellLeft1, out double[] cellTop1, TTextAndUnicodeInfo text, Constant valign, ref Controller1 rtl, double reservedBorder, double rotation, TUIRectangle rectangle, double preferedWidth, TUISize maxSize, bool autoSize, bool floatingShort, double margin, double margin1, StringLiteral sizes, double scaleFactor, TVFlxAlignment vAlign, bool overflow)
		{
			double sfactor = (vAlign == TVFlxAlignment.distributed || vAlign == TVFlxAlignment.justify)? 1: scaleFactor;
			cellLeft1 = new double[sizes.Count];
			cellTop1 = new double[sizes.Count];

			if (rotation == 0)
			{
				return AlignLines(cellLeft1, cellTop1, valign, ref rtl, reservedBorder, ref rectangle, preferedWidth, ref maxSize, autoSize, floatingShort, text.TextStartsRightToLeft, sizes, sfactor);
			}
			else
			{
				return AlignRotatedLines(cellLeft1, cellTop1, valign, rtl, rotation, ref rectangle, preferedWidth, autoSize, margin, margin1, sizes, sfactor, overflow);
			}
		}

		static private TUIRectangle AlignLines(double[] left, double[] top, Constant valign, ref Controller1 rtlcell, double indent, ref TUIRectangle rect, double margin, ref TUISize maxSize, bool autoSize, bool floatingShort, bool startsRightToLeft, StringLiteral lines, double sfactor)
		{
			double p = 0;
			double min = 0;
			// The block height is the last line's height plus the scaled rest of maxSize.Height.
			// For example, with a height of 30, a last line of 10 and sfactor 0.5, the result is
			// 10 + 20 * 0.5 = 20. With no lines it is maxSize.Height.
			double maxheight = (top.Length < 1)? maxSize.Height: lines[top.Length - 1].StatePlayback + (maxSize.Height - lines[top.Length - 1].StatePlayback) * sfactor;
			
			for(int i = 0; i < left.Length; i++)
			{
				// Each top is the running offset p plus the line's own height. TokenProvider
				// starts below rect.Top + margin, BinFolder centres a block of maxheight, and any
				// other value aligns the block to rect.Bottom - margin.
				switch (valign)
				{
					case Constant.TokenProvider:
						top[i] = p + rect.Top + margin + lines[i].StatePlayback;
						break;
					case Constant.BinFolder:
						top[i] = p + (rect.Top + rect.Bottom - maxheight) / 2 + lines[i].StatePlayback;
						break;
					default:
						top[i] = p + (rect.Bottom - margin) - maxheight + lines[i].StatePlayback;
						break;
				}

				p += lines[i].StatePlayback * sfactor;
				
				Controller1 rtl = rtlcell;
				
				// Under autoSize, a right-to-left start forces Development, and floatingShort then
				// forces CallVirt, winning because it is checked second. The choice is written
				// back through rtlcell, so later lines and the caller see it.
				if (autoSize)
				{
					if (startsRightToLeft)
						rtlcell = rtl = Controller1.Development;
					if (floatingShort)
						rtlcell = rtl = Controller1.CallVirt;
				}
				// CallVirt centres the line width in rect without margins. Development
				// right-aligns against margin and indent. Any other value left-aligns at margin +
				// 0.72 + indent.
				if (rtl == Controller1.CallVirt)
					left[i] = (rect.Left + rect.Right - lines[i].ReadIndex) / 2;
				else if (rtl == Controller1.Development)
				{
					left[i] = (rect.Right - margin) - lines[i].ReadIndex - indent;
				}
				else
				{
					left[i] = rect.Left + margin + 0.72 + indent;
				}

				// min tracks the leftmost line start, which becomes the left of the returned
				// rectangle.
				if (i == 0 || min > left[i]) min = left[i];
			}
			// The returned rectangle starts at the first line's top (its top minus its height),
			// with maxSize width and the block height. With no lines it uses rect.Top + margin.
			return new TUIRectangle(min, top.Length < 1 ? rect.Top + margin : top[0] - lines[0].StatePlayback, maxSize.Width, maxheight);
		}

		static private TUIRectangle AlignRotatedLines(double[] lineLeft, double[] lineTop, Constant valign, Controller1 alignment, double rotation, ref TUIRectangle rect, double margin, bool autoSize, double preferedWidth, double scaleFactor, StringLiteral lines, double margin1, bool overflow)
		{
			Controller1 rtl = alignment;
			// Under autoSize the alignment follows the angle. A rotation of 90, or any angle that
			// is neither positive nor -90, gives Development; other positive angles and -90 give
			// RemoveOn. overflow then swaps Development to RemoveOn and value 0 to Development.
			if (autoSize)
			{
				if (rotation == 90)
					rtl = Controller1.Development;
				else if (rotation > 0)
					rtl = Controller1.RemoveOn;
				else if (rotation == -90)
					rtl = Controller1.RemoveOn;
				else
					rtl = Controller1.Development;
				if (overflow)
				{
					if (rtl == Controller1.Development)
						rtl = Controller1.RemoveOn;
					else if (rtl == 0)
						rtl = Controller1.Development;
				}
			}
			double mPos = 0;
			double left = 0;
			double minlrtl = 0;
			double maxlrtl = 0;

			for(int i = 0; i < lines.Count; i++)
			{
				double marginSFactor = lines[i].StatePlayback * scaleFactor;
				double cp = (Math.Abs(lines[i].ReadIndex * preferedWidth)) + marginSFactor;
			
				switch (valign)
				{
					case Constant.TokenProvider:
						lineTop[i] = rect.Top + margin + cp;
						break;
					case Constant.BinFolder:
						lineTop[i] = (rect.Top + rect.Bottom + cp) / 2;
						break;
					default:
						lineTop[i] = (rect.Bottom - margin);
						break;
				}
				// With negative rotation, each top is raised by the same cp that was used for
				// alignment.
				if (rotation < 0)
					lineTop[i] -= cp;

				double width = lines[i].ReadIndex * scaleFactor;
				double margin3 = lines[i].StatePlayback * preferedWidth;			

				// Positive rotation steps by the current line's height, and negative rotation
				// steps by the previous line's height.
				if (i > 0)
				{
					int i2 = (rotation > 0)? i: i - 1;
					double M = lines[i2].StatePlayback / preferedWidth;

					mPos += M;
				}
				lineLeft[i] = mPos;
				if (i > 0)
					lineLeft[i] += ((lineTop[0] - lineTop[i]) * scaleFactor) / preferedWidth;

				// For CallVirt the min and max extents span all lines, and left is computed once
				// at the last line to centre that span. It is corrected by the first line's bar
				// length for positive angles, or by its width for negative angles.
				if (rtl == Controller1.CallVirt)
				{
					double newmaxlrtl = (lineLeft[i] + width);
					if (newmaxlrtl > maxlrtl || i == 0)
						maxlrtl = newmaxlrtl;
					double newminlrtl = lineLeft[i] - Math.Abs(margin3);
					if (newminlrtl < minlrtl || i == 0) minlrtl = newminlrtl;
					if (i == lines.Count - 1)
					{
						if (rotation > 0)
						{
							//first bar
							double barLen = lines[0].StatePlayback * preferedWidth;
							left = ((rect.Left + rect.Right) - (maxlrtl - minlrtl)) / 2 + barLen;
						}
						else
						{
							//first bar
							double frstWidth = lines[0].ReadIndex * scaleFactor;
							left = ((rect.Left + rect.Right) + (maxlrtl - minlrtl)) / 2 - frstWidth;
						}
					}
				}
				else if (rtl == Controller1.Development)
				{
					// For Development, left is chosen so that the line reaching furthest right
					// ends at rect.Right - margin.
					double newMax = lineLeft[i] + width;
					if (newMax > maxlrtl || i == 0)
					{
						maxlrtl = newMax;
						left = rect.Right - margin - newMax;
					}
				}
				else
				{
					// For any other alignment, left is chosen so that the line reaching furthest
					// left starts at rect.Left + margin.
					double newMin = lineLeft[i] - Math.Abs(margin3);
					if (newMin < minlrtl || i == 0)
					{
						minlrtl = newMin;
						left = rect.Left + margin - newMin;
					}
				}
			}
			//Now edit the entire result so it is displayed correctly
			double minres = 0;
			double mintop = 0;
			double maxres = 0;
			double maxtop = 0;
			// The second pass applies the common left offset and unions each line's bounds. For
			// negative rotation, positions are adjusted only after their bounds were taken.
			for(int i = 0; i < lines.Count; i++)
			{
				lineLeft[i] += left;
				double width = lines[i].ReadIndex * scaleFactor;
				double marginScale = lines[i].StatePlayback * preferedWidth;
				double margin3xsc = lines[i].StatePlayback * scaleFactor ;
				double margin3 = lines[i].ReadIndex * preferedWidth;

				if (i == 0)
					GetLineBounds(lineLeft[i], lineTop[i], rotation, width, marginScale, margin3xsc, margin3, out minres, out mintop, out maxres, out maxtop);
				else
				{
					double tminres, tmintop, tmaxres, tmaxtop;
					GetLineBounds(lineLeft[i], lineTop[i], rotation, width, marginScale, margin3xsc, margin3, out tminres, out tmintop, out tmaxres, out tmaxtop);
					minres = Math.Min(minres, tminres);
					maxres = Math.Max(maxres, tmaxres);
					maxtop = Math.Max(maxtop, tmaxtop);
					mintop = Math.Min(mintop, tmintop);
				}

				//Set Results
				if (rotation < 0)
				{
					lineTop[i] += margin3xsc;					
					lineLeft[i] += marginScale;
				}
			}

			return TUIRectangle.FromLTRB(minres, mintop, maxres, maxtop);
		}

		/// <summary>
		/// Horizontal bounds run from the left minus |marginScale| to the left plus width. Positive
		/// rotation extends upward from textTopPos by margin3 + margin3xsc. Otherwise mintop is
		/// textTopPos and maxtop is textTopPos - margin3 + margin3xsc.
		/// </summary>
		static private void GetLineBounds(double textLeftPos, double textTopPos, double rotation, double width, double marginScale, double margin3xsc, double margin3, out double minres, out double mintop, out double maxres, out double maxtop)
		{
			minres = textLeftPos - Math.Abs(marginScale);
			maxres = textLeftPos + width;
			if (rotation > 0)
			{
				mintop = textTopPos - margin3 - margin3xsc;
				maxtop = textTopPos;
			}
			else
			{
				mintop = textTopPos;
				maxtop = textTopPos - margin3 + margin3xsc;
			}
		}

		#region Paint
		static private void DrawJustified(ExcelFile xls, IFlxGraphics g, Provenance palr, double dpiFactor, bool memo, TUIFont Font, TUITextDecoration TextDecoration, TUIColor DefaultColor, double y, double ascent, TUIRectangle Rect, double margin, TTextAndUnicodeInfo text, double textWidth, double descent, bool distributed, TAdaptativeFormats fmts)
		{
			//we are going to draw a 1 pixel border around the text so we leave at least 1px free to draw gridlines.
			List<TRichString> wordlist = new List<TRichString>();
			// The whole line is reordered once, so words are cut from the text as displayed. The
			// font scale is 1/dpiFactor.
			TTextAndUnicodeInfo tu = ListOneTime(text, memo, xls, Font, TextDecoration, DefaultColor, 1.0 / dpiFactor);
			string s = tu.Text.Value;
			int prevpos = 0;
			int pos=0;
			// Each word keeps its trailing space, and any remainder after the last space is the
			// final word.
			while ((pos = s.IndexOf(' ', prevpos)) >= 0)
			{
				wordlist.Add(tu.Text.Substring(prevpos, pos - prevpos + 1));
				prevpos = pos + 1;
			}
			if (prevpos < s.Length) wordlist.Add(tu.Text.Substring(prevpos));

			double tw;
			double wordDescent;
			double taxingspace = 0;
			// Leftover width is spread evenly between gaps. For example, width 100, margin 2,
			// textWidth 60 and 3 words give (100 - 2 - 4 - 60) / 2 = 17 per gap. A single
			// distributed word is centred instead.
			if ((wordlist.Count - 1) > 0) taxingspace = (Rect.Width - 2 - 2 * margin - textWidth)/(wordlist.Count - 1);
			double startRealXpos = Rect.Left + 1 + margin;
			if (wordlist.Count == 1 && distributed)
			{ 
				startRealXpos = (Rect.Left + Rect.Right - 2 - 2 * margin - textWidth)/2;
			}
			for(int i = 0; i < wordlist.Count; i++)
			{
				TTextAndUnicodeInfo tuw = new TTextAndUnicodeInfo(wordlist[i], tu.ContextReadingOrder);
				GetDefaultWeb(xls, g, palr, dpiFactor, Font, TextDecoration, DefaultColor, startRealXpos, textWidth, y, ascent, tuw, 0, descent, fmts, 1);
				tw = MergeResult.Distance(g, palr, dpiFactor, Font, tuw, out wordDescent).Width;

				// The pen moves by each word's measured width through g.IncX, using the line's
				// reading order. A negative gap, which occurs when the text is wider than the
				// cell, is ignored.
				startRealXpos += g.IncX(tw, tu.DefinedReadingOrder());

				if (taxingspace > 0) startRealXpos += taxingspace;
			}
		}

		static internal void GetDefaultWeb(ExcelFile xls, IFlxGraphics g, Provenance palr, double dpiFactor, TUIFont Font, TUITextDecoration TextDecoration, TUIColor DefaultColor, double x, double textWidth, double y, double ascent, TTextAndUnicodeInfo text, double rotation, double descent, TAdaptativeFormats fmts, double fontScale)
		{
			// Empty text draws nothing. A rotation saves the transform and rotates about (x, y),
			// and the finally block restores it even if drawing throws.
			if (text.Text.Length == 0) return;
			if (rotation != 0) g.SaveTransform();
			try
			{
				if (rotation != 0) g.Rotate(x, y, rotation);

				using (TUIBrush brush = TUISolidBrush.Create(xls.PrintBlackAndWhite? Colors.Black: DefaultColor))
				{
					// Text without runs is drawn with one brush. When fontScale is below 1, a
					// temporary scaled font is used and disposed.
					if (text.Text.RTFRunCount == 0)
					{
						if (fontScale < 1)
						{
							using(TUIFont tmpf = ScaleFont(Font, fontScale))
							{
								DrawText(g, tmpf, TextDecoration, x, y, textWidth, ascent, text, fmts, brush);
							}
						}
						else
							DrawText(g, Font, TextDecoration, x, y, textWidth, ascent, text, fmts, brush);
					}
					else
					{
						TUIFont UseFont = Font;
						if (fontScale < 1)	UseFont = ScaleFont(Font, fontScale);
						try
						{
							// Graphics that render rich text get callbacks. These resolve each run
							// font through palr at dpiFactor * Contravariant * fontScale, and
							// supply its decoration, its baseline and its color. Other graphics
							// are driven through LookupGroup by UnicodeBreak.
							if (g.CanRenderRichText)
							{
								// The baseline is y + ascent, corrected by the difference between
								// the line's descent and this font's descent.
								g.DrawString(text, UseFont, TextDecoration, null, brush, ref x, y + ascent - (descent - g.FontDescent(UseFont)), false, textWidth, new TUIInfo(fnt =>
								{
									FeatureData style = new FeatureData(fnt.Style);
									return palr.GetOrDefault(fnt, dpiFactor * style.Contravariant * fontScale);
								},
								fnt => ExcelFont.ConvertTextDecoration(fnt),
								(TUIFont font, TFlxFontStyles fontStyle) =>
								{
									FeatureData style = new FeatureData(fontStyle);
									return y + style.BeginDelete(g, font) - (descent - g.FontDescent(font));
								}, color => GetColor(xls, color)
							 ));
							}
							else
							{
								CustomProfile2 rcg = new LookupGroup(xls, g, palr, dpiFactor, TextDecoration, x, textWidth, y, ascent, text, descent, fontScale, UseFont, brush, color => GetColor(xls, color));
								text.UnicodeBreak(true, rcg);
							}
						}
						finally
						{
							// Only a scaled copy is disposed; the caller's Font is never disposed
							// here.
							if (!object.ReferenceEquals(UseFont, Font) && UseFont != null) UseFont.Dispose();
						}
					}
				}
			}
			finally
			{
				if (rotation != 0) g.ResetTransform();
			}
		}

		static private TUIFont ScaleFont(TUIFont font, double scale)
		{
			// A 10 pt font at scale 0.8 becomes 8 - 0.1 = 7.9 pt, with a floor of 1 pt. The caller
			// owns the returned font.
			double newsize = (font.SizeInPoints * scale) - 0.1;
			if (newsize < 1) newsize = 1;
			return TUIFont.Create(font.Name, newsize, font.Style);
		}

		static private void DrawText(IFlxGraphics g, TUIFont font, TUITextDecoration textDecoration, double x, double y, double textWidth, double ascent, TTextAndUnicodeInfo text, TAdaptativeFormats fmts, TUIBrush brush)
		{
			// Without separators, the text is drawn in one call at the baseline.
			if (fmts == null || fmts.Separators == null || fmts.Separators.Length == 0)
			{
				g.DrawString(text, font, textDecoration, brush, ref x, y + ascent, false, textWidth, null);
			}
			else
			{				
				DrawSeparated(g, fmts, ((string)text.Text), font, textDecoration, brush, x, y + ascent, textWidth, text.DefinedReadingOrder(), text.ContextReadingOrder);
			}
		}

		/// <summary>
		/// Segments between separator positions are drawn one by one. After each segment, x
		/// advances by the width of the segment plus its separator, so the separator's space is
		/// reserved but the separator itself is not drawn. Example: "1,234" with a separator at 1
		/// draws "1", advances by the width of "1,", then draws "234". Positions must increase; one
		/// at or past the end stops the loop.
		/// </summary>
		static private void DrawSeparated(IFlxGraphics g, TAdaptativeFormats fmts, string s, TUIFont font, TUITextDecoration textDecoration, TUIBrush brush, double x, double y, double textWidth, TFlxReadingOrder readingOrder, TFlxReadingOrder contextReadingOrder)
		{
			int start = 0;
			
			for(int i = 0; i < fmts.Separators.Length; i++)
			{
				TCharAndPos sep = fmts.Separators[i];
				if (sep.Pos >= s.Length)
					break;
				string part = s.Substring(start, sep.Pos - start);
				TTextAndUnicodeInfo partInfo = new TTextAndUnicodeInfo((TRichString)part, contextReadingOrder);
				g.DrawString(partInfo, font, textDecoration, brush, ref x, y, false, textWidth, null);
				TTextAndUnicodeInfo partWithSep = new TTextAndUnicodeInfo((TRichString)(part + s[sep.Pos]), contextReadingOrder);
								
				double tn = g.MeasureString(partWithSep, font, null).Width;

				x += g.IncX(tn, readingOrder);
				start = sep.Pos + 1;
				// When Installation.DoActivated holds at the separator, one more character is
				// skipped.
				if (start - 1 < s.Length && Installation.DoActivated(s, start - 1)) start++;
			}
			TTextAndUnicodeInfo rest = new TTextAndUnicodeInfo((TRichString)s.Substring(start), contextReadingOrder);
			if (start < s.Length) g.DrawString(rest, font, textDecoration, brush, ref x, y, false, textWidth, null);
		}

		static internal void BuildResult(ExcelFile xls, IFlxGraphics g, Provenance palr, double dpiFactor, bool trimEnd, TUIRectangle cellRect, TUIRectangle clipRect, TUIRectangle textRect, TUIRectangle paintRect, double margin, THFlxAlignment hAlign, TVFlxAlignment vAlign, double rotation, TUIColor color, FeatureData fontInfo, TUISize textSize, StringLiteral lines, TUIFont font, TUITextDecoration textDecoration, NonRequest descents, double[] lineLeft, double[] lineTop, double fontScale)
		{
			TUIRectangle clip = cellRect;
			// Drawing happens only when paintRect overlaps clipRect horizontally and the text
			// rectangle meets the clip.
			if (paintRect.Right > clipRect.Left && paintRect.Left < clipRect.Right && IntersectRect(textRect, clipRect, out clip))
			{
				double extraSpace = 0;
				int lineCount = lines.Count;
				if (vAlign == TVFlxAlignment.justify || vAlign == TVFlxAlignment.distributed)
				{
					// Vertical justify and distributed add equal space per line. For example, a
					// cell height of 100, text of 60, margin 2 and 3 lines give (100 - 60 - 4) / 2
					// = 18.
					if (lineCount > 1)
						extraSpace = (cellRect.Height - textSize.Height - 2 * margin) / (lineCount - 1);
				}

				// If the text covers the whole paint area within 0.0001, the clip is the full
				// clipRect. Rotations of 0 and 90 use the intersection. Other angles keep
				// clipRect's width with the intersection's vertical range.
				if (textRect.Left - 0.0001 <= paintRect.Left && textRect.Right + 0.0001 >= paintRect.Right && textRect.Top - 0.0001 <= paintRect.Top && textRect.Bottom + 0.0001 >= paintRect.Bottom)
					g.SetClipReplace(clipRect);
				else if (rotation == 0 || rotation == 90)
					g.SetClipReplace(clip);
				else
					g.SetClipReplace(TUIRectangle.FromLTRB(clipRect.Left, clip.Top, clipRect.Right, clip.Bottom));

				double offset = 0;
				for (int i = 0; i < lineCount; i++)
				{
					CustomCodec line = lines[i];
					// Justified layout is used only for unrotated lines: marked by Singulars,
					// or always under distributed alignment.
					if (rotation == 0 && ((hAlign == THFlxAlignment.justify && line.Singulars) || hAlign == THFlxAlignment.distributed))
					{
						// The clip is reset to the intersection before each justified line.
						g.SetClipReplace(clip);
						DrawJustified(xls, g, palr, dpiFactor, trimEnd, font, textDecoration, color, lineTop[i] + offset, fontInfo.BeginDelete(g, font), cellRect, margin, line.NormalMode, line.ReadIndex, descents[i], hAlign == THFlxAlignment.distributed, line.Bubbles);
					}
					else
					{
						// Other lines are reordered and drawn at their Populate positions, with
						// the accumulated vertical offset.
						GetDefaultWeb(xls, g, palr, dpiFactor, font, textDecoration, color, lineLeft[i], line.ReadIndex, lineTop[i] + offset, fontInfo.BeginDelete(g, font), ListOneTime(line.NormalMode, trimEnd, xls, font, textDecoration, color, 1.0 / dpiFactor), rotation, descents[i], line.Bubbles, fontScale);
					}
					offset += extraSpace;
				}
			}
		}
		#endregion
	}
}
