/*
 * Lays out and, when asked, draws one sheet cell's content. AssertMany resolves merged ranges,
 * reads the cell's value and format, and works out alignment, rotation, indent and font. It then
 * hands everything to MinusOperator, which measures the lines, fits overflowing numbers, positions
 * the text and lets TestInnerEnum stretch the rectangle over neighbouring columns before drawing.
 * Conditional data bars and icons are painted first by BaseDirTest, and an icon narrows the text
 * area. Row 0 and column 0 act as heading cells, and when TheArguments is set, horizontal offsets
 * are measured back from the right edge.
 */
using System;
using System.Globalization;
using FlexCel.Core;

#pragma warning disable 1591


namespace FlexCel.Render
{
	internal partial class SecureModule: SetHandler
	{
		#region Implementation of TSecureModule

		/// <summary>
		/// Builds a row heading from the row number in the current culture; row 12 gives the text
		/// "12".
		/// </summary>
		private TRichString SetItemsSource(int row)
		{
			return new TRichString(row.ToString(CultureInfo.CurrentCulture), ArraySeq.AddDeclarator<TRTFRun>(), ItemIndex);
		}

		/// <summary>
		/// Measures text with this instance's canvas, font cache and scale; the extra output of
		/// ColorJob.IsCandidate is passed through unchanged.
		/// </summary>
		private TUISize SendRunnerPage(TUIFont font, TTextAndUnicodeInfo text, out double extra)
		{
			return  ColorJob.IsCandidate(EntryGoto, MinDateTime, SegmentMatch, font, text, out extra);
		}

		/// <summary>
		/// Handles one cell at col,row inside cellRect, drawing only when draw is true. It may
		/// re-enter itself: a non-corner cell of a merged range restarts at the range's top-left
		/// cell, and a cell where MoveToRVA holds re-renders its nearest left and right neighbours
		/// instead of itself.
		/// </summary>
		private void AssertMany(int col, int row, int tagRow, int tagCol, TUIRectangle cellRect, TUIRectangle clipRect, SetRemove spanCells, bool draw, bool stopOnMerged, OAuthPrincipal spanMode, FormatChunk tagMode)
		{
			// Without ItemIndex there is no cell data or default font to read, so nothing happens.
			if (ItemIndex == null) return;

			// Margin grows with both PixDock and SegmentMatch; with factor 4, PixDock 1.5 and
			// SegmentMatch 2 it is 4*1.5*2/100 = 0.12.
			double cellMargin = Overview.CellMarginFactor * PixDock * SegmentMatch / 100;
			// These defaults are what heading cells (row or column 0) keep, since they skip the
			// block that reads a real cell's value and format.
			bool wrap = false;
			bool isText = false;
			bool isGeneralAlign = false;
			THFlxAlignment hAlign = THFlxAlignment.general;
			TVFlxAlignment vAlign = TVFlxAlignment.bottom;
			double rotation = 0;
			bool vertical = false;
			bool shrinkToFit = false;
			double numberValue = 0;
			TUIColor fontColor = Colors.Black;
			TFlxFont font = ItemIndex.GetDefaultFont;
			SQLite3 fontStyle = new SQLite3(TFlxFontStyles.None);
			DockFrame hJustify = DockFrame.Files;
			Directive vJustify = Directive.SetMethod;
			double indent = 0;
			double iconWidth = 0;
			bool hideValues = false;
			TRichString text = new TRichString();
			TFlxReadingOrder readingOrder = TFlxReadingOrder.Context;

			TAdaptativeFormats adaptativeFormats = null;
			bool isMerged = false;
			TUIRectangle textRect;
			if (row > 0 && col > 0)
			{
				TXlsCellRange mergedRange = TestIntersect(row, col, out isMerged);
				// Callers passing stopOnMerged want nothing from merged cells, so those return
				// before any layout.
				if (isMerged && stopOnMerged) return;

				// Clears the span entries from col up to but not including Right; col 3 with Right
				// 5 clears columns 3 and 4.
				if (!isMerged && mergedRange.Right > col && spanCells != null)
				{
					for (int spanCol = col; spanCol < mergedRange.Right; spanCol++)
					{
						spanCells[EndArgSym.RemoveEffect(row, spanCol)] = null;
					}
				}

				// Stretches cellRect over the whole merged width. With TheArguments set, X moves
				// back by the columns right of col, so the range ends where the cell did;
				// otherwise X moves back by the columns left of col.
				if (TheArguments)
				{
					if (mergedRange.Left != mergedRange.Right) cellRect.Width = GetSourceRange(mergedRange.Left, mergedRange.Right + 1);
					if (col < mergedRange.Right) cellRect.X -= GetSourceRange(col + 1, mergedRange.Right + 1);
				}
				else
				{
					if (col > mergedRange.Left) cellRect.X -= GetSourceRange(mergedRange.Left, col);
					if (mergedRange.Left != mergedRange.Right) cellRect.Width = GetSourceRange(mergedRange.Left, mergedRange.Right + 1);
				}

				// Rows follow the same pattern: Y moves up by the rows from Top to row-1, and
				// Height spans Top through Bottom, as the +1 on Bottom shows.
				if (row > mergedRange.Top) cellRect.Y -= ToUInt16(mergedRange.Top, row);
				if (mergedRange.Top != mergedRange.Bottom) cellRect.Height = ToUInt16(mergedRange.Top, mergedRange.Bottom + 1);

				// Only the top-left cell of a merged range renders content; any other cell
				// re-enters with the corner's coordinates and the already enlarged rectangle, then
				// stops.
				if (col > mergedRange.Left || row > mergedRange.Top)
				{
					AssertMany(mergedRange.Left, mergedRange.Top, tagRow, tagCol, cellRect, clipRect, spanCells, draw, stopOnMerged, spanMode, tagMode);
					return;
				}

				object value = GetProcess(row, col);
				TFormula formula = value as TFormula;
				// A formula shows its text when GoodbyeMessage is set, and otherwise its result as
				// converted by TExcelTypes.OnResumed.
				if (formula != null)
				{
					if (GoodbyeMessage)
						value = formula.Text;
					else
						value = TExcelTypes.OnResumed(formula.Result);
				}

				TDrawingConditionalFormat conditionalFormat;
				TFlxFormat format = ShowVars(row, col, isMerged, draw, out conditionalFormat);
				readingOrder = format.ReadingOrder;
				// Sets the type-based default justification and records numberValue, which later
				// decides between fewer digits and hashes.
				RotateRight(value, format, ref isText, ref numberValue, ref hJustify);
				wrap = format.WillWrap;
				// Wrapping stays on for non-text values only when the number format string itself
				// contains a line break.
				if (!isText && wrap && !CV_PMFR32_NVMA.UnsafePeek(format.Format, '\n')) wrap = false;

				fontColor = format.Font.Color.ToColor(Overview, Colors.Black);
				// Works on a clone of the format's font, so the format's own font object is not
				// touched by the changes made here.
				font = (TFlxFont)format.Font.Clone();
				// Conditional decorations are painted before the text so the text lies over them;
				// iconWidth later narrows the text rectangle, and hideValues can suppress the
				// text.
				if (draw && !TestModel)
				{
					BaseDirTest(Overview, format, conditionalFormat, font, cellRect, cellMargin, out iconWidth, out hideValues);
				}

				fontStyle = new SQLite3(format.Font.Style);
				rotation = IListAdd(format.Rotation, out vertical, TheArguments);
				// Shrinking applies only when wrapping is off, so wrap wins if a format sets both.
				shrinkToFit = format.ShrinkToFit && !format.WillWrap;
				hAlign = format.HAlignment;
				ResolveTypeId(hAlign, ref hJustify, out isGeneralAlign);
				vAlign = format.VAlignment;
				UnRead(vAlign, rotation, ref vJustify);

				bool hasDate, hasTime;
				// The number format may change fontColor. Applying adaptative separators rebuilds
				// the text from its plain string.
				text = TFlxNumberFormat.FormatValue(value, format.Format, ref fontColor, ItemIndex, out hasDate, out hasTime, out adaptativeFormats);
				if (adaptativeFormats != null && !adaptativeFormats.IsEmpty)
				{
					text = new TRichString(adaptativeFormats.ApplySeparators(text.ToString()));
				}
				text = NewFolding.LevelTest(text, WebRootUrl, format.ReadingOrder, ClusterSizeCmd);

				if (format.Indent != 0)
				{
					// Each indent level counts as three default-font space widths times 0.743;
					// level 2 with a space width of 8 gives 2*3*8*0.743 = 35.664. Whether
					// SegmentMatch then scales it depends on CellIndentationRendering, and other
					// settings leave it unscaled.
					indent = format.Indent * 3 * ExcelMetrics.GetFont0SpaceWidth(Overview) * 0.743;
					switch (Overview.CellIndentationRendering)
					{
						case TCellIndentationRendering.ScaleIndentationWithPrintScale:
							indent *= SegmentMatch;
							break;

						case TCellIndentationRendering.DontScaleIndentationWithPrintScaleExceptWhenPrintHeadings:
							if (Overview.PrintHeadings) indent *= SegmentMatch;
							break;
					}
				}
			}

			// Row headings for rows whose height is not automatic are drawn bold in navy.
			if (col == 0 && row > 0 & !Overview.GetAutoRowHeight(row))
			{
				font.Style |= TFlxFontStyles.Bold;
				fontColor = Colors.Navy;
			}

			// Headings are centred: row 0 takes column labels from UseNLog, column 0 takes row
			// numbers, and cell 0,0 keeps empty text.
			if (col == 0 || row == 0)
			{
				hJustify = DockFrame.Overrides;
				if (row == 0 && col != 0)
					text = UseNLog(col);
				else if (row != 0)
					text = SetItemsSource(row);
			}

			// Here the cell draws nothing of its own. Instead, the left neighbour (unless spanMode
			// is BaseMockUriSsl) and the right neighbour (unless spanMode is the default) are
			// rendered in a rectangle computed by WhenPaused.
			if (MoveToRVA(row, col))
			{
				if (spanMode != OAuthPrincipal.BaseMockUriSsl)
				{
					// Steps back from the cell's own list position, skipping cells where MoveToRVA
					// holds; a result of 0 means no earlier cell was found.
					int index = ItemIndex.ColToIndex(row, col) - 1;
					while (index > 0 && MoveToRVA(row, ItemIndex.ColFromIndex(row, index))) index--;
					if (index > 0)
					{
						int leftCol = ItemIndex.ColFromIndex(row, index);
						if (HiWord(row, leftCol))
						{
							double left, right;
							WhenPaused(col, ref cellRect, leftCol, out left, out right);
							AssertMany(leftCol, row, tagRow, tagCol, TUIRectangle.FromLTRB(left, cellRect.Top, right, cellRect.Bottom), clipRect, spanCells, draw, stopOnMerged, spanMode, tagMode);
						}
					}
				}

				if (spanMode != default(OAuthPrincipal))
				{
					// Walks forward from the cell's own position, skipping cells where MoveToRVA
					// holds and staying within ColCountInRow.
					int index = ItemIndex.ColToIndex(row, col);
					while (index > 0 && index <= ItemIndex.ColCountInRow(row) && MoveToRVA(row, ItemIndex.ColFromIndex(row, index))) index++;
					if (index > 0 && index <= ItemIndex.ColCountInRow(row))
					{
						int rightCol = ItemIndex.ColFromIndex(row, index);
						if (SyncDownBase(row, rightCol))
						{
							double left, right;
							WhenPaused(col, ref cellRect, rightCol, out left, out right);
							AssertMany(rightCol, row, tagRow, tagCol, TUIRectangle.FromLTRB(left, cellRect.Top, right, cellRect.Bottom), clipRect, spanCells, draw, stopOnMerged, spanMode, tagMode);
						}
					}
				}
				return;
			}

			// An icon occupies the left iconWidth of the cell, so the text rectangle starts after
			// it.
			textRect = iconWidth > 0 ? new TUIRectangle(cellRect.Left + iconWidth, cellRect.Top, cellRect.Width - iconWidth, cellRect.Height) : cellRect;

			// The begin and end tag calls use the same condition, so they always pair up for the
			// default tagMode.
			if (draw && tagMode == default(FormatChunk)) EntryGoto.TagCellBegin(tagCol, tagRow);

			if (!hideValues)
			{
				TTextAndUnicodeInfo textInfo = new TTextAndUnicodeInfo(text, readingOrder);
				MinusOperator(ItemIndex, EntryGoto, MinDateTime, SegmentMatch, WebRootUrl, this, col, row, ref textRect, ref clipRect, spanCells, draw, stopOnMerged, cellMargin, wrap, isGeneralAlign, hAlign, vAlign, rotation, vertical, font, ref fontColor, ref fontStyle, ref hJustify, vJustify, indent, textInfo, isMerged, isText, numberValue, adaptativeFormats, shrinkToFit, TheArguments);
			}

			if (draw && tagMode == default(FormatChunk)) EntryGoto.TagContentEnd();
		}

		/// <summary>
		/// Gives the horizontal extent of otherCol relative to a rectangle placed at col. For a
		/// right neighbour, col 2 and otherCol 4 put left at Left plus the widths from col up to
		/// otherCol and right one column further. With TheArguments set, the same widths are
		/// subtracted from cellRect.Right instead.
		/// </summary>
		private void WhenPaused(int col, ref TUIRectangle cellRect, int otherCol, out double left, out double right)
		{
			if (TheArguments)
			{
				left = cellRect.Right - GetSourceRange(col, otherCol + 1);
				right = cellRect.Right - GetSourceRange(col, otherCol);
				return;
			}
			left = cellRect.Left + GetSourceRange(col, otherCol);
			right = cellRect.Left + GetSourceRange(col, otherCol + 1);
		}

		/// <summary>
		/// Mirrors a position only when TheArguments is set; position 30 in a width of 200 becomes
		/// 170.
		/// </summary>
		private double ClearServers(double position, double totalWidth)
		{
			if (!TheArguments) return position;
			return totalWidth - position;
		}

		/// <summary>
		/// Paints the data bar first and then the icon; either one can set hideValues. Icons are
		/// skipped for rotated cells, and a null conditionalFormat leaves width 0 with values
		/// shown.
		/// </summary>
		private void BaseDirTest(ExcelFile workbook, TFlxFormat format, TDrawingConditionalFormat conditionalFormat, TFlxFont font, TUIRectangle cellRect, double cellMargin, out double iconWidth, out bool hideValues)
		{
			iconWidth = 0;
			hideValues = false;
			if (conditionalFormat == null) return;

			if (conditionalFormat.DataBar.HasDataBar)
			{
				if (!hideValues) hideValues = conditionalFormat.DataBar.HideValues;
				RunWithTimeout(conditionalFormat, cellRect);
			}

			if (conditionalFormat.IconSet.HasIcon && format.Rotation == 0)
			{
				if (!hideValues) hideValues = conditionalFormat.IconSet.HideValues;
				PerformClone(format, conditionalFormat, font, cellRect, out iconWidth);
			}
		}

		/// <summary>
		/// DataBar.Rectangle is given in fractions of the cell's inner area, which is the cell
		/// minus a margin on each side. A cell width of 100, margin 2 and fraction 0.5 gives a bar
		/// 48 wide.
		/// </summary>
		private void RunWithTimeout(TDrawingConditionalFormat conditionalFormat, TUIRectangle cellRect)
		{
			double margin = Overview.CellMarginFactor * SegmentMatch;
			TUIRectangle barRect = conditionalFormat.DataBar.Rectangle;
			double width = (cellRect.Width - margin * 2) * barRect.Width;
			if (width < 0) return;
			// A zero-width bar is still drawn for its axis, but with no axis colour there is
			// nothing left to paint.
			if (conditionalFormat.DataBar.AxisColor.IsEmpty && width == 0) return;

			double height = (cellRect.Height - margin * 2) * barRect.Height;
			if (height <= 0) return;

			TUIRectangle rect = new TUIRectangle(cellRect.Left + margin + (cellRect.Width - margin * 2) * barRect.Left, cellRect.Top + margin + (cellRect.Height - margin * 2) * barRect.Top, width, height);
			// Clipping to the cell keeps both the bar and the axis inside it.
			EntryGoto.SetClipReplace(cellRect);

			if (width > 0)
			{
				// The pen or brush can be null for an empty colour, and the pen also when
				// TestModel is set; these nulls are passed straight to DrawAndFillRectangle.
				using (TUIPen pen = ProcessConnect(conditionalFormat.DataBar.BorderColor))
				{
					using (TUIBrush brush = ParseVersion(rect, conditionalFormat.DataBar.FillColor, conditionalFormat.DataBar.IsGradient, conditionalFormat.DataBar.IsRightToLeft))
					{
						EntryGoto.DrawAndFillRectangle(pen, brush, rect.Left, rect.Top, rect.Width, rect.Height);
					}
				}
			}

			if (!conditionalFormat.DataBar.AxisColor.IsEmpty)
			{
				using (TUIPen axisPen = TUIPen.Create(conditionalFormat.DataBar.AxisColor, 0.75 * SegmentMatch))
				{
					axisPen.DashStyle = TUIDashStyle.Dash;
					// The axis uses the bar's own fractional rectangle, sitting on its right edge
					// for right-to-left bars and on its left edge otherwise.
					double axisPos = conditionalFormat.DataBar.IsRightToLeft ? conditionalFormat.DataBar.Rectangle.Right : conditionalFormat.DataBar.Rectangle.Left;
					double x = cellRect.Left + margin + (cellRect.Width - 2 * margin) * axisPos;
					EntryGoto.DrawLine(axisPen, x, cellRect.Top, x, cellRect.Bottom);
				}
			}
		}

		private TUIPen ProcessConnect(TUIColor color)
		{
			// The border pen is half a unit of SegmentMatch wide.
			if (color.IsEmpty || TestModel) return null;
			return TUIPen.Create(color, 0.5 * SegmentMatch);
		}

		private TUIBrush ParseVersion(TUIRectangle rect, TUIColor color, bool isGradient, bool rightToLeft)
		{
			if (color.IsEmpty) return null;
			// Gradients run between the colour and white, with the two ends swapped when
			// rightToLeft is set.
			if (isGradient)
			{
				if (rightToLeft)
					return TUILinearGradientBrush.Create(rect, TUIColor.FromArgb(255, 255, 255), color, 0, false);
				return TUILinearGradientBrush.Create(rect, color, TUIColor.FromArgb(255, 255, 255), 0, false);
			}
			return TUISolidBrush.Create(color);
		}

		private void PerformClone(TFlxFormat format, TDrawingConditionalFormat conditionalFormat, TFlxFont font, TUIRectangle cellRect, out double iconWidth)
		{
			TUIFont uiFont = MinDateTime.GetPageDetails(font, SegmentMatch);
			double margin = Overview.CellMarginFactor * SegmentMatch * 1.5;
			// The icon is a square whose side is the height of TTextAndUnicodeInfo.Mg in the cell
			// font minus two margins. With a height of 15 and a margin of 1.5, the side is 12 and
			// iconWidth is 15.
			double iconSize = EntryGoto.MeasureString(TTextAndUnicodeInfo.Mg, uiFont, null).Height - 2 * margin;
			double top = cellRect.Top + margin;
			double left = cellRect.Left + margin;
			// Vertical placement follows the cell's alignment, with justify and distributed placed
			// like bottom; left stays fixed at the left margin.
			switch (format.VAlignment)
			{
				case TVFlxAlignment.center:
					top = (cellRect.Top + cellRect.Bottom - iconSize) / 2;
					break;

				case TVFlxAlignment.bottom:
				case TVFlxAlignment.justify:
				case TVFlxAlignment.distributed:
					top = cellRect.Bottom - iconSize - margin;
					break;

				case TVFlxAlignment.top:
					break;
			}

			EntryGoto.SetClipReplace(cellRect);
			new CaseStatement(EntryGoto, SegmentMatch).IgnoreProperty(new TUIRectangle(left, top, iconSize, iconSize), conditionalFormat.IconSet.Icon.IconSet, conditionalFormat.IconSet.Icon.IconNumber);
			iconWidth = iconSize + 2 * margin;
		}

		/// <summary>
		/// Picks the default justification for general alignment from the value type. Booleans and
		/// errors centre, text goes left unless it reads right to left, and numbers and other types
		/// go right, using the same DockFrame values ResolveTypeId uses. numberValue is filled only
		/// for empty, "@" or General formats; otherwise it stays 0, which makes ThenHasOne fall
		/// back to hashes.
		/// </summary>
		public static void RotateRight([Alias("TCellValue")] object value, TFlxFormat format, ref bool isText, ref double numberValue, ref DockFrame hJustify)
		{
			TCellType cellType = TExcelTypes.ObjectToCellType(value);
			switch (cellType)
			{
				case TCellType.Bool:
				case TCellType.Error:
					hJustify = DockFrame.Overrides;
					return;

				case TCellType.String:
				case TCellType.Unknown:
					string text;
					if (value is TRichString richText)
						text = (string)richText;
					else
						text = value as string;

					if (text != null && TTextAndUnicodeInfo.IsTextRightToLeft(text, true))
						hJustify = DockFrame.VboxOutputSpin;
					else
						hJustify = DockFrame.Files;
					isText = true;
					return;

				case TCellType.Number:
					if (format.Format == null || format.Format.Length == 0 || format.Format == "@" || string.Equals(format.Format, "general", StringComparison.OrdinalIgnoreCase))
					{
						numberValue = Convert.ToDouble(value, CultureInfo.CurrentCulture);
					}
					hJustify = DockFrame.VboxOutputSpin;
					return;

				default:
					hJustify = DockFrame.VboxOutputSpin;
					return;
			}
		}

		/// <summary>
		/// Justify and distributed act like top only for unrotated text; otherwise vJustify keeps
		/// the value the caller passed.
		/// </summary>
		internal static void UnRead(TVFlxAlignment vAlign, double rotation, ref Directive vJustify)
		{
			switch (vAlign)
			{
				case TVFlxAlignment.justify:
				case TVFlxAlignment.distributed:
					if (rotation == 0) vJustify = Directive.People;
					break;

				case TVFlxAlignment.top:
					vJustify = Directive.People;
					break;

				case TVFlxAlignment.center:
					vJustify = Directive.Mechanism;
					break;

				case TVFlxAlignment.bottom:
					vJustify = Directive.SetMethod;
					break;
			}
		}

		/// <summary>
		/// General alignment only sets isGeneralAlign and keeps the type-based hJustify from
		/// RotateRight.
		/// </summary>
		internal static void ResolveTypeId(THFlxAlignment hAlign, ref DockFrame hJustify, out bool isGeneralAlign)
		{
			isGeneralAlign = false;
			switch (hAlign)
			{
				case THFlxAlignment.left:
					hJustify = DockFrame.Files;
					break;

				case THFlxAlignment.center:
				case THFlxAlignment.center_across_selection:
					hJustify = DockFrame.Overrides;
					break;

				case THFlxAlignment.right:
					hJustify = DockFrame.VboxOutputSpin;
					break;

				case THFlxAlignment.general:
					isGeneralAlign = true;
					break;
			}
		}

		/// <summary>
		/// Fills the width with '#' characters: a width of 100 with a hash width of 7 gives 14 of
		/// them, and a zero hash width falls back to 15.
		/// </summary>
		private static UsingNamespace ShowUsage(IFlxGraphics canvas, UdtSym fontCache, double scale, TUIFont font, double width)
		{
			TTextAndUnicodeInfo hashInfo = new TTextAndUnicodeInfo((TRichString)"#", TFlxReadingOrder.Context);
			double extra;
			TUISize hashSize = ColorJob.IsCandidate(canvas, fontCache, scale, font, hashInfo, out extra);
			int hashCount = hashSize.Width == 0 ? 15 : (int)(width / hashSize.Width);
			if (hashCount < 0) hashCount = 0;
			return new UsingNamespace(new TTextAndUnicodeInfo(new TRichString(new string('#', hashCount)), TFlxReadingOrder.Context), false, hashSize.Width * hashCount, hashSize.Height, null);
		}

		/// <summary>
		/// Binary-searches digit counts 1 to 16 (formats G1 to G16) for the longest rendering of
		/// value that fits in width minus both margins; the first try is mid 7, giving G8. A zero
		/// value, or one that does not fit even with one digit, becomes hashes.
		/// </summary>
		public static UsingNamespace ThenHasOne(IFlxGraphics canvas, UdtSym fontCache, double scale, TUIFont font, double value, double width, double cellMargin)
		{
			if (value == 0) return ShowUsage(canvas, fontCache, scale, font, width);

			TUISize bestSize = new TUISize(0, 0);
			TTextAndUnicodeInfo bestText = null;
			int high = 15;
			int low = 0;
			while (low <= high)
			{
				int mid = (high + low) / 2;
				TTextAndUnicodeInfo candidate = new TTextAndUnicodeInfo(new TRichString(value.ToString("G" + (mid + 1).ToString(CultureInfo.CurrentCulture), CultureInfo.CurrentCulture)), TFlxReadingOrder.Context);
				double extra;
				TUISize size = ColorJob.IsCandidate(canvas, fontCache, scale, font, candidate, out extra);
				if (size.Width > width - 2 * cellMargin)
				{
					high = mid - 1;
				}
				else
				{
					bestText = candidate;
					bestSize = size;
					low = mid + 1;
				}
			}

			if (bestText != null) return new UsingNamespace(bestText, false, bestSize.Width, bestSize.Height, null);
			return ShowUsage(canvas, fontCache, scale, font, width);
		}

		internal static void MinusOperator(ExcelFile workbook, IFlxGraphics canvas, UdtSym fontCache, double scale, bool extraOption, SetHandler handler, int col, int row, ref TUIRectangle cellRect, ref TUIRectangle clipRect, SetRemove spanCells, bool draw, bool stopOnMerged, double cellMargin, bool wrap, bool isGeneralAlign, THFlxAlignment hAlign, TVFlxAlignment vAlign, double rotation, bool vertical, TFlxFont font, ref TUIColor fontColor, ref SQLite3 fontStyle, ref DockFrame hJustify, Directive vJustify, double indent, TTextAndUnicodeInfo text, bool isMerged, bool isText, double numberValue, TAdaptativeFormats adaptativeFormats, bool shrinkToFit, bool rightToLeft)
		{
			// The UI font size is the fontStyle's RpAssociations multiplied by scale.
			TUIFont uiFont = fontCache.GetPageDetails(font, fontStyle.RpAssociations * scale);
			TUITextDecoration decoration = ExcelFont.ConvertTextDecoration(font);
			double sinAngle = Math.Sin(rotation * Math.PI / 180);
			double cosAngle = Math.Cos(rotation * Math.PI / 180);
			TUISize textSize;
			EnumerableShim lines;
			Publicize lineInfo;
			// Adaptative formats take part in measuring only when drawing.
			TAdaptativeFormats formats = draw ? adaptativeFormats : null;
			double shrinkFactor = 1;
			TUIRectangle indentedRect = new TUIRectangle(cellRect.Left + indent, cellRect.Top, cellRect.Width - indent, cellRect.Height);
			NewFolding.TryHandleChar(canvas, fontCache, scale, indentedRect, cellMargin, wrap, rotation, vertical, text, uiFont, formats, out textSize, out lines, out lineInfo);
			// When measuring produces no lines, nothing is positioned or drawn.
			if (lines.Count <= 0) return;

			// Only single-line results are adjusted; wrapped text keeps its measured size.
			if (lines.Count == 1)
			{
				if (shrinkToFit || !isText)
				{
					double available = cellRect.Width;
					if (rotation != 0)
					{
						// For rotated text, the room along the baseline is height/|sin| minus
						// Instance*cos/|sin|. At 45° with height 100 and Instance 10, that is
						// about 141.4 - 10 = 131.4.
						available = cellRect.Height / Math.Abs(sinAngle) - lines[0].Instance * cosAngle / Math.Abs(sinAngle);
					}

					// Overflowing text is scaled down when shrinking is allowed: 120 wide with 100
					// of room and margin 2 gives a factor of 96/120 = 0.8. A number that may not
					// shrink is replaced by fewer digits or by hashes, and plain text is left to
					// spill.
					if (lines[0].TabPage2 > available - 2 * cellMargin)
					{
						if (shrinkToFit)
						{
							if (lines[0].TabPage2 > 0) shrinkFactor = (available - 2 * cellMargin) / lines[0].TabPage2;
							if (shrinkFactor > 1) shrinkFactor = 1;
							lines[0].TabPage2 *= shrinkFactor;
							lines[0].Instance *= shrinkFactor;
							textSize.Width *= shrinkFactor;
							textSize.Height *= shrinkFactor;
						}
						else
						{
							lines[0] = ThenHasOne(canvas, fontCache, scale, uiFont, numberValue, available, cellMargin);
						}
					}
				}
			}

			double[] xPositions, yPositions;
			TUIRectangle textRect = NewFolding.RequestPurge(out xPositions, out yPositions, text, vJustify, ref hJustify, indent, rotation, cellRect, cellMargin, textSize, isGeneralAlign, vertical, sinAngle, cosAngle, lines, workbook.Linespacing, vAlign, rightToLeft);
			// With stopOnMerged set, wrapped, merged or shrunk text returns here, after layout but
			// before spanning and drawing.
			if ((wrap || isMerged || shrinkToFit) && stopOnMerged) return;

			TUIRectangle marginRect = new TUIRectangle(cellRect.Left + cellMargin, cellRect.Top, cellRect.Width - 2 * cellMargin, cellRect.Height);
			// Only unwrapped, unmerged and unshrunk text may extend into neighbouring columns.
			if (!wrap && !isMerged && col >= 0 && !shrinkToFit)
			{
				handler.TestInnerEnum(col, row, spanCells, hJustify, ref marginRect, ref textRect);
			}

			if (draw && text.Length > 0)
			{
				NewFolding.TrickyCast6(workbook, canvas, fontCache, scale, extraOption, cellRect, clipRect, marginRect, textRect, cellMargin, hAlign, vAlign, rotation, fontColor, fontStyle, textSize, lines, uiFont, decoration, lineInfo, xPositions, yPositions, shrinkFactor);
			}
		}

		/// <summary>
		/// Grows cellRect column by column while textRect still sticks out past the growing side.
		/// Growth toward higher columns is skipped for VboxOutputSpin text (Files under
		/// TheArguments), and toward lower columns for Files text (VboxOutputSpin under
		/// TheArguments), so centred text can grow both ways. Each absorbed column adds its width
		/// and nulls a spanCells entry, and growth stops at a BadRequest cell, at a cell where
		/// MoveToRVA fails, or at the column bounds.
		/// </summary>
		public void TestInnerEnum(int col, int row, SetRemove spanCells, DockFrame hJustify, ref TUIRectangle cellRect, ref TUIRectangle textRect)
		{
			int spanCol = col + 1;
			DockFrame blockedForward = TheArguments ? DockFrame.Files : DockFrame.VboxOutputSpin;
			if (hJustify != blockedForward && HiWord(row, col))
			{
				// Higher columns are tested against the right edge, or against the left edge when
				// TheArguments is set.
				for (; GetModuleKind(ref textRect, ref cellRect, TheArguments) && spanCol < BodyExpression.Length + OffTarget && spanCol >= OffTarget && spanCol <= FlxConsts.Max_Columns + 1 && MoveToRVA(row, spanCol); spanCol++)
				{
					if (BadRequest(row, spanCol)) break;
					double colWidth = ForceAbort(spanCol);
					cellRect.Width += colWidth;
					if (TheArguments) cellRect.X -= colWidth;
					if (spanCells != null) spanCells[EndArgSym.RemoveEffect(row, spanCol - 1)] = null;
				}
			}

			spanCol = col - 1;
			DockFrame blockedBackward = TheArguments ? DockFrame.VboxOutputSpin : DockFrame.Files;
			if (hJustify != blockedBackward && SyncDownBase(row, col))
			{
				for (; GetModuleKind(ref textRect, ref cellRect, !TheArguments) && spanCol < BodyExpression.Length + OffTarget && spanCol >= OffTarget && spanCol <= FlxConsts.Max_Columns + 1 && MoveToRVA(row, spanCol); spanCol--)
				{
					if (BadRequest(row, spanCol)) break;
					double colWidth = ForceAbort(spanCol);
					cellRect.Width += colWidth;
					if (!TheArguments) cellRect.X -= colWidth;
					if (spanCells != null) spanCells[EndArgSym.RemoveEffect(row, spanCol)] = null;
				}
			}
		}

		private bool GetModuleKind(ref TUIRectangle textRect, ref TUIRectangle cellRect, bool toLeft)
		{
			// True while the text still passes the chosen side of the cell.
			if (toLeft) return textRect.Left < cellRect.Left;
			return textRect.Right > cellRect.Right;
		}

		/// <summary>
		/// Looks up the row page and the column page with percent fixed at 100, discarding the
		/// extra output.
		/// </summary>
		protected void SetAutoIndexId(int row, int col, out int rowPage, out int colPage, TXlsCellRange range, TUIRectangle rect, PageRange pages)
		{
			int extra;
			Test0x0x0(row, out rowPage, range, rect, pages, 100, out extra);
			OddPow(col, out colPage, range, rect, pages, 100, out extra);
		}

		private void AllProperties(int row, out int rowPage, TXlsCellRange range, TUIRectangle rect, PageRange pages)
		{
			int extra;
			Test0x0x0(row, out rowPage, range, rect, pages, 100, out extra);
		}

		private void ToBoolean(int col, out int colPage, TXlsCellRange range, TUIRectangle rect, PageRange pages)
		{
			int extra;
			OddPow(col, out colPage, range, rect, pages, 100, out extra);
		}

		private void Test0x0x0(int row, out int rowPage, TXlsCellRange range, TUIRectangle rect, PageRange pages, int percent, out int extra)
		{
			// Passes the row range, the rectangle's vertical extent, pages.FleurCursor and
			// pages.IncludeModule(row) to FromHsv.
			FromHsv(row, out rowPage, range.Top, range.Bottom, range.Bottom, rect.Top, rect.Height, rect.Bottom, pages.FleurCursor, pages.IncludeModule(row), percent, out extra, true);
		}

		#endregion
	}
}
