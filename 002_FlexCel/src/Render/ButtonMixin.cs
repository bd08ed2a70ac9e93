/*
 * Lays out and draws the text of a spreadsheet cell, including wrapped, rotated, justified,
 * distributed and hyphenated text. AddItem measures the text into a SubDestination of line
 * entries, each a FuncLogManager carrying a width in Invmask and a height in Unlocked. When a
 * hyphen position is set, it trims or pads that hyphen via AtSecond and GetCreator. LengthWorks
 * turns the entries into per-line x and y arrays plus a bounding rectangle, using EmitExposers for
 * unrotated text and LineRight for rotated text. GetStatsValues sets the clip through CreateGlobal
 * and draws each entry with SizeRequest, or word by word with AcquireLease.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Render
{
	#region ButtonMixin
	/// <summary>
	/// Helpers to lay out and draw the text of cells.
	/// </summary>
	internal static class ButtonMixin
	{
	
        /// <summary>
        /// Intersects 2 rectangles.
        /// </summary>
        /// <param name="rect1">First Rectangle.</param>
        /// <param name="rect2">Second Rectangle.</param>
        /// <param name="rect">Resulting Rectangle.</param>
        /// <returns>Returns false if rectangles don't intersect.</returns>
        private static bool OnFrameLeave(TUIRectangle rect1, TUIRectangle rect2, out TUIRectangle rect)
        {
            // Intersection keeps the larger left and top and the smaller right and bottom; for
            // example (0,0,10,10) and (5,5,20,20) give (5,5,10,10).
            rect =  TUIRectangle.FromLTRB(
                Math.Max(rect1.Left, rect2.Left),
                Math.Max(rect1.Top, rect2.Top),
                Math.Min(rect1.Right, rect2.Right),
                Math.Min(rect1.Bottom, rect2.Bottom));

            // The out rectangle is assigned even when this returns false. The 0.001 tolerance
            // makes an overlap of zero or near-zero width or height count as no intersection.
            return (rect.Left < rect.Right - 0.001 && rect.Top < rect.Bottom - 0.001);
        }

		private static TUIColor GetRange(ExcelFile xls, TExcelColor color)
		{
			// Colors.Black is the fallback handed to ToColor, resolved against this workbook.
			return color.ToColor(xls, Colors.Black);
		}

		internal static TRichString OffsetToString(TRichString text, bool ignoreEnt, TFlxReadingOrder fmtReadOrder, Migration modify)
		{
			// Text is returned untouched when decoding is off, when it is null, or when it has
			// fewer than 2 characters.
			if (!ignoreEnt || text == null || text.Length < 2) return text;

			string s = modify.ReadXmlString(text.Value);
            // An ordinal match returns the original object, so its formatting runs survive; only
            // changed text becomes a new plain TRichString without runs.
            if (string.Equals(text.Value, s, StringComparison.Ordinal))
            {
                return text;
            }
			else
			{
				return new TRichString(s);
			}
		}

		internal static CV_PMFR32_NVMA RunEmbedded(CV_PMFR32_NVMA o, bool d, ExcelFile u, TUIFont f, TUITextDecoration td, TUIColor c, double factor)
		{
			// Reordering runs only when d is set, the string exists and RotateZoom is at least 2;
			// otherwise the input object comes back as is.
			if (d && o != null && o.Attempt2 != null && o.RotateZoom >= 2)
			{
				// Context and any unlisted reading order map to -1, left-to-right to 0 and
				// right-to-left to 1 before they go to DualConverter.
				sbyte readingOrder = -1;
				switch (o.WriteAclRoles())
				{
					case TFlxReadingOrder.Context: readingOrder = -1; break;
					case TFlxReadingOrder.LeftToRight: readingOrder = 0; break;
					case TFlxReadingOrder.RightToLeft: readingOrder = 1; break;
				}

				DualConverter converter = new DualConverter(o.Attempt2.Value, readingOrder);
				// The returned array is indexed by output position and holds the logical character
				// index to copy there, as used below.
				int[] rotatedLogicalOrder = converter.IsCommandFor(new int[] {o.RotateZoom});

				// An identity mapping means the order is unchanged, so the original object is
				// returned and no new string or runs are built.
				bool isDefaultOrder = true;
				for (int i = 0; i < rotatedLogicalOrder.Length; i++)
				{
					if (rotatedLogicalOrder[i] != i)
					{
						isDefaultOrder = false;
						break;
					}
				}
				if (isDefaultOrder) return o;

                char[] rotatedChars = new char[rotatedLogicalOrder.Length];
				List<TRTFRun> rotatedRuns = new List<TRTFRun>();
				int lastRotatedFormat = -1;
				int runCount = o.Attempt2.RTFRunCount;

				// Runs are emitted only when the font index changes, so characters sharing a font
				// share one run; fonts 3,3,5 give runs (0,3) and (2,5).
				for (int i = 0; i < rotatedChars.Length; i++)
				{
					rotatedChars[i] = o.Attempt2[rotatedLogicalOrder[i]];
					int charFormat = o.Attempt2.GetFontForChar(rotatedLogicalOrder[i]);

					// A character with no run font (-1) gets a font built from f, c, td and factor
					// and added to the workbook; at position 0 nothing is added, so that character
					// keeps the string's base font.
					if (charFormat == -1 && i > 0)
					{
						int rotatedFormatIndex = StaticMembers(u, f, c, td, factor);
						if (lastRotatedFormat != rotatedFormatIndex)
						{
							if (rotatedFormatIndex >= 0) rotatedRuns.Add(new TRTFRun(i, rotatedFormatIndex));
							lastRotatedFormat = rotatedFormatIndex;
						}
					}
					// Font indexes outside the run count are ignored and the previous run
					// continues.
					if (charFormat >= 0 && charFormat < runCount)
					{
						int rotatedFormatIndex = o.Attempt2.RTFRun(charFormat).FontIndex;
						if (lastRotatedFormat != rotatedFormatIndex)
						{
							if (rotatedFormatIndex >= 0) rotatedRuns.Add(new TRTFRun(i, rotatedFormatIndex));
							lastRotatedFormat = rotatedFormatIndex;
						}
					}
				}

				// The reordered text keeps the original Endregion value and uses the run list
				// built above.
				return new CV_PMFR32_NVMA(new TRichString(new string(rotatedChars), rotatedRuns, u), o.Endregion);
			}

			return o;

		}

		private static int StaticMembers(ExcelFile xls, TUIFont f, TUIColor color, TUITextDecoration td, double factor)
		{
			// The returned index is whatever AddFont gives for this font, and is used directly as
			// a run font index.
			TFlxFont font = ExcelFont.CreateFont(f, color, td, factor);
			return xls.AddFont(font);
		}
		
		#region GetInflate

		internal static void GetTypeIcon(ref TUIRectangle cr, double[] dxrel, double[] dyrel, double dx, double dy)
		{
            // Shifts the rectangle and every relative coordinate by the same delta; dyrel must be
            // at least as long as dxrel because the loop uses dxrel.Length.
            cr.Offset(dx, dy);
			for (int i = 0; i < dxrel.Length; i++)
			{
				dxrel[i] += dx;
				dyrel[i] += dy;
			}
		}

		#endregion

		private static double FindNodes(ref TUIRectangle whole, double margin, double angle, double visibleHeight)
		{
            // Angles are in degrees; at 0 the usable width is the rectangle width minus a margin
            // on each side.
            if (angle == 0) return whole.Right - whole.Left - 2 * margin;
			double sinA = Math.Sin(angle * Math.PI / 180);
			double sideA = Math.Cos(angle * Math.PI / 180);

			// For rotated text the usable length comes from the height minus both margins minus
			// the vertical part of one line, divided by |sin|. With height 100, margin 2 and line
			// height 10, 90° gives 96 and 30° gives (96 - 8.66) / 0.5 ≈ 174.7.
			double baseCycleTime = whole.Height - 2 * margin - visibleHeight * sideA;

			return (double)(baseCycleTime/ Math.Abs(sinA));
		}

	internal static void AddItem(ScaleFactor p, EofReached eof, double pos, TUIRectangle rel, double margin, bool expand, double ix,
            bool parametrize, CV_PMFR32_NVMA o, TUIFont f, TAdaptativeFormats e, out TUISize txtSize, out SubDestination ws, out UninstallHost wAngle)
            {
            // All outputs are initialised first so every path returns non-null collections.
            txtSize = new TUISize(0, 0);
            ws = new SubDestination();
            wAngle = new UninstallHost();

            double textWidth;

            // Wrapped or parametrized text measures one line of CV_PMFR32_NVMA.IsConstant to get a
            // line height, derives the wrap width from it, and lets GetListeners fill ws and
            // txtSize. The width from the first measurement is overwritten at once.
            if (expand || parametrize)
            {
                double singleLineHeight = FieldReference.OpenService(p, eof, pos, f, CV_PMFR32_NVMA.IsConstant, out textWidth).Height;
                textWidth = FindNodes(ref rel, margin, ix, singleLineHeight);
                FieldReference.GetListeners(p, eof, pos, o, f, textWidth, ws, out txtSize, parametrize, wAngle, e);
            }
            else
            {
                // Unwrapped text becomes a single entry holding the whole text; its measured width
                // and height are written into that entry, and the extra value from OpenService
                // goes into wAngle.
                ws.Add(new FuncLogManager(o, false, 0, 0, e));
                double parameterVisible = 0;

                txtSize = FieldReference.OpenService(p, eof, pos, f, o, out parameterVisible);

                ws[0].Invmask = txtSize.Width;
                ws[0].Unlocked = txtSize.Height;

                textWidth = FindNodes(ref rel, margin, ix, txtSize.Height);
                wAngle.Add(parameterVisible);
            }
            // With a hyphen position set, the width is narrowed by two more margins. Hyphen
            // fitting is tried only for non-parametrized text, and this narrowed width is used
            // only there.
            if (e != null && e.WildcardPos >= 0)
            {
                textWidth -= 2 * margin;

                if (!parametrize)
                {

                    AtSecond(p, eof, pos, f, textWidth, ws, ref txtSize);

                }
            }
	}

        private static void AtSecond(ScaleFactor paginator, EofReached eof, double pos, TUIFont f, double maxLineWidth, SubDestination ws, ref TUISize totalTextSize)
        {
            FuncLogManager anyOverflowedText = null;
            // Only entries before the first hyphenated one are checked; a missing text or any
            // formatting run there abandons the hyphen adjustment entirely.
            foreach (FuncLogManager i in ws)
            {
                if (i.Wildcard == null || i.Wildcard.Attempt2.RTFRunCount > 0) return; //format run will be lost in this case.
                if (i.FrameworkPath != null && i.FrameworkPath.WildcardPos >= 0)
                {
                    anyOverflowedText = i;
                    break;
                }
            }

            // Nothing is done when no entry carries a hyphen position.
            if (anyOverflowedText == null) return;

            GetCreator(paginator, eof, pos, f, maxLineWidth, ref totalTextSize, anyOverflowedText);
        }

        internal static void GetCreator(ScaleFactor paginator, EofReached eof, double pos, TUIFont f, double maxLineWidth, ref TUISize totalTextSize, FuncLogManager ofp)
        {
            if (ofp == null || ofp.FrameworkPath == null) return;
            int hyphenPos = ofp.FrameworkPath.WildcardPos;
            if (hyphenPos < 0) return;

            string ft = ofp.Wildcard.ToString();
            // The removed sequence is the character at hyphenPos, plus the next one when TestQuery
            // reports a two-character sequence there and that character exists.
            string anyHyphen = string.Empty + ft[hyphenPos];
            if (TChartStyleDefaults.TestQuery(ft, hyphenPos) && hyphenPos + 1 < ft.Length) anyHyphen += ft[hyphenPos + 1];


            string prevText = ft;
            ft = ft.Remove(hyphenPos, anyHyphen.Length);

            // If even the text without the sequence is too wide, bestText stays this shortened
            // text and the stored width stays unchanged.
            string bestText = ft;

            double bestW;
            double prevW = ofp.Invmask;

            int counter = 0;
            // Each pass that fits keeps the current text and inserts one more copy of the sequence
            // at hyphenPos. The result is the longest version still under maxLineWidth; if the
            // text without it and with one copy fit but two copies do not, bestText has one copy.
            // The counter limits this to 1001 passes.
            do
            {
                double h;
                bestW = FieldReference.OpenService(paginator, eof, pos, f, new CV_PMFR32_NVMA(new TRichString(ft), ofp.Wildcard.Endregion), out h).Width;

                if (bestW < maxLineWidth)
                {
                    bestText = ft;
                    prevW = bestW;
                    ft = ft.Insert(hyphenPos, anyHyphen);
                }
                counter++;
            }
            while (counter <= 1000 && bestW < maxLineWidth);

            ofp.Wildcard = new CV_PMFR32_NVMA(new TRichString(bestText), ofp.Wildcard.Endregion);
            // The length change at hyphenPos is reported to FrameworkPath: MainTeardown when the
            // text got shorter, CheckDisposed when it got longer, and neither call when lengths
            // match.
            if (prevText.Length > bestText.Length) ofp.FrameworkPath.MainTeardown(hyphenPos, prevText.Length - bestText.Length);
            if (prevText.Length < bestText.Length) ofp.FrameworkPath.CheckDisposed(hyphenPos, bestText.Length - prevText.Length);

            ofp.Invmask = prevW;
            // The total width only grows here; a narrower result never shrinks it.
            if (totalTextSize.Width < prevW) totalTextSize.Width = prevW;
        }

		#region LengthWorks

	internal static TUIRectangle LengthWorks(out double[] textTop, out double[] widths, CV_PMFR32_NVMA o, AcceptElement elv,
      ref PrincipalRoles v, double ix, double ws, TUIRectangle r, double margin, TUISize txtSize, bool expand, bool parametrize, double leaderOffset, double lineOffset, SubDestination whas, double whiff, TVFlxAlignment jt, bool isNonPrintable)
            {
            // Justified and distributed vertical alignment use a line-advance scale of 1, since
            // their spacing is added later in GetStatsValues; other alignments use whiff.
            double lineOffsetZoom = jt == TVFlxAlignment.distributed || jt == TVFlxAlignment.justify? 1:whiff;
			// Both arrays get one slot per line entry. Whichever layout runs, the first array
			// receives each line's x and the second its y.
			textTop = new double[whas.Count];
			widths = new double[whas.Count];
			// ws here is the rotation angle. Zero takes the horizontal layout, and any other value
			// is passed on as LineRight's angle. LengthWorks' leaderOffset arrives as LineRight's
			// lineOffset and vice versa.
			if (ws == 0)
			{
				return EmitExposers(textTop, widths, elv, ref v, ix, ref r, margin, ref txtSize, expand, parametrize, o.MemberFinder, whas, lineOffsetZoom);
			}
            return LineRight(textTop, widths, elv, v, ws, ref r, margin, expand, leaderOffset, lineOffset, whas, lineOffsetZoom, isNonPrintable);

		}

		private static TUIRectangle EmitExposers(double[] useDetailMessages, double[] vpos, AcceptElement elv, ref PrincipalRoles v, double indent, ref TUIRectangle r, double margin, ref TUISize txsize, bool expand, bool parametrize, bool alignRight, SubDestination ws, double emresMetricZoom)
		{
			double mapped = 0;
			double mostToleftPos = 0;
			// Total height is the last line's height plus the earlier lines scaled by the zoom;
			// three 10-high lines with zoom 1.2 give 10 + 20 × 1.2 = 34. With no lines it is the
			// measured text height.
			double totalHeightPos = vpos.Length < 1 ? txsize.Height : ws[vpos.Length - 1].Unlocked + (txsize.Height - ws[vpos.Length - 1].Unlocked) * emresMetricZoom;

			for (int i = 0; i < vpos.Length; i++)
			{
				switch (elv)
				{
					case AcceptElement.RenderContext:
						// Each y is the accumulated advance of earlier lines plus this line's own
						// height, measured from the top margin, the vertical centre of the block,
						// or the bottom margin.
						vpos[i] = mapped + r.Top + margin + ws[i].Unlocked;
						break;
					case AcceptElement.OffCod:
						vpos[i] = mapped + (r.Top + r.Bottom - totalHeightPos) / 2 + ws[i].Unlocked;
						break;
					default:
						vpos[i] = mapped + r.Bottom - margin - totalHeightPos + ws[i].Unlocked;
						break;

				}
				mapped += ws[i].Unlocked * emresMetricZoom;

				// When expanding, right-aligned text forces MouseDown and parametrized text forces
				// CurrentSection. The result is written back to the ref alignment, so the caller
				// sees the adjusted value.
				var h = v;
				if (expand)
				{
					if (alignRight) h = PrincipalRoles.MouseDown;
					v = h;
					if (parametrize)
					{
						h = PrincipalRoles.CurrentSection;
						v = h;
					}
				}

				if (h == PrincipalRoles.CurrentSection)
				{
					// CurrentSection centres the line in r, MouseDown places it against the right
					// margin less the indent, and any other value places it at the left margin
					// plus 0.72 plus the indent.
					useDetailMessages[i] = (r.Left + r.Right - ws[i].Invmask) / 2;
				}
				else if (h == PrincipalRoles.MouseDown)
				{
					useDetailMessages[i] = r.Right - margin - ws[i].Invmask - indent;
				}
				else
				{
					useDetailMessages[i] = r.Left + margin + 0.72 + indent;
				}

                if (i == 0 || mostToleftPos > useDetailMessages[i]) mostToleftPos = useDetailMessages[i];
			}
			// The box starts at the leftmost line x and at the top of the first line, or at r.Top
			// plus margin when there are no lines; it uses the measured width and the zoomed total
			// height.
			return new TUIRectangle(mostToleftPos, vpos.Length < 1 ? r.Top + margin : vpos[0] - ws[0].Unlocked, txsize.Width, totalHeightPos);
		}

	private static TUIRectangle LineRight(double[] xview, double[] ys, AcceptElement wre, PrincipalRoles align, double leaderWidth,
      ref TUIRectangle r, double margin, bool expand, double lineOffset, double leaderOffset, SubDestination ws, double emresMetricZoom,
      bool neg)
            {
	           
	            // leaderWidth is the angle in degrees. When expanding, 90 or a non-positive angle
	            // other than -90 selects MouseDown, while other positive angles and -90 select
	            // MaxFileAge; neg then swaps those two.
	            PrincipalRoles adjAlign = align;
	            if (expand)
	            {
	                if (leaderWidth == 90) adjAlign = PrincipalRoles.MouseDown;
	                else if (leaderWidth > 0) adjAlign = PrincipalRoles.MaxFileAge;
	                else if (leaderWidth == -90) adjAlign = PrincipalRoles.MaxFileAge;
	                else adjAlign = PrincipalRoles.MouseDown;
	                if (neg)
	                {
	                    if (adjAlign == PrincipalRoles.MouseDown) adjAlign = PrincipalRoles.MaxFileAge;
	                    else if (adjAlign == PrincipalRoles.MaxFileAge) adjAlign = PrincipalRoles.MouseDown;
	                }
	            }

	            double mostToleftPosX = 0, xToZero = 0;
	            double mostLeftPosY = 0, mostRightPosY = 0;

	            //Find points from center.
	            for (int i = 0; i < ws.Count; i++)
	            {
	                // w is the line's vertical extent from both factors and sets its y for the
	                // chosen vertical alignment; for negative angles y is moved up by w.
	                double h = ws[i].Unlocked * leaderOffset;
	                double w = Math.Abs(ws[i].Invmask * lineOffset) + h;

	                switch (wre)
	                {
	                    case AcceptElement.RenderContext:
	                        ys[i] = r.Top + margin + w;
	                        break;
	                    case AcceptElement.OffCod:
	                        ys[i] = (r.Top + r.Bottom + w) / 2;
	                        break;
	                    default:
	                        ys[i] = r.Bottom - margin;
	                        break;
	                }

	                if (leaderWidth < 0) ys[i] -= w;

	                double txtX = ws[i].Invmask * leaderOffset;
	                double txtY = ws[i].Unlocked * lineOffset;

	                double prevTxtH = 0;
	                int prev;

	                // Each line's x steps by a previous height divided by lineOffset: the current
	                // line for positive angles, the line before for others. It is then corrected
	                // by its y difference from the first line.
	                if (i > 0)
	                {
	                    prev = leaderWidth > 0 ? i : i - 1;
	                    prevTxtH = ws[prev].Unlocked / lineOffset;
	                    xToZero += prevTxtH;
	                }

	                xview[i] = xToZero;
	                if (i > 0) xview[i] += (ys[0] - ys[i]) * leaderOffset / lineOffset;

	                // MouseDown tracks the farthest-right line end and anchors it at the right
	                // margin. CurrentSection tracks both extremes and centres them after the last
	                // line. The remaining case tracks the farthest-left start and anchors it at
	                // the left margin.
	                if (adjAlign == PrincipalRoles.MouseDown)
	                {
	                    double xpos = xview[i] + txtX;
	                    if (xpos > mostRightPosY || i == 0)
	                    {
	                        mostRightPosY = xpos;
	                        mostToleftPosX = r.Right - margin - xpos;
	                    }
	                }
	                else if (adjAlign == PrincipalRoles.CurrentSection)
	                {
	                    double xpos = xview[i] + txtX;
	                    if (xpos > mostRightPosY || i == 0)
	                    {
	                        mostRightPosY = xpos;
	                    }

	                    double xpos2 = xview[i] - Math.Abs(txtY);
	                    if (xpos2 < mostLeftPosY || i == 0)
	                    {
	                        mostLeftPosY = xpos2;
	                    }

	                    if (i == ws.Count - 1)
	                    {
	                        if (leaderWidth > 0)
	                        {
	                            mostToleftPosX = (r.Left + r.Right - (mostRightPosY - mostLeftPosY)) / 2 + ws[0].Unlocked * lineOffset;
	                        }
	                        else
	                        {
	                            mostToleftPosX = (r.Left + r.Right + (mostRightPosY) - mostLeftPosY) / 2 - ws[0].Invmask * leaderOffset;
	                        }
	                    }
	                }
	                else
	                {
	                    double xpos2 = xview[i] - Math.Abs(txtY);
	                    if (xpos2 < mostLeftPosY || i == 0)
	                    {
	                        mostLeftPosY = xpos2;
	                        mostToleftPosX = r.Left + margin - xpos2;
	                    }
	                }
	            }

	            //Center on paragraph.
	            double bbleft, bbtop, bbright, bbbottom;
	            bbleft = 0; //Just to avoid flagging as warnings.
	            bbtop = 0;
	            bbright = 0;
	            bbbottom = 0;

	            // This pass moves every line by the anchor found above and unions each line's box
	            // from HandleRequests into the result.
	            for (int i = 0; i < ws.Count; i++)
	            {
	                xview[i] += mostToleftPosX;

                    double txtX = ws[i].Invmask * leaderOffset;
                    double txtY = ws[i].Unlocked * lineOffset;
                    double txtH = ws[i].Unlocked * leaderOffset;
                    double txtW = ws[i].Invmask * lineOffset;

                    if (i == 0)
                    {
                        HandleRequests(xview[i], ys[i], leaderWidth, txtX, txtY, txtH, txtW, out bbleft, out bbtop, out bbright, out bbbottom);
                    }
                    else
                    {
                        double l, t, right, bottom;

                        HandleRequests(xview[i], ys[i], leaderWidth, txtX, txtY, txtH, txtW, out l, out t, out right, out bottom);
                        bbleft = Math.Min(bbleft, l);
                        bbright = Math.Max(bbright, right);
                        bbtop = Math.Min(bbtop, t);
                        bbbottom = Math.Max(bbbottom, bottom);
                    }

	                // For negative angles the stored position moves by txtH and txtY after its box
	                // is taken, so returned points differ from the box corners.
	                if (leaderWidth < 0)
	                {
	                    ys[i] += txtH;
	                    xview[i] += txtY;
	                }

                }

	            return TUIRectangle.FromLTRB(bbleft, bbtop, bbright, bbbottom);
	        }

	    private static void HandleRequests(double x, double y, double leaderWidth, double txtX, double txtY, double txtH, double txtW,
	             out double left, out double top, out double right, out double bottom)
	        {
	            // Horizontal extent runs from x minus |txtY| to x plus txtX. Positive angles put
	            // the box above y; other angles start it at y.
	            left      = x - Math.Abs(txtY);
	            right     = x + txtX ;

	            if (leaderWidth > 0)
	            {
	                top = y - txtH - txtW;
	                bottom = y;
	            }
	            else
	            {
	                top = y;
	                bottom = y - txtW + txtH;
	            }
	        }

		#endregion

		#region GetMiss

		private static void AcquireLease(ExcelFile xls, ScaleFactor p, EofReached eof, double pos, bool expand, TUIFont defaultFont, TUITextDecoration td, TUIColor c, double y, double scriptOffset,
			TUIRectangle rectVisible, double margin, CV_PMFR32_NVMA fStyleType, double textWidth, double lineHeight, bool merge, TAdaptativeFormats e)
		{
			List<TRichString> lines = new List<TRichString>();
			// Text is reordered first with scale 1/pos, so the word split below works on display
			// order.
			CV_PMFR32_NVMA fStyleTypeUnescaped = RunEmbedded(fStyleType, expand, xls, defaultFont, td, c, 1/pos);

			string s = fStyleTypeUnescaped.Attempt2.Value; //all directions are the same.

            int pi = 0; //point before the space.
			int p0 = 0; //point after the space.
			// Words are split at each space with the space kept on the word before it: "ab cd"
			// gives "ab " and "cd", while "a  b" gives "a ", " " and "b". Empty text draws
			// nothing.
			while ((p0 = s.IndexOf(' ', pi)) >= 0)
			{
                lines.Add(fStyleTypeUnescaped.Attempt2.Substring(pi, p0 - pi + 1));
			    pi = p0 + 1;
			}
			if (pi < s.Length) lines.Add(fStyleTypeUnescaped.Attempt2.Substring(pi));

			double tw;
			double r = textWidth;

			double spc = 0;
			// Leftover width is shared equally between word gaps: the visible width minus 2, minus
			// both margins, minus the text width, divided by the number of gaps.
			if (lines.Count - 1 > 0) spc = (rectVisible.Width - 2 - 2 * margin - r) / (lines.Count - 1);

			double x = rectVisible.Left + 1 + margin;

			// A single word with merge set is centred instead of starting at the left margin.
			if (lines.Count == 1 && merge) x = (rectVisible.Left + rectVisible.Right - r) / 2;


			for (int i = 0; i < lines.Count; i++)
			{
				CV_PMFR32_NVMA sl = new CV_PMFR32_NVMA(lines[i], fStyleTypeUnescaped.Endregion);
				// Each word is drawn unrotated at factor 1, then x advances by its measured width
				// through AtomHat1 for the reading order, plus the gap if positive.
				SizeRequest(xls, p, eof, pos, defaultFont, td, c, x, textWidth, y, scriptOffset, sl, 0, lineHeight, e, 1);
				double w = FieldReference.OpenService(p, eof, pos, defaultFont, sl, out tw).Width;

				x += p.AtomHat1(w, fStyleTypeUnescaped.WriteAclRoles());
				if (spc > 0) x += spc;
			}
		}


        internal static void SizeRequest(ExcelFile xls, ScaleFactor p, EofReached eof, double zoom, TUIFont scaledFont, TUITextDecoration td, TUIColor color, double offset, double textWidth,
                                         double y, double scriptOffset, CV_PMFR32_NVMA fontStyleTypeUnescaped, double angle, double lineHeight, TAdaptativeFormats e, double factor)
        {
            // Empty text returns before any mode switch, so no matching restore is needed.
            if (fontStyleTypeUnescaped.Attempt2.Length == 0) return;

            // The mode switch sits before the try, so the finally restore runs only when it
            // happened, even if the rotation setup throws.
            if (angle != 0) p.SwitchMode6();
            try
            {
                if (angle != 0) p.CacheInMemory(offset, y, angle);

                using (TUIBrush b = TUISolidBrush.Create(color))
                {
                    // Text without runs goes through Unpublish. For factor below 1 a temporary
                    // smaller font is used and disposed by the using block.
                    if (fontStyleTypeUnescaped.Attempt2.RTFRunCount == 0)
                    {
                        if (factor < 1)
                        {
                            using (TUIFont scaledFont2 = ProcessWrites(scaledFont, factor))
                            {
                                Unpublish(p, scaledFont2, td, offset, y, textWidth, scriptOffset, fontStyleTypeUnescaped, e, b);
                            }
                            return;
                        }

                        Unpublish(p, scaledFont, td, offset, y, textWidth, scriptOffset, fontStyleTypeUnescaped, e, b);
                        return;
                    }

                    TUIFont fr = scaledFont;
                    if (factor < 1) fr = ProcessWrites(scaledFont, factor);

                    try
                    {
                        // When IsConnected is set, the whole string is handed over in one call
                        // with callbacks that build each run's font (zoom × style value × factor),
                        // decoration, y offset and color.
                        if (p.IsConnected)
                        {
                            p.OperatorNN(fontStyleTypeUnescaped, fr, td, null, b, ref offset, y + scriptOffset - (lineHeight - p.Combinator(fr)), false, textWidth, new CompiledMethod(
                                flxFont =>
                                {
                                    ParentMenuAuto runStyle = new ParentMenuAuto(flxFont.Style);
                                    return eof.ArrayFields(flxFont, zoom * runStyle.NotEqualValues * factor);
                                },
                                ExcelFont.ConvertTextDecoration,
                                (uiFont, fontStyles) =>
                                {
                                    ParentMenuAuto runStyle = new ParentMenuAuto(fontStyles);
                                    return y + runStyle.VkKeyScanEx(p, uiFont) - (lineHeight - p.Combinator(uiFont));
                                },
                                c => GetRange(xls, c)));
                            return;
                        }

                        // Otherwise DrawSpline yields segments: a null font draws with the base
                        // font and brush, while each other segment gets its own font, decoration
                        // and a brush disposed after drawing. offset is passed by ref so segments
                        // follow one another.
                        fontStyleTypeUnescaped.DrawSpline(true, (ha, fMix) =>
                                                                 {
                                                                     CV_PMFR32_NVMA bbb = new CV_PMFR32_NVMA(ha, fontStyleTypeUnescaped.WriteAclRoles());
                                                                     if (fMix == null)
                                                                     {
                                                                         p.ReadCss(bbb, fr, td, b, ref offset, y + scriptOffset - (lineHeight - p.Combinator(fr)), true, textWidth, null);
                                                                         return;
                                                                     }

                                                                     ParentMenuAuto newStyle = new ParentMenuAuto(fMix.Style);
                                                                     TUIFont f = eof.ArrayFields(fMix, zoom * newStyle.NotEqualValues * factor);
                                                                     TUITextDecoration fTd = ExcelFont.ConvertTextDecoration(fMix);
                                                                     using (TUIBrush b2 = TUISolidBrush.Create(GetRange(xls, fMix.Color)))
                                                                     {
                                                                         p.ReadCss(bbb, f, fTd, b2, ref offset, y + newStyle.VkKeyScanEx(p, f) - (lineHeight - p.Combinator(f)), true, textWidth, null);
                                                                     }
                                                                 });
                        }
                        finally
                        {
                            // Only a font created here by scaling is disposed; the caller's font
                            // is left alone.
                            if (fr != scaledFont && fr != null) fr.Dispose();
                        }
                    }
                }
                finally
                {
                    if (angle != 0) p.GetForeground();
                }
        }

		private static TUIFont ProcessWrites(TUIFont f, double factor)
		{
			// The scaled size drops 0.1 points and is kept at least 1; 10 pt at factor 0.8 gives
			// 7.9. The caller owns the returned font.
			double size = f.SizeInPoints * factor - 0.1;
			if (size < 1) size = 1;

			return TUIFont.Create(f.Name, size, f.Style);
		}

		private static void Unpublish(ScaleFactor p, TUIFont fr, TUITextDecoration td, double atsize, double y, double ws, double scriptOffset, CV_PMFR32_NVMA fontStyleTypeUnescaped, TAdaptativeFormats e, TUIBrush b)
		{
            // Without separators the string is drawn in one call; otherwise it is split at the
            // separator positions.
            if (e == null || e.Separators == null || e.Separators.Length == 0)
			{
                p.ReadCss(fontStyleTypeUnescaped, fr, td, b, ref atsize, y + scriptOffset, false, ws, null);
			}
			else
			{
				GetFirstLine(p, e, (string)fontStyleTypeUnescaped.Attempt2, fr, td, b, atsize, y + scriptOffset, ws, fontStyleTypeUnescaped.WriteAclRoles(), fontStyleTypeUnescaped.Endregion);
			}
		}

        private static void GetFirstLine(ScaleFactor p, TAdaptativeFormats e, string fontStyleNoHyph, TUIFont fr, TUITextDecoration td, TUIBrush b, double atsize, double y, double ws,
            TFlxReadingOrder inputReadOrder, TFlxReadingOrder paintReadOrder)
		{
			int ppos = 0;
			// Separators must ascend from the current start, or Substring throws. Processing stops
			// at the first position beyond the string.
			foreach (TCharAndPos sep in e.Separators)
			{
				if (sep.Pos >= fontStyleNoHyph.Length) break;
                string line = fontStyleNoHyph.Substring(ppos, sep.Pos - ppos);
                CV_PMFR32_NVMA l = new CV_PMFR32_NVMA(line, paintReadOrder);

                p.ReadCss(l, fr, td, b, ref atsize, y, false, ws, null);

				// The advance is measured on the piece plus its separator character, so the
				// separator's width is included before the next piece.
				CV_PMFR32_NVMA s = new CV_PMFR32_NVMA(line + fontStyleNoHyph[sep.Pos], paintReadOrder);

				double tw = p.GetNextFolding(s, fr, null).Width;
				atsize += p.AtomHat1(tw, inputReadOrder);
				
				ppos = sep.Pos + 1;
                // A two-character sequence at the separator, as reported by TestQuery, is skipped
                // as a whole.
                if (ppos - 1 < fontStyleNoHyph.Length && TChartStyleDefaults.TestQuery(fontStyleNoHyph, ppos - 1)) ppos++;
			}
			CV_PMFR32_NVMA s2 = new CV_PMFR32_NVMA(fontStyleNoHyph.Substring(ppos), paintReadOrder);
            // The tail after the last separator is drawn only if it is non-empty.
            if (ppos < fontStyleNoHyph.Length) p.ReadCss(s2, fr, td, b, ref atsize, y, false, ws, null);
		}

		#endregion

		#region GetQuery

        internal static void GetStatsValues(ExcelFile xls, ScaleFactor p, EofReached eof, double pos, bool expand, ref TUIRectangle r, ref TUIRectangle cellBounds,
            ref TUIRectangle pageBoundsComposite, ref TUIRectangle updateBounds, double margin, THFlxAlignment dfmt, TVFlxAlignment dlabel, double messagesHeight, TUIColor color, ParentMenuAuto eval,
            CV_PMFR32_NVMA offsetValue, TUISize txtSize, SubDestination ws, TUIFont f, TUITextDecoration td, UninstallHost tAngle, double[] ranges, double[] rangeMins,
            double maxRangesWidth)
        {

	        TUIRectangle r2 = r;
	        // Drawing happens only when the update area overlaps the cell horizontally and the
	        // page bounds intersect the cell. r2 then holds that intersection.
	        if (updateBounds.Right > cellBounds.Left && updateBounds.Left < cellBounds.Right)
            {
               if (OnFrameLeave(pageBoundsComposite, cellBounds, out r2))
               {
                 double fmtHeight = 0;
                 int cLen = ws.Count;
                 // Justified or distributed vertical alignment spreads the spare height over the
                 // line gaps; height 100, text 60, margin 5 and 3 lines give (100 - 60 - 10) / 2 =
                 // 15 per line.
                 if (dlabel == TVFlxAlignment.justify || dlabel == TVFlxAlignment.distributed )
                 {
                     if (cLen > 1)
                     {
                         fmtHeight = (r.Height - txtSize.Height - 2 * margin) / (cLen - 1) ;

                     }

                 }

					// The clip is the whole cell when the update area fits inside the page bounds
					// within 0.0001. Unrotated or 90° text clips to r2, and other angles keep the
					// cell's horizontal extent with r2's vertical extent.
					double EMPTYHEIGHT = 0.0001;
					if (pageBoundsComposite.Left - EMPTYHEIGHT <= updateBounds.Left &&
                       pageBoundsComposite.Right + EMPTYHEIGHT >= updateBounds.Right &&
                       pageBoundsComposite.Top - EMPTYHEIGHT <= updateBounds.Top &&
                       pageBoundsComposite.Bottom + EMPTYHEIGHT >= updateBounds.Bottom)
                    {
                        p.CreateGlobal(cellBounds);
                    }
                    else if (messagesHeight == 0 || messagesHeight == 90)
                    {
                        p.CreateGlobal(r2);
                    }
                    else
                    {
                        p.CreateGlobal(TUIRectangle.FromLTRB(cellBounds.Left, r2.Top, cellBounds.Right, r2.Bottom));
                    }

                    double currH = 0;
                    for (int i = 0; i < cLen; i++)
                    {
                        FuncLogManager fSpill = ws[i];

                        // By operator precedence, distributed text always goes word by word at any
                        // angle, while justified text does so only when unrotated and the entry is
                        // Labeled.
                        if (messagesHeight == 0 && dfmt == THFlxAlignment.justify &&
                            fSpill.Labeled || dfmt == THFlxAlignment.distributed)
                        {
                            p.CreateGlobal(r2);
                            // The clip is reset to r2 for word-by-word drawing. Distributed lines
                            // set merge so a single word centres, and tAngle[i] is passed as the
                            // line height.
                            AcquireLease(xls, p, eof, pos, expand, f, td, color, rangeMins[i] + currH, eval.VkKeyScanEx(p, f), r, margin, fSpill.Wildcard, fSpill.Invmask, tAngle[i], dfmt == THFlxAlignment.distributed, fSpill.FrameworkPath);
						}
                        else
                        {
                            // Other lines are drawn at ranges[i] and rangeMins[i] plus the
                            // accumulated spacing, after reordering, with messagesHeight as the
                            // angle and maxRangesWidth as the font factor.
                            SizeRequest(xls, p, eof, pos, f, td, color, ranges[i], fSpill.Invmask, rangeMins[i] + currH, eval.VkKeyScanEx(p, f), RunEmbedded(fSpill.Wildcard, expand, xls, f, td, color, 1/pos), messagesHeight, tAngle[i], fSpill.FrameworkPath, maxRangesWidth);

                        }
                        currH += fmtHeight;
                    }
                }

            }

		}

	    #endregion

	}
	#endregion
}
