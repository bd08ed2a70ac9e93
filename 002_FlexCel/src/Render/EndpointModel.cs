/*
 * Lays out and draws the text of one cell. GetAndSet measures the text into a list of line
 * entries. In that list Loading holds a line's width, CoreQueue its height and NativeInt its text.
 * When the format has a wildcard, it may also repeat that character until the line fills the
 * width. AsNamespaced then turns the entries into per-line anchor arrays, using ToUTCTime for
 * level text and OnFocusItem for rotated text. IndexerGetter draws each line at those anchors
 * through KeySet, or through PurgeDocuments for word-spaced lines. The entries, the total size and
 * the anchor arrays must come from the same pass, since all three index lines the same way.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Render
{
    internal static class EndpointModel
    {
        /// <summary>
        /// Writes the overlap of the two rectangles to res. Returns true only when that overlap is
        /// wider and taller than 0.001. For example, (0,0,10,10) and (5,5,20,20) give (5,5,10,10)
        /// and true, while rectangles that only touch give false.
        /// </summary>
        private static bool RawEquals(TUIRectangle rect1, TUIRectangle rect2, out TUIRectangle res)
        {
            res = TUIRectangle.FromLTRB(Math.Max(rect1.Left, rect2.Left), Math.Max(rect1.Top, rect2.Top),
                Math.Min(rect1.Right, rect2.Right), Math.Min(rect1.Bottom, rect2.Bottom));
            return res.Left < res.Right - 0.001 && res.Top < res.Bottom - 0.001;
        }

        /// <summary>
        /// Converts a workbook color to a drawing color, passing black to ToColor as the fallback.
        /// </summary>
        private static TUIColor HasChild(ExcelFile excelFile, TExcelColor color)
        {
            return color.ToColor(excelFile, Colors.Black);
        }

        internal static TRichString Include(TRichString t, bool language, TFlxReadingOrder defaultContextRo, SharpTreeView hostView)
        {
            // Text shorter than two characters is returned as it is, as is null text or any call
            // with language off.
            if (!language || t == null || t.Length < 2) return t;

            string newText = hostView.ReadElem(t.Value);

            // The same instance comes back when ReadElem changes nothing. Otherwise the result is
            // built from the new string alone, with no formatting runs passed to it.
            if (string.Equals(t.Value, newText, StringComparison.Ordinal)) 
                return t;

            return new TRichString(newText);
        }

        internal static LocalMinima CloneSlice(LocalMinima l, bool isString, ExcelFile workbook, TUIFont defaultFont, TUITextDecoration defaultFontStyle, TUIColor defaultFontColor, double dpiScale)            
        {
            // Input that is not a string, is null, has a null value or has PrefixString below 2 is
            // returned untouched.
            if (!isString || l == null || l.CurrentValue == null || l.PrefixString < 2) return l;
            // Maps the reading order to -1 for context, 0 for left-to-right and 1 for
            // right-to-left; any other value keeps -1.
            sbyte flxRtl = -1;
            switch (l.OnTokenChanged())
            {
                case TFlxReadingOrder.Context:
                    flxRtl = -1;
                    break;
                case TFlxReadingOrder.LeftToRight:
                    flxRtl = 0;
                    break;
                case TFlxReadingOrder.RightToLeft:
                    flxRtl = 1;
                    break;
            }
            QueueMonitor bi = new QueueMonitor(l.CurrentValue.Value, flxRtl);

            // Each entry of the result is the source index of the character that goes at that
            // output position.
            int[] app2Nreo = bi.EmitLoad(new int[] { l.PrefixString });
            // When every entry equals its own index the order is unchanged, so the input is
            // returned without copying.
            bool order0 = true;
            for (int i = 0; i < app2Nreo.Length; i++)
            {
                if (app2Nreo[i] != i)
                {
                    order0 = false;
                    break;
                }
            }
            if (order0) return l;

            // Rebuilds the string in the new order, along with a fresh run list that follows each
            // moved character's font.
            char[] newString = new char[app2Nreo.Length];
            List<TRTFRun> rtfRuns = new List<TRTFRun>();
            int lastFont = -1;
            int rtfRunCount = l.CurrentValue.RTFRunCount;
            for (int i = 0; i < newString.Length; i++)
            {
                newString[i] = l.CurrentValue[app2Nreo[i]];
                int fontIndex = l.CurrentValue.GetFontForChar(app2Nreo[i]);
                // A character with no font after the first position gets a default font added to
                // the workbook. The first character gets no run here.
                if (fontIndex == -1 && i > 0)
                {
                    int newFont = KillCursor(workbook, defaultFont, defaultFontColor, defaultFontStyle, dpiScale);
                    // A run is appended only when the font differs from the previous character's,
                    // so a stretch in one font shares a single run.
                    if (lastFont != newFont)
                    {
                        if (newFont >= 0) rtfRuns.Add(new TRTFRun(i, newFont));
                        lastFont = newFont;
                    }
                }
                if (fontIndex >= 0 && fontIndex < rtfRunCount)
                {
                    int newFont = l.CurrentValue.RTFRun(fontIndex).FontIndex;
                    if (lastFont != newFont)
                    {
                        if (newFont >= 0) rtfRuns.Add(new TRTFRun(i, newFont));
                        lastFont = newFont;
                    }
                }
            }       
            // The reordered text keeps the input's GetKeywordRole value.
            return new LocalMinima(new TRichString(new string(newString), rtfRuns, workbook), l.GetKeywordRole);
        }

        /// <summary>
        /// Builds a font from the default name, color and decoration at the given scale, adds it to
        /// the workbook and returns the index AddFont gives back.
        /// </summary>
        private static int KillCursor(ExcelFile excelFile, TUIFont defaultFont, TUIColor defaultFontColor, TUITextDecoration defaultFontStyle, double dpiScale)
        {
            TFlxFont fl = ExcelFont.CreateFont(defaultFont, defaultFontColor, defaultFontStyle, dpiScale);
            return excelFile.AddFont(fl);
        }

        /// <summary>
        /// Moves the rectangle and every x in resArray and y in resArray2 by the same offset.
        /// resArray2 must be at least as long as resArray.
        /// </summary>
        internal static void ReceiveAsync(ref TUIRectangle res, double[] resArray, double[] resArray2, double hor, double vert)
        {
            res.Offset(hor, vert);

            for (int i = 0; i < resArray.Length; i++)
            {
                resArray[i] += hor;
                resArray2[i] += vert;
            }
        }

        /// <summary>
        /// Returns the length a line may run. Level text gets the width less a margin on each side.
        /// Rotated text gets the height left after the margins and one line's vertical extent,
        /// divided by the sine. At 30 degrees, with height 100, margin 2 and line height 10, that
        /// is (96 - 8.66) / 0.5 = 174.68.
        /// </summary>
        private static double FixRootDest(ref TUIRectangle rootDest, double tmgMargin, double treeGraphRotationAngle, double resHeight)
        {
            if (treeGraphRotationAngle == 0) return rootDest.Right - rootDest.Left - 2 * tmgMargin;
            double rtDegs = Math.Sin(treeGraphRotationAngle * Math.PI / 180);
            double wrk2 = Math.Cos(treeGraphRotationAngle * Math.PI / 180);
            return (rootDest.Height - 2 * tmgMargin - resHeight * wrk2) / Math.Abs(rtDegs);
        }

		/// <summary>
		/// Measures the text before drawing. n receives the overall size, sizes one entry per line
		/// and maxWidth a value per line from AssignRenderer.
		/// </summary>
		internal static void GetAndSet(
			EmittedLinkTo graph,
			OtherSource size,
			double dpiScale,
			TUIRectangle bounds,
			double levelMargin,
			bool printOrientationHorizontal,
			double tmgVRotation, 
            bool printOrientationPaginated,
			LocalMinima model, 
            TUIFont font,
            TAdaptativeFormats format,
			out TUISize n, 
            out CecilLoader sizes, 
            out MergeResult maxWidth)
		{
			n = new TUISize(0, 0);
			sizes = new CecilLoader();
			maxWidth = new MergeResult();
			double od;

			// Horizontal or paginated layout first measures ResourceImage to get one line's height
			// for the rotated width. It then hands the available length to RemoveAllLinks, which
			// fills sizes, maxWidth and n.
			if (printOrientationHorizontal || printOrientationPaginated)
			{
				double res1;
				double resHeight = GtkExtensions.AssignRenderer(graph, size, dpiScale, font, LocalMinima.ResourceImage, out res1).Height;
				od = FixRootDest(ref bounds, levelMargin, tmgVRotation, resHeight);
                GtkExtensions.RemoveAllLinks(graph, size, dpiScale, model, font, od, sizes, out n, printOrientationPaginated, maxWidth, format);
			}
			else
			{
				// Otherwise the whole text is one line, and its measured size becomes both that
				// entry's size and the total.
				sizes.Add(new ParameterUtils(model, false, 0, 0, format));
				
				double res1 = 0;
				n = GtkExtensions.AssignRenderer(graph, size, dpiScale, font, model, out res1);
				sizes[0].Loading = n.Width;
				sizes[0].CoreQueue = n.Height;

				od = FixRootDest(ref bounds, levelMargin, tmgVRotation, n.Height);			
				maxWidth.Add(res1);
			}	

			// A wildcard position takes two more margins off the length. Only non-paginated text
			// then tries to widen the wildcard to fill it.
			if (format != null && format.WildcardPos >= 0)
			{
				od -= 2*levelMargin;
				if (!printOrientationPaginated)
				{
					CreateProperty(graph, size, dpiScale, font, od, sizes, ref n);
				}
			}
		}

		/// <summary>
		/// Finds the first line whose format has a wildcard, and stops without change if an earlier
		/// or matching line has no text or has formatting runs.
		/// </summary>
		private static void CreateProperty(EmittedLinkTo graph, OtherSource size, double dpiScale, TUIFont font, double od, CecilLoader sizes, ref TUISize n)
		{
			ParameterUtils res = null;		
			foreach (ParameterUtils g in sizes)
			{
				if (g.NativeInt == null || g.NativeInt.CurrentValue.RTFRunCount > 0) return;
				if (g.Rotation != null && g.Rotation.WildcardPos >= 0)
				{
					res = g;
					break;
				}
			}
			if (res == null) return;
            CheckCondition(graph, size, dpiScale, font, od, ref n, res);
		}

        /// <summary>
        /// Repeats the wildcard text until the line's width reaches od, then keeps the longest
        /// version measured below od. A null entry, a missing format or a negative index does
        /// nothing. The index must lie inside the text.
        /// </summary>
        internal static void CheckCondition(EmittedLinkTo graph, OtherSource size, double dpiScale, TUIFont font, double od, ref TUISize n, ParameterUtils res)
		{
			if (res == null || res.Rotation == null) return;
			int index = res.Rotation.WildcardPos;
			if (index < 0) return;
			string val = res.NativeInt.ToString();

			// The repeated unit is the character at the index, plus the next one when
			// PTable.IsNumber holds there and a next character exists.
			string charCmp = val[index].ToString();
			if (PTable.IsNumber(val, index) && index + 1 < val.Length) charCmp += val[index + 1].ToString();
			string old = val;
			// Measuring starts from the text with the unit removed, so the result may hold zero
			// copies.
			val = val.Remove(index, charCmp.Length);
			string lastGoodStr = val;
		
			double newWidth;
			
			double lastSize = res.Loading;
			int ct = 0;
			// For example, with "12-x" and the unit "-", the loop tries "12x", "12-x", "12--x" and
			// so on, stopping at the first width not below od. It also stops after 1001 tries.
			do
			{
				double r;
				newWidth = GtkExtensions.AssignRenderer(graph, size, dpiScale, font, new LocalMinima(new TRichString(val), res.NativeInt.GetKeywordRole), out r).Width;
				if (newWidth < od)
				{
					lastGoodStr = val;
					lastSize = newWidth;
					val = val.Insert(index, charCmp);
				}
				ct++;
			} while (ct <= 1000 && newWidth < od);
            // If even the shortest text is too wide, the text with the unit removed is kept and
            // the width stays at its old value.
            res.NativeInt = new LocalMinima(new TRichString(lastGoodStr), res.NativeInt.GetKeywordRole);
            // The format is given the index and the change in length, with shrinking and growth
            // sent to separate calls.
            if (old.Length > lastGoodStr.Length) res.Rotation.Substitute14(index, old.Length - lastGoodStr.Length);
            if (old.Length < lastGoodStr.Length) res.Rotation.InactiveIf(index, lastGoodStr.Length - old.Length);
			res.Loading = lastSize;
			// The total width only grows here, never shrinks.
			if (n.Width < lastSize) n.Width = lastSize;
		}

		internal static TUIRectangle AsNamespaced(out double[] nodeX, out double[] nodeY, 
			LocalMinima model, WValue labelVertAlign, ref LongLiteral labelAlignment, double labelMargin, double tmgVRotation,
			TUIRectangle newBounds, double levelMargin, TUISize n, bool directionHorizontal, bool printOrientationPaginated, double sinAlpha, double cosAlpha, 
			CecilLoader sizes, double tmgAlignment, TVFlxAlignment tmgVAlign, bool allowLabelAlignmentToggle)
		{
			// Distributed or justified vertical alignment spaces lines by their full height. Any
			// other alignment scales the spacing by tmgAlignment.
			double sumScaling = (tmgVAlign == TVFlxAlignment.distributed || tmgVAlign == TVFlxAlignment.justify) ? 1 : tmgAlignment;
			nodeX = new double[sizes.Count];
			nodeY = new double[sizes.Count];

			if (tmgVRotation == 0)
			{
                return ToUTCTime(nodeX, nodeY, labelVertAlign, ref labelAlignment, labelMargin, ref newBounds, levelMargin, ref n, directionHorizontal, printOrientationPaginated, model.Clauses, sizes, sumScaling);
			}

            return OnFocusItem(nodeX, nodeY, labelVertAlign, labelAlignment, tmgVRotation, ref newBounds, levelMargin, directionHorizontal, sinAlpha, cosAlpha, sizes, sumScaling, allowLabelAlignmentToggle);
		}

    /// <summary>
    /// Places level lines and returns their box. nodeY[i] is the bottom of line i, and nodeX[i] is
    /// its left edge.
    /// </summary>
    private static TUIRectangle ToUTCTime(double[] nodeX, double[] nodeY, WValue labelVertAlign, ref LongLiteral labelAlignment, double labelMargin, ref TUIRectangle bounds, double levelMargin, ref TUISize n, bool directionHorizontal, bool printOrientationPaginated, bool inputsFirstLeft, CecilLoader sizes, double sizeFactor)
		{
			double x = 0;
			double minX = 0;
            // The block height counts the last line in full and scales the rest by sizeFactor.
            // Three 10-point lines with a total of 30 and a factor of 0.8 give 10 + 20 * 0.8 = 26.
            double thisTotalSize = (nodeY.Length < 1) ? n.Height : sizes[nodeY.Length - 1].CoreQueue + (n.Height - sizes[nodeY.Length - 1].CoreQueue) * sizeFactor;

			for (int i = 0; i < nodeX.Length; i++)
			{											
				// Finder puts the block under the top margin and EndOfFile centres it. Any other
				// value puts it above the bottom margin.
				switch (labelVertAlign)
				{
					case WValue.Finder:
						nodeY[i] = x + bounds.Top + levelMargin + sizes[i].CoreQueue;
						break;
					case WValue.EndOfFile:
						nodeY[i] = x + (bounds.Top + bounds.Bottom - thisTotalSize) / 2 + sizes[i].CoreQueue;
						break;
					default:
						nodeY[i] = x + bounds.Bottom - levelMargin - thisTotalSize + sizes[i].CoreQueue;
						break;
				}
				// Each line advances the next by its own height times sizeFactor.
				x += sizes[i].CoreQueue * sizeFactor;

				LongLiteral tmgAlign = labelAlignment;
				// In horizontal direction, the Clauses flag forces JobName and paginated forces
				// StartOffset. Paginated is checked last, so it wins, and the choice is written
				// back through labelAlignment.
				if (directionHorizontal)
				{
					if (inputsFirstLeft)
					{
						tmgAlign = LongLiteral.JobName;
						labelAlignment = tmgAlign;
					}
					if (printOrientationPaginated)
					{
						tmgAlign = LongLiteral.StartOffset;
						labelAlignment = tmgAlign;
					}
				}

				// StartOffset centres each line and JobName sets it against the right margin.
				// Anything else starts it at the left margin plus 0.72 and labelMargin.
				if (tmgAlign == LongLiteral.StartOffset)
				{
					nodeX[i] = (bounds.Left + bounds.Right - sizes[i].Loading) / 2;
				}
				else if (tmgAlign == LongLiteral.JobName)
				{
					nodeX[i] = bounds.Right - levelMargin - sizes[i].Loading - labelMargin;
				}
				else
				{
					nodeX[i] = bounds.Left + levelMargin + 0.72 + labelMargin;
				}

				// minX becomes the smallest left edge, and the returned box starts there.
				if (i == 0 || minX > nodeX[i]) minX = nodeX[i];
			}

            // With no lines the box starts at the top margin.
            return new TUIRectangle(minX, nodeY.Length < 1 ? bounds.Top + levelMargin : nodeY[0] - sizes[0].CoreQueue, n.Width, thisTotalSize);
		}

        /// <summary>
        /// Places rotated lines and returns the box around them, taking sinAlpha and cosAlpha as
        /// the sine and cosine of the rotation.
        /// </summary>
        private static TUIRectangle OnFocusItem(double[] nodeX, double[] nodeY, WValue labelVertAlign, LongLiteral labelAlignment, double tmgVRotation, ref TUIRectangle bounds, double levelMargin, bool directionHorizontal, double sinAlpha, double cosAlpha, CecilLoader sizes, double sizeFactor, bool allowLabelAlignmentToggle)
		{
			LongLiteral tmgAlign = labelAlignment;
			// In horizontal direction the alignment comes from the angle: 90 and other negative
			// angles give JobName, and positive angles and -90 give HueDelta. The toggle then
			// swaps JobName to HueDelta and the default value to JobName.
			if (directionHorizontal)
			{
				if (tmgVRotation == 90)
				{
					tmgAlign = LongLiteral.JobName;
				}
				else if (tmgVRotation > 0)
				{
					tmgAlign = LongLiteral.HueDelta;
				}
				else if (tmgVRotation == -90)
				{
					tmgAlign = LongLiteral.HueDelta;
				}
				else 
				{
					tmgAlign = LongLiteral.JobName;
				}

				if (allowLabelAlignmentToggle)
				{
					if (tmgAlign == LongLiteral.JobName) tmgAlign = LongLiteral.HueDelta;
					else if (tmgAlign == default(LongLiteral)) tmgAlign = LongLiteral.JobName;
				}
			}
			double tmgXOffset = 0;
			double totalDistance = 0;
			double min = 0;
			double max = 0;

			int count = sizes.Count;
			for (int i = 0; i < count; i++)
			{
				double thisScaledHeight = sizes[i].CoreQueue * cosAlpha;
				// margin is the vertical extent of the rotated line, |width * sin| + height * cos.
				// It places the line for top or centre alignment and lifts it for negative angles.
				double margin = Math.Abs(sizes[i].Loading * sinAlpha) + thisScaledHeight;
				switch (labelVertAlign)
				{
					case WValue.Finder:
						nodeY[i] = bounds.Top + levelMargin + margin;
						break;
					case WValue.EndOfFile:
						nodeY[i] = (bounds.Top + bounds.Bottom + margin) / 2;
						break;
					default:
						nodeY[i] = bounds.Bottom - levelMargin;
						break;
				}
				if (tmgVRotation < 0) nodeY[i] -= margin;

				double thisScaledWidth = sizes[i].Loading * cosAlpha;
				double thisScaledDist = sizes[i].CoreQueue * sinAlpha;
				// Parallel rotated lines sit height / sin apart along x. Positive angles step by
				// the current line's height and others by the previous line's.
				if (i > 0)
				{
					int n = (tmgVRotation > 0) ? i : i - 1;
					double prev = sizes[n].CoreQueue / sinAlpha;
					totalDistance += prev;
				}

				nodeX[i] = totalDistance;
				// Lines below the first are shifted by their drop times cos/sin, so each starts
				// along the rotated direction of the first.
				if (i > 0)
				{
					nodeX[i] += (nodeY[0] - nodeY[i]) * cosAlpha / sinAlpha;
				}

				// StartOffset tracks the extents of every line and centres the whole group once
				// the last line is reached.
				if (tmgAlign == LongLiteral.StartOffset)
				{
					double right = nodeX[i] + thisScaledWidth;
					if (right > max || i == 0) max = right;

					double left = nodeX[i] - Math.Abs(thisScaledDist);
					if (left < min || i == 0) min = left;

					if (i == sizes.Count - 1)
					{
						if (tmgVRotation > 0)
						{
							double vDist = sizes[0].CoreQueue * sinAlpha;
							tmgXOffset = (bounds.Left + bounds.Right - (max - min)) / 2 + vDist;
						}
						else
						{
							double thisScaledWidth0 = sizes[0].Loading * cosAlpha;
							tmgXOffset = (bounds.Left + bounds.Right + (max - min)) / 2 - thisScaledWidth0;
						}
					}

					continue;
				}
				// For JobName the offset comes from the line reaching furthest right, so that end
				// meets the right margin.
				if (tmgAlign == LongLiteral.JobName)
				{
					double diff = nodeX[i] + thisScaledWidth;
					if (diff > max || i == 0)
					{
						max = diff;
						tmgXOffset = bounds.Right - levelMargin - diff;
					}

					continue;
				}
				else
				{
					// The remaining alignment puts the leftmost reach, the anchor less |height *
					// sin|, on the left margin.
					double left = nodeX[i] - Math.Abs(thisScaledDist);
					if (left < min || i == 0) 
					{
						min = left;
						tmgXOffset = bounds.Left + levelMargin - left;
					}
				}
            }

			min = 0;
			double y = 0;
			max = 0;
			double h = 0;
			// The second pass applies the chosen offset and merges every line's box into one
			// rectangle, which it returns as left, top, right and bottom.
			for (int i = 0; i < sizes.Count; i++)
			{
				nodeX[i] += tmgXOffset;
				double thisScaledWidth = sizes[i].Loading * cosAlpha;
				double thisScaledDist = sizes[i].CoreQueue * sinAlpha;
				double thisScaledDistInv = sizes[i].CoreQueue * cosAlpha;
				double thisScaledWidthInv = sizes[i].Loading * sinAlpha;

				if (i == 0)
				{
					MarkErrorLines(nodeX[i], nodeY[i], tmgVRotation, thisScaledWidth, thisScaledDist, thisScaledDistInv, thisScaledWidthInv, out min, out y, out max, out h);
				}
				else
				{
					double newX;
					double newY;
					double newMax;
					double newH;
					MarkErrorLines(nodeX[i], nodeY[i], tmgVRotation, thisScaledWidth, thisScaledDist, thisScaledDistInv, thisScaledWidthInv, out newX, out newY, out newMax, out newH);
					min = Math.Min(min, newX);
					max = Math.Max(max, newMax);
					y = Math.Min(y, newY);
					h = Math.Max(h, newH);
				}

				// With negative angles the stored anchor moves by the line's height along the
				// rotation after its box has been measured.
				if (tmgVRotation < 0)
				{
					nodeY[i] += thisScaledDistInv;
					nodeX[i] += thisScaledDist;
				}

			}

			return TUIRectangle.FromLTRB(min, y, max, h);
		}

		/// <summary>
		/// Gives the box of one rotated line from its anchor. At 90 degrees, with width 50, height
		/// 10 and anchor (100,200), it spans x 90 to 100 and y 150 to 200.
		/// </summary>
		private static void MarkErrorLines(double cx, double cy, double tmgOrientationAlign, double thisScaledWidth, double thisScaledDist, double thisScaledDistInv, double thisScaledWidthInv,
			out double lx, out double ly, out double lMax, out double lh)
		{
			lx = cx - Math.Abs(thisScaledDist);
			lMax = cx + thisScaledWidth;

			if (tmgOrientationAlign > 0)
			{
				ly = cy - thisScaledDistInv - thisScaledWidthInv;
				lh = cy;
			}
			else
			{
				ly = cy;
				lh = cy + thisScaledDistInv - thisScaledWidthInv;
			}
		}

		private static void PurgeDocuments(ExcelFile excelFile, EmittedLinkTo graph, OtherSource size, double dpiScale, bool isString, TUIFont defaultFont, TUITextDecoration defaultFontStyle, TUIColor defaultFontColor, 
			double y, double yOffset, TUIRectangle bounds, double levelMargin, LocalMinima model, double textWidth, double maxAscent, bool printOrientationDistribute,
			TAdaptativeFormats format)
		{
			List<TRichString> words = new List<TRichString>();
			// The line is reordered first, then split into words that each keep their trailing
			// space.
			LocalMinima resE = CloneSlice(model, isString, excelFile, defaultFont, defaultFontStyle, defaultFontColor, 1 / dpiScale);
			string s = resE.CurrentValue.Value;

			int lastSpace = 0;
			int currentSpace;
			while ((currentSpace = s.IndexOf(' ', lastSpace)) >= 0)
			{
				words.Add(resE.CurrentValue.Substring(lastSpace, currentSpace - lastSpace + 1));
				lastSpace = currentSpace + 1;
			}
			if (lastSpace < s.Length) words.Add(resE.CurrentValue.Substring(lastSpace));

			double sz;
			double maxWordWidth = textWidth;

			double distance = 0;
			// The spare width is shared among the gaps between words. With width 100, margin 2,
			// text 60 and three words, each gap is (100 - 2 - 4 - 60) / 2 = 17.
			if (words.Count - 1 > 0) distance = (bounds.Width - 2 - 2 * levelMargin - maxWordWidth) / (words.Count - 1);

			double thisX = bounds.Left + 1 + levelMargin;
			// A single word in distributed mode is centred instead of set at the left.
			if (words.Count == 1 & printOrientationDistribute)
			{
				thisX = (bounds.Left + bounds.Right - maxWordWidth) / 2;
			}
			for (int i = 0; i < words.Count; i++)
			{
				LocalMinima thisModel = new LocalMinima(words[i], resE.GetKeywordRole);
				KeySet(excelFile, graph, size, dpiScale, defaultFont, defaultFontStyle, defaultFontColor, thisX, textWidth, y, yOffset, thisModel, 0, maxAscent, format, 1);

				double v = GtkExtensions.AssignRenderer(graph, size, dpiScale, defaultFont, thisModel, out sz).Width;
				thisX += graph.TestStructName(v, resE.OnTokenChanged());
				// A negative gap is ignored, so text wider than the space is drawn with no added
				// spacing.
				if (distance > 0) thisX += distance;
			}
		}

		internal static void KeySet(
			ExcelFile excelFile, 
			EmittedLinkTo graph, 
			OtherSource size,
			double dpiScale,
			TUIFont defaultFont, 
			TUITextDecoration defaultFontStyle,
			TUIColor defaultFontColor,
			double x,
			double textWidth,
			double y,
			double yOffset,
			LocalMinima model, 
			double tmgVRotation,
			double maxAscent, 
			TAdaptativeFormats format, 
			double tmgAlignment)
		{
			// Draws one line at (x, y + yOffset). Empty text draws nothing.
			if (model.CurrentValue.Length == 0) return;
			// InitCollection and WriteRaw prepare rotated drawing, and the finally block always
			// calls ReadComment to match them, even if drawing throws.
			if (tmgVRotation != 0) graph.InitCollection();
			try
			{
				if (tmgVRotation != 0) graph.WriteRaw(x, y, tmgVRotation);

				using (TUIBrush brush = TUISolidBrush.Create(defaultFontColor))
				{
					if (model.CurrentValue.RTFRunCount == 0)
					{
						// Plain text below full scale draws with a temporary smaller font that the
						// using block disposes.
						if (tmgAlignment < 1)
						{
							using (TUIFont smallFont = TestIsPixel(defaultFont, tmgAlignment))
							{
								AddKeyAndValue(graph, smallFont, defaultFontStyle, x, y, textWidth, yOffset, model, format, brush);
								return;
							}
						}
						AddKeyAndValue(graph, defaultFont, defaultFontStyle, x, y, textWidth, yOffset, model, format, brush);
						return;
					}

					// For rich text, the scaled font is disposed in the finally block only when it
					// is a new font and not the caller's.
					TUIFont scaledFont = defaultFont;
					if (tmgAlignment < 1)
					{
						scaledFont = TestIsPixel(defaultFont, tmgAlignment);
					}

					try
					{						
						// When OptionValues is set, the whole rich string goes to EndOfWord6 with
						// callbacks for each run's font, decoration, y position and color.
						if (graph.OptionValues)
						{
                            graph.EndOfWord6(
								model, 
								scaledFont, 
								defaultFontStyle,
								null,
								brush, 
								ref x, 
								y + yOffset - (maxAscent - graph.DeserializeId(scaledFont)),
                                false, 
								textWidth, 
								new HttpEndSend(
									(TFlxFont fnt) =>
									{
										Authorize fntInfo = new Authorize(fnt.Style);
										return size.LoadNameIndex(fnt, dpiScale * fntInfo.Keyword * tmgAlignment);
									},
									(TFlxFont fnt) => ExcelFont.ConvertTextDecoration(fnt),
									(TUIFont fnt, TFlxFontStyles fntStyle) =>
									{
										Authorize fntInfo = new Authorize(fntStyle);
										return y + fntInfo.NewNonce(graph, fnt) - (maxAscent - graph.DeserializeId(fnt));
									},
									(TExcelColor color) => HasChild(excelFile, color)));

							return;
						}

						#region Different Fonts
						// Otherwise each stretch in one font is drawn separately. Stretches with
						// no font use the scaled default and black-fallback brush, and others use
						// their own size, decoration and color.
						model.QueryableGroup(true, delegate(string chars, TFlxFont fmt)
						{
                            LocalMinima subStr = new LocalMinima((TRichString)chars, model.OnTokenChanged());
							if (fmt == null)
							{
                                graph.WrapResult(subStr, scaledFont, defaultFontStyle, brush, ref x, y + yOffset - (maxAscent - graph.DeserializeId(scaledFont)), true, textWidth, null);
                                return;
							}

							Authorize fontInfo = new Authorize(fmt.Style);
							TUIFont thisScaledFont = size.LoadNameIndex(fmt, dpiScale * fontInfo.Keyword * tmgAlignment);
							TUITextDecoration thisBaseFontStyle = ExcelFont.ConvertTextDecoration(fmt);			
							using (TUIBrush fontBrush = TUISolidBrush.Create(HasChild(excelFile, fmt.Color)))
							{
                                graph.WrapResult(subStr, thisScaledFont, thisBaseFontStyle, fontBrush, ref x, y + fontInfo.NewNonce(graph, thisScaledFont) - (maxAscent - graph.DeserializeId(thisScaledFont)), true, textWidth, null);
                            }
                        });
						#endregion
					}
					finally
					{
						if (scaledFont != defaultFont && scaledFont != null) scaledFont.Dispose();
					}
				}
			}
			finally
			{
				if (tmgVRotation != 0)
					graph.ReadComment();
			}
		}
		/// <summary>
		/// Returns a new font scaled by the factor, less 0.1, and no smaller than 1; 10 points at
		/// 0.8 gives 7.9. The caller must dispose it.
		/// </summary>
		private static TUIFont TestIsPixel(TUIFont baseFont, double dpiScale2)
		{
			double size = baseFont.SizeInPoints * dpiScale2 - 0.1;
			if (size < 1) size = 1; //Cannot use a fraction of a pixel font.

			return TUIFont.Create(baseFont.Name, size, baseFont.Style);
		}

		private static void AddKeyAndValue(EmittedLinkTo graph, TUIFont font, TUITextDecoration fontStyle, double x, double y, double textWidth, double yOffset, LocalMinima model, TAdaptativeFormats format, TUIBrush brush)
		{
			// Without separators the line is drawn in one call; with them it is drawn piece by
			// piece.
			if (format == null || format.Separators == null || format.Separators.Length == 0)
			{
                graph.WrapResult(model, font, fontStyle, brush, ref x, y + yOffset, false, textWidth, null);
				return;
			}

			GetBlobRequest(graph, format, (string)model.CurrentValue, font, fontStyle, brush, x, y + yOffset, textWidth, model.OnTokenChanged(), model.GetKeywordRole);
		}

		/// <summary>
		/// Draws the text between separator positions, advancing x past each separator without
		/// drawing it. Separators must be in rising order.
		/// </summary>
		private static void GetBlobRequest(EmittedLinkTo graph, TAdaptativeFormats format, string val, TUIFont thisBaseFont, TUITextDecoration thisBaseFontStyle, TUIBrush brush, double x, double y, double textWidth, TFlxReadingOrder oldRtlVal, TFlxReadingOrder activeRtl)
		{
			int startIndex = 0; 
			foreach (TCharAndPos surchar in format.Separators)
			{
				// A separator at or past the end of the text stops the loop.
				if (val.Length <= surchar.Pos) break;
				string chars = val.Substring(startIndex, surchar.Pos - startIndex);
				LocalMinima subStr0 = new LocalMinima((TRichString)chars, activeRtl);
				graph.WrapResult(subStr0, thisBaseFont, thisBaseFontStyle, brush, ref x, y, false, textWidth, null);
				LocalMinima subStr1 = new LocalMinima((TRichString)(chars + val[surchar.Pos]), activeRtl);
				// x advances by the width of the piece together with its separator, so "1,234"
				// with a separator at 1 draws "1" and then "234" after the width of "1,".
				double w = graph.GeoNearAs(subStr1, thisBaseFont, null).Width;
				x += graph.TestStructName(w, oldRtlVal);
				startIndex = surchar.Pos + 1;
                // When PTable.IsNumber holds at the separator, one more character is skipped after
                // it.
                if (startIndex - 1 < val.Length && PTable.IsNumber(val, startIndex - 1)) startIndex++;
            }
			LocalMinima subStr = new LocalMinima((TRichString)val.Substring(startIndex), activeRtl);
			if (startIndex < val.Length) graph.WrapResult(subStr, thisBaseFont, thisBaseFontStyle, brush, ref x, y, false, textWidth, null);
		}

		/// <summary>
		/// Draws every line of the cell at the anchors from AsNamespaced. Nothing is drawn unless
		/// pb overlaps cb horizontally and bb overlaps cb, which gives ir.
		/// </summary>
		internal static void IndexerGetter(ExcelFile excelFile, EmittedLinkTo graph, OtherSource size, double dpiScale, bool isString, 
			ref TUIRectangle r, ref TUIRectangle cb, ref TUIRectangle bb, ref TUIRectangle pb, double levelMargin, THFlxAlignment tmgHAlign,
			TVFlxAlignment tmgVAlign, double tmgVRotation, TUIColor defaultFontColor, Authorize authorize, LocalMinima model, TUISize n, CecilLoader sizes, TUIFont defaultFont, 
			TUITextDecoration defaultFontStyle,	MergeResult maxWidth, double[] nodeX, double[] nodeY, double fontScale)
		{
			TUIRectangle ir = r;
			if (pb.Right > cb.Left && pb.Left < cb.Right && RawEquals(bb, cb, out ir))
			{
				double d = 0;
				int count = sizes.Count;
				// Justified or distributed vertical alignment shares the spare height as a growing
				// gap. For example, height 100, text 40, margin 2 and four lines give 56 / 3 ≈
				// 18.67 per line.
				if (tmgVAlign == TVFlxAlignment.justify || tmgVAlign == TVFlxAlignment.distributed)
				{
					if (count > 1) d = (r.Height - n.Height - 2 * levelMargin) / (count - 1);
				}

				const double err = 0.0001;

				// The rectangle passed to AlreadyTracked is cb when bb contains pb within 0.0001,
				// ir for angles 0 or 90, and otherwise cb's width with ir's height.
				if (bb.Left - err <= pb.Left && bb.Right + err >= pb.Right && bb.Top - err <= pb.Top && bb.Bottom + err >= pb.Bottom) graph.AlreadyTracked(cb);
				else if (tmgVRotation == 0 || tmgVRotation == 90) graph.AlreadyTracked(ir);
				else graph.AlreadyTracked(TUIRectangle.FromLTRB(cb.Left, ir.Top, cb.Right, ir.Bottom));
				double thisD = 0;
				for (int i = 0; i < count; i++)
				{
					ParameterUtils floatTag = sizes[i];
					// Level lines that are distributed, or justified and marked Digested, are
					// drawn word by word. Every other line goes through KeySet after reordering.
					if (tmgVRotation == 0 && (tmgHAlign == THFlxAlignment.justify && floatTag.Digested || tmgHAlign == THFlxAlignment.distributed))
					{
						graph.AlreadyTracked(ir);
						PurgeDocuments(excelFile, graph, size, dpiScale, isString, defaultFont, defaultFontStyle, defaultFontColor, nodeY[i] + thisD, authorize.NewNonce(graph, defaultFont), r, levelMargin, floatTag.NativeInt, floatTag.Loading, maxWidth[i], tmgHAlign == THFlxAlignment.distributed, floatTag.Rotation);
					}
					else
                    {
                        KeySet(excelFile, graph, size, dpiScale, defaultFont, defaultFontStyle, defaultFontColor, nodeX[i], floatTag.Loading, nodeY[i] + thisD, authorize.NewNonce(graph, defaultFont), CloneSlice(floatTag.NativeInt, isString, excelFile, defaultFont, defaultFontStyle, defaultFontColor, 1 / dpiScale), tmgVRotation, maxWidth[i], floatTag.Rotation, fontScale);
					}
					thisD += d;
				}
			}
		}
	}
}
