/*
 * Lays out and paints text blocks made of lines, each an OrderSeat whose AChain holds its width
 * and NewSegments its height. TagType fills the line list, the block size and the per-line values,
 * and can widen a line by repeating its wildcard character through WhenAny and TestNameUnique.
 * GetTestCase then fills per-line x and y positions, through GetActiveFrame for unrotated text and
 * ExpandNodes for rotated text, and returns the rectangle the block covers, which IsInReplace2 can
 * shift. LineBreak sets the clip and paints every line, either whole through ReadAsText or word by
 * word through BuildRegex, with VisitColor reordering characters by reading order first. The class
 * holds no state: all data passes through parameters and out arrays.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Collections;

using FlexCel.Core;

namespace FlexCel.Render
{
	internal static class Instruction
	{
		/// <summary>
		/// Intersects two rectangles into inter and reports whether the result has both width and
		/// height above 0.001; e.g. (0,0,10,10) and (5,5,20,20) give (5,5,10,10) and true, while
		/// rectangles that only touch give false. inter is written even when the result is false.
		/// </summary>
		private static bool FillCollection(TUIRectangle bounds, TUIRectangle r, out TUIRectangle inter)
		{
			inter = TUIRectangle.FromLTRB(Math.Max(bounds.Left, r.Left),  Math.Max(bounds.Top, r.Top) , Math.Min(bounds.Right, r.Right), Math.Min(bounds.Bottom, r.Bottom));
			return inter.Left < inter.Right - 0.001 && inter.Top < inter.Bottom - 0.001;
		}

		/// <summary>
		/// Resolves a run's color against the workbook, passing black as the fallback color.
		/// </summary>
		private static TUIColor GetOrdinal(ExcelFile xls, TExcelColor ExcelIndexedColor)
		{
			return ExcelIndexedColor.ToColor(xls, Colors.Black);
		}

		/// <summary>
		/// Decides the inverted flag used by GetActiveFrame from the first character whose class
		/// from _LARGE_INTEGER.TestBsonInt64 is at most 6: a class of 2 or less gives false, and 3
		/// to 6 gives true. Characters with a higher class are skipped, and text with no deciding
		/// character, including empty text, gives false.
		/// </summary>
		internal static bool RequestWrote(string Text)
		{
			int i;
			for (i = 0; i < Text.Length; i++)
			{
				sbyte d = _LARGE_INTEGER.TestBsonInt64(Text[i]);
				if (d <= 2) return false;
				if (d <= 6) return true;
			}

			return false;
		}

		/// <summary>
		/// Null text, a false Reverse or text shorter than two characters come back as the same
		/// instance. If the conversion leaves the string unchanged, the original object is returned
		/// so its formatting survives; otherwise a new plain TRichString holding only the converted
		/// string is returned.
		/// </summary>
		internal static TRichString AreaUrl(TRichString Text, bool Reverse, TFlxReadingOrder readingOrder)
		{
			if (Text == null || Reverse == false || Text.Length < 2) return Text;

			int i = 0;
			string r = new SortByWrapper(i + 8).HasTable(Text.Value);
			if (String.Equals(Text.Value, r, StringComparison.Ordinal)) return Text;
			return new TRichString(r);
		}

		/// <summary>
		/// Reorders characters for display: the reorderer returns, for each output position, the
		/// index of the source character to place there. Returns the same instance when Swap is
		/// false, when Text is null or shorter than two characters, or when the order is the
		/// identity; otherwise the result is a new TRichString without the source's runs.
		/// </summary>
		internal static TRichString VisitColor(TRichString Text, bool Swap, TFlxReadingOrder activeReadingOrder)
		{
			if (Swap == false || Text == null || Text.Length < 2) return Text;

			// Context and any unlisted reading order both map to -1; left-to-right maps to 0 and
			// right-to-left to 1.
			sbyte dir = -1;
			switch (activeReadingOrder)
			{
				case TFlxReadingOrder.Context:
					dir = -1;
					break;

				case TFlxReadingOrder.LeftToRight:
					dir = 0;
					break;

				case TFlxReadingOrder.RightToLeft:
					dir = 1;
					break;
			}

			_LARGE_INTEGER reorderer = new _LARGE_INTEGER(Text.Value, dir);
			// A single boundary at the text length, so the whole string is reordered as one piece.
			int[] pos = new int[] {Text.Length};
			int[] indices = reorderer.TestCopyTo(pos);
			bool noChanges = true;
			for (int i = 0; i < indices.Length; i++)
			{
				if (indices[i] != i)
				{
					noChanges = false;
					break;
				}
			}
			// Returning the original keeps its rich-text runs, which the rebuilt string below
			// would lose.
			if (noChanges) return Text; 
			char[] t = new char[indices.Length];
			for (int i = 0; i < t.Length; i++)
			{
				t[i] = Text[indices[i]];
			}
			return new TRichString(new string(t));
		}


		/// <summary>
		/// Moves a laid-out block by (dx, dy): the frame rectangle and every x position shift by
		/// dx, and every y position shifts by dy. ValuesPos must have at least as many entries as
		/// LabelsPos.
		/// </summary>
		internal static void IsInReplace2(ref TUIRectangle cellRange, double[] LabelsPos, double[] ValuesPos, double dx, double dy)
		{	
			cellRange.Offset(dx, dy);
			for (int i = 0; i < LabelsPos.Length; i++)
			{
				LabelsPos[i] += dx;
				ValuesPos[i] += dy;
			}
		}

		
		/// <summary>
		/// Returns the line length available inside newframe. Unrotated text gets the width minus
		/// both margins; rotated text gets the height left after both margins and lastMeasure*cos,
		/// stretched by 1/|sin|. At 90 degrees with height 100 and margin 5 this is 90; at 30
		/// degrees with lastMeasure 10 it is (90 - 8.66) / 0.5 = 162.68.
		/// </summary>
		private static double StartingWith(ref TUIRectangle newframe, double Margin, double TitleRotation, double lastMeasure)
		{
			if (TitleRotation == 0) return newframe.Right - newframe.Left - 2 * Margin;

			double sin = Math.Sin(TitleRotation * Math.PI / 180);
			double cos = Math.Cos(TitleRotation * Math.PI / 180);
			return (newframe.Height - 2 * Margin - lastMeasure * cos) / Math.Abs(sin);
		}

		/// <summary>
		/// When ExplicitNullable or SeedValue is set, ViewModel1.OnHidden receives the line list,
		/// the size and the value list, with the available length based on the height of an "M".
		/// Otherwise the text becomes one line whose width and height come from a single
		/// measurement, and its descent is the only value added to HasSetter1.
		/// </summary>
		internal static void TagType(GoodSource Name, BoundKind MemberName, double Size, TUIRectangle IaggGamma, double InputModifiers, bool ExplicitNullable, double NominalType, bool SeedValue, TRichString MyCounter, TUIFont activeForeColor, TAdaptativeFormats ItsSomething, out TUISize IsTokenArray, out ToolBarSlider IsArray1, out Event1 HasSetter1)
		{
			IsTokenArray = new TUISize(0, 0);
			IsArray1 = new ToolBarSlider();
			HasSetter1 = new Event1();

			double frameHeight;
			if (ExplicitNullable || SeedValue)
			{
				double mDescent;
				double mHeight = ViewModel1.MinimiseClick(Name, MemberName, Size, activeForeColor, new TRichString("M"), out mDescent).Height;

				// NominalType serves as the rotation angle and InputModifiers as the margin for
				// StartingWith.
				frameHeight = StartingWith(ref IaggGamma, InputModifiers, NominalType, mHeight);

				//Title
				ViewModel1.OnHidden(Name, MemberName, Size, MyCounter, activeForeColor, frameHeight, IsArray1, out IsTokenArray, SeedValue, HasSetter1, ItsSomething);
			}
			else
			{
				IsArray1.Add(new OrderSeat(MyCounter, false, 0, 0, ItsSomething));
				double maxDescent = 0;
				IsTokenArray = ViewModel1.MinimiseClick(Name, MemberName, Size, activeForeColor, MyCounter, out maxDescent); //single line
				// AChain stores the line width and NewSegments its height; the layout methods
				// below read them as such.
				IsArray1[0].AChain = IsTokenArray.Width;
				IsArray1[0].NewSegments = IsTokenArray.Height;

				
				frameHeight = StartingWith(ref IaggGamma, InputModifiers, NominalType, IsTokenArray.Height);
				HasSetter1.Add(maxDescent);
			}

			// With a wildcard position set, the margins are taken off frameHeight once more and,
			// unless SeedValue is set, one line is widened toward that length; ExplicitNullable
			// alone still reaches the widening.
			if (ItsSomething != null && ItsSomething.WildcardPos >= 0)
			{
				frameHeight -= 2 * InputModifiers;
				if (SeedValue) return;
				WhenAny(Name, MemberName, Size, activeForeColor, frameHeight, IsArray1, ref IsTokenArray);
			}
		}

		/// <summary>
		/// Picks the line to widen by scanning in order and taking the first line whose format has
		/// WildcardPos set. The search stops at the first line that has no text or has rich-text
		/// runs, so no line after it is considered.
		/// </summary>
		private static void WhenAny(GoodSource Name, BoundKind MemberName, double Size, TUIFont activeForeColor, double frameHeight, ToolBarSlider cols, ref TUISize size)
		{
			OrderSeat col = null;
			foreach (OrderSeat colInfo in cols)
			{
				if (colInfo.MovedToPath == null || colInfo.MovedToPath.RTFRunCount > 0) break;
				if (colInfo.NodeTotalCount != null && colInfo.NodeTotalCount.WildcardPos >= 0)
				{
					col = colInfo;
					break;
				}
			}

			if (col == null) return;

			TestNameUnique(Name, MemberName, Size, activeForeColor, frameHeight, ref size, col);
		}

		/// <summary>
		/// Grows the line's text by repeating the character at WildcardPos while the measured width
		/// stays below width. The wildcard is removed first and then reinserted one copy per pass;
		/// e.g. "ab*c" starts as "abc", and if "abc" and "ab*c" fit but "ab**c" does not, the
		/// result is "ab*c". If even the text without it does not fit, the character stays removed
		/// and AChain keeps its old value.
		/// </summary>
		internal static void TestNameUnique(GoodSource Name, BoundKind MemberName, double Size, TUIFont activeForeColor, double width, ref TUISize size, OrderSeat col)
		{
			if (col == null || col.NodeTotalCount == null) return;
			int p = col.NodeTotalCount.WildcardPos;
			if (p < 0) return;

			string natexElement = col.MovedToPath.ToString();
			string after = natexElement[p].ToString();
			// When ObjectCreator.GetLeaseState flags the position, the following character is kept
			// with it, so the two are removed and repeated as one unit.
			if (ObjectCreator.GetLeaseState(natexElement, p) && p + 1 < natexElement.Length) after += natexElement[p + 1];


			string oldWhole = natexElement;
			natexElement = natexElement.Remove(p, after.Length); 
			string firstFits = natexElement;
			double maxwidth = col.AChain;

			
			int k = 0;
			double reqwidth;
			do
			{
				double lastMeasure;

				reqwidth = ViewModel1.MinimiseClick(Name, MemberName, Size, activeForeColor, new TRichString(natexElement), out lastMeasure).Width;
				if (reqwidth < width) 
				{
					firstFits = natexElement;
					maxwidth = reqwidth;
					natexElement = natexElement.Insert(p, after);
				}
				k++;
			}while(k <= 1000 && reqwidth < width); //"1000", we are afraid of an error here looping for ever!
			col.MovedToPath = new TRichString(firstFits);
			// Keeps the format's stored positions in step with the text by reporting how many
			// characters were removed or added at p.
			if (oldWhole.Length > firstFits.Length) col.NodeTotalCount.ForLoop(p, oldWhole.Length - firstFits.Length);
			if (oldWhole.Length < firstFits.Length) col.NodeTotalCount.OpenText(p, firstFits.Length - oldWhole.Length);
			col.AChain = maxwidth;

			// The block only ever widens here, to the widest line.
			if (size.Width < maxwidth) size.Width = maxwidth;
		}

		/// <summary>
		/// Fills xLabelsPos and yValuesPos with one entry per line and returns the rectangle the
		/// lines occupy. refMeasure is 1 for distributed or justified vertical alignment and
		/// ForceRect otherwise; it scales line spacing in GetActiveFrame.
		/// </summary>
		internal static TUIRectangle GetTestCase(out double[] xLabelsPos, out double[] yValuesPos, TRichString RTFText, ImplMapTable PositionMode, ref Shorthand SeriesVisible, double PositionV, double Criteria, TUIRectangle HitTestText, double fHot, TUISize MBB, bool LayoutRtl, bool EatNextKey, double SecondMeasure, double intHeight, ToolBarSlider vMargins, double ForceRect, TVFlxAlignment vAlign)
		{
			//Text
			double refMeasure = vAlign == TVFlxAlignment.distributed || vAlign == TVFlxAlignment.justify ? 1 : ForceRect; 
			bool inverted = RequestWrote(RTFText.ToString());
			xLabelsPos = new double[vMargins.Count];
			yValuesPos = new double[vMargins.Count];

			// Criteria is the rotation angle: zero goes to GetActiveFrame and any other value goes
			// to ExpandNodes. The rotated path receives EatNextKey as its LayoutRtl, SecondMeasure
			// as TypedMeasure and intHeight as refMeasure, so its factors differ from those of the
			// unrotated path.
			if (Criteria == 0) return GetActiveFrame(xLabelsPos, yValuesPos, PositionMode, ref SeriesVisible, PositionV, ref HitTestText, fHot, ref MBB, LayoutRtl, EatNextKey, inverted, vMargins, refMeasure);
			else return ExpandNodes(xLabelsPos, yValuesPos, PositionMode, SeriesVisible, Criteria, ref HitTestText, fHot, EatNextKey, SecondMeasure, intHeight, vMargins, refMeasure);
		}

		/// <summary>
		/// Positions unrotated lines. Each y is the bottom of its line: the scaled heights of the
		/// lines above plus its own height, placed against the top, centered or against the bottom
		/// according to PositionMode. The returned rectangle starts at the smallest x and at the
		/// top of the first line, with width MBB.Width and height ys.
		/// </summary>
		private static TUIRectangle GetActiveFrame(double[] xLabelsPos, double[] yValuesPos, ImplMapTable PositionMode, ref Shorthand activeprivatetextdirection, double PositionV, ref TUIRectangle BitWidth, double fHot, ref TUISize MBB, bool LayoutRtl, bool EatNextKey, bool Inverted, ToolBarSlider vMargins, double refMeasure)
		{
			TUIRectangle r;
			double y = 0;
			double x = 0;
			// ys is the block height: the last line's height plus the rest of MBB.Height scaled by
			// refMeasure. With refMeasure 1, or with no lines, it equals MBB.Height.
			double ys = (yValuesPos.Length < 1 ? MBB.Height : vMargins[yValuesPos.Length - 1].NewSegments + (MBB.Height - vMargins[yValuesPos.Length - 1].NewSegments) * refMeasure);
			for (int i = 0; i < xLabelsPos.Length; i++)
			{
				switch (PositionMode)
				{
					case ImplMapTable.Corrupt:	yValuesPos[i] = y + BitWidth.Top + fHot + vMargins[i].NewSegments; break;
					case ImplMapTable.Fullname:	yValuesPos[i] = y + (BitWidth.Top + BitWidth.Bottom - ys) / 2 + vMargins[i].NewSegments; break;
							
					default: yValuesPos[i] = y + BitWidth.Bottom - fHot - ys + vMargins[i].NewSegments; break;
				}
				
				y += vMargins[i].NewSegments * refMeasure;


				//X
				Shorthand tHort = activeprivatetextdirection;
				// In right-to-left layout, inverted text forces PluginType (placed against the
				// right edge) and EatNextKey forces centering, which wins when both hold. The
				// choice is written back through the ref parameter so the caller sees it.
				if (LayoutRtl)
				{
					if (Inverted)
					{
						tHort = Shorthand.PluginType;
						activeprivatetextdirection = tHort;
					}
					if (EatNextKey)
					{
						tHort = Shorthand.MdNewSlot;
						activeprivatetextdirection = tHort;
					}
				}

				switch (tHort)
				{
					case Shorthand.PluginType: 
						xLabelsPos[i] = BitWidth.Right - fHot - vMargins[i].AChain - PositionV;
						break;

					case Shorthand.MdNewSlot:
						xLabelsPos[i] = (BitWidth.Left + BitWidth.Right - vMargins[i].AChain) / 2;
						break;

					default:
						xLabelsPos[i] = BitWidth.Left + fHot + 0.72 + PositionV;
						break;
				}
				// x tracks the leftmost line start for the returned rectangle.
				if (i == 0 || x > xLabelsPos[i]) x = xLabelsPos[i];
			}
	
			r = new TUIRectangle(x, yValuesPos.Length < 1 ? BitWidth.Top + fHot : yValuesPos[0] - vMargins[0].NewSegments, MBB.Width, ys);
			return r;
		}

		/// <summary>
		/// Positions rotated lines, using TypedMeasure and refMeasure as factors that split each
		/// line's width and height into horizontal and vertical extents. Lines are first placed
		/// relative to zero along x, then one offset x chosen by alignment is added to all of them.
		/// The returned rectangle is the union of each line's extent from CreateArgNames, or an
		/// empty rectangle at the origin when there are no lines.
		/// </summary>
		private static TUIRectangle ExpandNodes(double[] xLabelsPos, double[] yValuesPos, ImplMapTable PositionMode, Shorthand TextDirection, double ForceImg, ref TUIRectangle BitWidth, double fHot, bool LayoutRtl, double TypedMeasure, double refMeasure, ToolBarSlider vMargins, double ForceRect)
		{
			Shorthand tHort = TextDirection;
			// In right-to-left layout the angle alone decides: 90 and any negative angle other
			// than -90 give PluginType, while other positive angles and -90 give JsonMetadata,
			// which the switch below handles through its default left placement.
			if (LayoutRtl)
			{
				if (ForceImg == 90) tHort = Shorthand.PluginType;
				else if (ForceImg > 0) tHort = Shorthand.JsonMetadata;
				else if (ForceImg == -90) tHort = Shorthand.JsonMetadata;
				else tHort = Shorthand.PluginType;
			}

			double x = 0;
			double y = 0;
			double l = 0;
			double maxy = 0;
			

			//Calculate Y
			for(int i = 0; i < vMargins.Count; i++)
			{
				double e = vMargins[i].NewSegments * refMeasure;
				double m = vMargins[i].AChain * TypedMeasure;

				// angAddition is the line's vertical extent; for negative angles the anchor moves
				// up by that extent.
				double angAddition = Math.Abs(m) + e;
				switch (PositionMode)
				{
					case ImplMapTable.Corrupt:	 yValuesPos[i] = BitWidth.Top	+ fHot + angAddition; break;
					case ImplMapTable.Fullname: yValuesPos[i] = (BitWidth.Top + BitWidth.Bottom + angAddition) / 2; break;
					default: yValuesPos[i] = BitWidth.Bottom	- fHot; break;
				}

				if (ForceImg < 0) yValuesPos[i] -= angAddition;

				double width = vMargins[i].AChain * refMeasure;
				double height = vMargins[i].NewSegments * TypedMeasure;

				if (i > 0)
				{
					//for being in accordance with skip label, we only skip labels when going from right to left 
					//(the label skipped is the next one at angle>0 or the previous at angle <0)
					int prevPos = ForceImg > 0 ? i : i - 1; //Previous pos with value.
					// Lines are spaced along x by the height of the previous line, or of the
					// current line for positive angles, divided by TypedMeasure.
					double reqWidth = vMargins[prevPos].NewSegments / TypedMeasure;
					y += reqWidth;
				}
				xLabelsPos[i] = y;

				if (i > 0) 
					xLabelsPos[i] += (yValuesPos[0] - yValuesPos[i]) * refMeasure / TypedMeasure;
				
				switch (tHort)
				{
					case Shorthand.PluginType: 
						double xPlusW = xLabelsPos[i] + width;
						// Right placement keeps the farthest right end in l, so that end lands at
						// Right - fHot.
						if (xPlusW > l || i == 0)
						{									
							l = xPlusW;
							x = BitWidth.Right - fHot - xPlusW;
						}
						break;
					
					case Shorthand.MdNewSlot:
						double th = xLabelsPos[i] + width;
						if (th > l || i == 0) l = th;

						double mh = xLabelsPos[i] - Math.Abs(height);
						if (mh < maxy || i == 0) maxy = mh;

						// Centering needs the full spread, so x is only set after the last line
						// has updated l and maxy, and it is then corrected by the first line's
						// extent.
						if (i == vMargins.Count - 1)
						{
							if (ForceImg > 0)
							{
								double fLabelHeight = vMargins[0].NewSegments * TypedMeasure;
								x = (BitWidth.Left + BitWidth.Right - (l - maxy)) / 2 + fLabelHeight;
							}
							else
							{
								double lLabelWidth = vMargins[0].AChain * refMeasure;
								x = (BitWidth.Left + BitWidth.Right + l - maxy) / 2 - lLabelWidth;
							}
						}
						break;
					
					default:
						// Left placement keeps the lowest left end in maxy, so that end lands at
						// Left + fHot.
						double mmh = xLabelsPos[i] - Math.Abs(height);
						if (mmh < maxy || i == 0) 
						{									
							maxy = mmh;
							x = BitWidth.Left + fHot - mmh;
						}
						break;
				}
			}

			//Final translation
			double minX = 0;
			double minY = 0;
			double maxX = 0;
			double maxY = 0;


			for(int i = 0; i < vMargins.Count; i++)
			{
				xLabelsPos[i] += x;
				double labelHeight = vMargins[i].AChain * refMeasure;
				double labelWidth = vMargins[i].NewSegments * TypedMeasure;
				double ptLabelWidth = vMargins[i].NewSegments * refMeasure;
				double ptLabelHeight = vMargins[i].AChain * TypedMeasure;

				if (i == 0)
				{
					// The first line seeds the bounds, and later lines widen them.
					CreateArgNames(xLabelsPos[i], yValuesPos[i], ForceImg, labelHeight, labelWidth, ptLabelWidth, ptLabelHeight, out minX, out minY, out maxX, out maxY);
				}
				else
				{
					CreateArgNames(xLabelsPos[i], yValuesPos[i], ForceImg, labelHeight, labelWidth, ptLabelWidth, ptLabelHeight, out double aminX, out double aminY, out double amaxX, out double amaxY);
					minX = Math.Min(minX, aminX);
					maxX = Math.Max(maxX, amaxX);
					minY = Math.Min(minY, aminY);
					maxY = Math.Max(maxY, amaxY);
				}

				// For negative angles the stored positions move after the bounds are taken, so the
				// rectangle uses the unshifted anchor.
				if (ForceImg < 0)
				{
					yValuesPos[i] += ptLabelWidth;
					xLabelsPos[i] += labelWidth;
					
				}
			}

			return TUIRectangle.FromLTRB(minX, minY, maxX, maxY);
		}

		/// <summary>
		/// Returns one line's extent around its anchor: x runs from XLabelPos - |LabelWidth| to
		/// XLabelPos + LabelHeight, and for positive angles y runs from YLabelPos - PtLabelHeight -
		/// PtLabelWidth up to YLabelPos. E.g. anchor (10, 50), LabelWidth 3, LabelHeight 20,
		/// PtLabelHeight 15 and PtLabelWidth 4 give x 7 to 30 and y 31 to 50.
		/// </summary>
		private static void CreateArgNames(double XLabelPos, double YLabelPos, double angle, double LabelHeight, double LabelWidth, double PtLabelWidth, double PtLabelHeight, out double minX, out double minY, out double maxX, out double maxY)
		{
			minX = XLabelPos - Math.Abs(LabelWidth);
			maxX = XLabelPos + LabelHeight;

			if (angle > 0)
			{
				minY = YLabelPos - PtLabelHeight - PtLabelWidth;
				maxY = YLabelPos;
			}
			else
			{
				minY = YLabelPos;
				maxY = YLabelPos - PtLabelHeight + PtLabelWidth;
			}
		}

		/// <summary>
		/// Draws one line word by word, spreading the leftover width evenly between words. Each
		/// word keeps its trailing space, alignY is the margin on each side and Literal is the
		/// line's total width. E.g. width 100, margin 2, Literal 60 and three words give gaps of
		/// (100 - 2 - 4 - 60) / 2 = 17.
		/// </summary>
		private static void BuildRegex(ExcelFile xls, GoodSource g, BoundKind an, double dt, bool rert, TUIFont Font, TUIColor Color, double h, double dx, TUIRectangle Bounds, double alignY, TRichString OriginalText, double Literal, double a, bool Justify, TAdaptativeFormats Coolness, TFlxReadingOrder activeReadingOrder)
		{
			ArrayList Words = new ArrayList();

			// Reordering happens before splitting, so words are cut from the displayed order.
			OriginalText = VisitColor(OriginalText, rert, activeReadingOrder);

			string s = OriginalText.Value;
			int OpenBracketIndex = 0;
			int indexOf;
			while((indexOf = s.IndexOf(' ', OpenBracketIndex)) >= 0)
			{
				Words.Add(OriginalText.Substring(OpenBracketIndex, indexOf - OpenBracketIndex + 1));
				OpenBracketIndex = indexOf + 1;
			}
				
			if (OpenBracketIndex  < s.Length) Words.Add(OriginalText.Substring(OpenBracketIndex));


			double w;
			double hideLabels = Literal;
			double space = 0; 
			if (Words.Count - 1> 0) space = (Bounds.Width - 2 - 2*alignY - hideLabels)/(Words.Count - 1);

			double x = Bounds.Left + 1 + alignY;
			// A single word has no gaps; in distributed mode it is centered instead.
			if (Words.Count == 1 && Justify) x =  (Bounds.Left + Bounds.Right - hideLabels) / 2;
				
			for (int i = 0; i < Words.Count; i++)
			{
				TRichString ss = (TRichString)Words[i];
				Instruction.ReadAsText(xls, g, an, dt, Font, Color, x, h, dx, ss, 0, a, Coolness, activeReadingOrder);
				// Advances by the measured word width; a negative gap, which arises when the text
				// is wider than the space, is dropped and the words sit side by side.
				x += ViewModel1.MinimiseClick(g, an, dt, Font, ss, out w).Width; 
				if (space > 0) x += space;
			}
		}

		/// <summary>
		/// Draws one line at (X, Y + LabelH) with the given rotation angle. Text without runs is
		/// drawn whole, or in pieces by EmitFieldSize when the format has separators; text with
		/// runs is drawn piece by piece, each run with its own font, style factor and color,
		/// advancing X by each piece's width. Separators are not used for text with runs.
		/// </summary>
		internal static void ReadAsText(ExcelFile xls, GoodSource g, BoundKind an, double dt, TUIFont Font, TUIColor Color, double X, double Y, double LabelH, TRichString Text, double angle, double clip, TAdaptativeFormats Coolness, TFlxReadingOrder toUnreadingOrder)
		{
			if (Text.Length == 0) return;
			// The call made before a rotation is matched by the one in the finally block, so the
			// pair stays balanced even if drawing throws.
			if (angle != 0) g.Unload();
			try
			{
				if (angle != 0) g.Failed(X , Y , angle);
				using (TUIBrush Brush = TUISolidBrush.Create(Color))
				{
					if (Text.RTFRunCount == 0)
					{
						if (Coolness == null || Coolness.Separators == null || Coolness.Separators.Length == 0) g.TestFindOne(Text.Value, Font, Brush, X, Y + LabelH, toUnreadingOrder);
						else EmitFieldSize(g, Coolness, Text.Value, Font, Brush, X, Y + LabelH, toUnreadingOrder);
					}
					else
					{
						// Characters before the first run use the base font and brush; the first
						// run's start is clamped to the text length.
						string First = Text.Value.Substring(0, Math.Min(Text.RTFRun(0).FirstChar, Text.Value.Length));
						if (First.Length > 0)
						{
							TUISize sz = g.DefaultValue(First, Font, new TPointF(X, Y));
							// Pieces of rich text are shifted up by clip minus the font's
							// CreateBlob value.
							g.TestFindOne(First, Font, Brush, X, Y + LabelH - (clip - g.CreateBlob(Font)), toUnreadingOrder);
							X += sz.Width;
						}

						for (int i = 0; i < Text.RTFRunCount - 1; i++)
						{
							TFlxFont fntx = Text.GetFont(Text.RTFRun(i).FontIndex);
							
							OverlayBlendOp FFad = new OverlayBlendOp(fntx.Style);

							// The run font is requested at dt scaled by the style's Paused factor.
							TUIFont fnt = an.FindParents(fntx, dt * FFad.Paused);
							using (TUIBrush TextBrush = TUISolidBrush.Create(GetOrdinal(xls, fntx.Color)))
							{
								
								// A run spans from its own start to the next run's start, both
								// clamped to the text length.
								int start = Text.RTFRun(i).FirstChar;
								if (start >= Text.Length) start = Text.Length;
								int RunLength = Text.RTFRun(i + 1).FirstChar;
								if (RunLength >= Text.Length) RunLength = Text.Length;
								RunLength -= start;

								string ss =  Text.Value.Substring(start, RunLength);
								TUISize sz = g.DefaultValue(ss, fnt, new TPointF(X, Y));
								g.TestFindOne(ss, fnt, TextBrush, X, Y + FFad.ReadElem(g, fnt) - (clip - g.CreateBlob(fnt)), toUnreadingOrder);
								X += sz.Width;
							}
						}
						// The last run reaches the end of the text.
						TFlxFont crrfnt = Text.GetFont(Text.RTFRun(Text.RTFRunCount - 1).FontIndex);
						OverlayBlendOp oFad = new OverlayBlendOp(crrfnt.Style);

						TUIFont ff = an.FindParents(crrfnt, dt * oFad.Paused);
						using (TUIBrush TextBrush2 = TUISolidBrush.Create(GetOrdinal(xls, crrfnt.Color)))
						{
							int start = Text.RTFRun(Text.RTFRunCount - 1).FirstChar;
							if (start >= Text.Length) start = Text.Length;
							string ss = Text.Value.Substring(start);
							g.DefaultValue(ss, ff, new TPointF(X, Y));
							g.TestFindOne(ss, ff, TextBrush2, X, Y + oFad.ReadElem(g, ff) - (clip - g.CreateBlob(ff)), toUnreadingOrder);
						}
					}
				}
			}
			finally
			{
				if (angle != 0) g.GetTypeInfo();
			}
		}

		/// <summary>
		/// Draws s in pieces split at the format's separator positions. Each separator character is
		/// left undrawn, but x still advances by its width, which leaves a blank gap; e.g. "12 345"
		/// with a separator at 2 draws "12", moves by the width of "12 " and draws "345". Positions
		/// must ascend, and the first one at or past the end stops the split.
		/// </summary>
		private static void EmitFieldSize(GoodSource g, TAdaptativeFormats format, string s, TUIFont fontToUse, TUIBrush TextBrush, double x, double y, TFlxReadingOrder Order)
		{
			int lastPos = 0;
			foreach (TCharAndPos cAndP in format.Separators)
			{
				if (cAndP.Pos >= s.Length) break;
				string subS = s.Substring(lastPos, cAndP.Pos - lastPos);
				g.TestFindOne(subS, fontToUse, TextBrush, x, y, Order);
				lastPos = cAndP.Pos + 1;
				x += g.MovePosition(subS + s[cAndP.Pos], fontToUse).Width;
				// A flagged separator is taken with the next character as a pair, and that second
				// character is skipped: it is neither drawn nor measured.
				if (lastPos - 1 < s.Length && ObjectCreator.GetLeaseState(s, lastPos - 1)) lastPos++;
			}
			if (lastPos < s.Length) g.TestFindOne(s.Substring(lastPos), fontToUse, TextBrush, x, y, Order);
		}
	
		/// <summary>
		/// Paints all lines of a laid-out block, each at xInitialPos[i] and YTextOff[i], with
		/// Widths[i] passed as the clip value of ReadAsText. Nothing is drawn unless r overlaps
		/// Bounds horizontally and PathExtension overlaps Bounds, in which case bounds becomes
		/// their intersection.
		/// </summary>
		internal static void LineBreak(ExcelFile xls, GoodSource g, BoundKind an, double dt, bool EscapeQuotes, ref TUIRectangle IRectClipBounds, ref TUIRectangle Bounds, ref TUIRectangle PathExtension, ref TUIRectangle r, double LabelHeightPt, THFlxAlignment hAlign, TVFlxAlignment vAlign, double Angle, TUIColor Color, OverlayBlendOp Fad, TRichString Text, TUISize extentText, ToolBarSlider columnsInfo, TUIFont Font, Event1 Widths, double[] xInitialPos, double[] YTextOff, TFlxReadingOrder AddressOpenParen)
		{
			//text
			TUIRectangle bounds = IRectClipBounds;
            if (r.Right > Bounds.Left && r.Left < Bounds.Right && FillCollection(PathExtension, Bounds, out bounds))
            {
				//for justify
				double AlignmentSpace = 0;
				int lastCol = columnsInfo.Count;
				if (vAlign == TVFlxAlignment.justify || vAlign == TVFlxAlignment.distributed)
				{
					// Vertical justify or distribution spreads the free height evenly: with height
					// 100, text 40, margin 5 and four lines, each gap is (100 - 40 - 10) / 3 =
					// 16.67, so the lines move down by 0, 16.67, 33.33 and 50.
					if (lastCol > 1) AlignmentSpace = (IRectClipBounds.Height - extentText.Height - 2 * LabelHeightPt) / (lastCol - 1);
				}
				const double delta = 0.0001;
				// If r lies fully inside PathExtension, within 0.0001, the clip is all of Bounds.
				// Unrotated or 90-degree text is clipped to the intersection, and other angles
				// keep the horizontal extent of Bounds with the vertical extent of the
				// intersection.
				if (PathExtension.Left - delta <= r.Left && PathExtension.Right + delta >= r.Right && 
					PathExtension.Top - delta <= r.Top && PathExtension.Bottom + delta >= r.Bottom) g.ToByte(Bounds);
				else if (Angle == 0 || Angle == 90) g.ToByte(bounds);
				else g.ToByte(TUIRectangle.FromLTRB(Bounds.Left, bounds.Top, Bounds.Right, bounds.Bottom));

				double accAlign = 0;
				for(int i = 0; i < lastCol; i++)
				{
					OrderSeat column = columnsInfo[i];

					// Only unrotated text takes the word-by-word path: distributed alignment always,
					// justify only on a line whose Objects flag is set.
					if (Angle == 0 && (hAlign == THFlxAlignment.justify && column.Objects || hAlign == THFlxAlignment.distributed))
					{
						// The word path resets the clip to the intersection, whatever was chosen
						// above.
						g.ToByte(bounds);
						BuildRegex(xls, g, an, dt, EscapeQuotes, Font, Color, YTextOff[i] + accAlign, Fad.ReadElem(g, Font), IRectClipBounds, LabelHeightPt, column.MovedToPath, column.AChain, Widths[i], hAlign == THFlxAlignment.distributed, column.NodeTotalCount, AddressOpenParen);
					}
					else
					{						
						// The whole-line path reorders the text here, while BuildRegex does its
						// own reordering.
						ReadAsText(xls, g, an, dt, Font, Color, xInitialPos[i], YTextOff[i] + accAlign, Fad.ReadElem(g, Font), Instruction.VisitColor(column.MovedToPath, EscapeQuotes, AddressOpenParen), Angle, Widths[i], column.NodeTotalCount, AddressOpenParen);
					}
					accAlign += AlignmentSpace;
				}
			}
		}
	}
}
