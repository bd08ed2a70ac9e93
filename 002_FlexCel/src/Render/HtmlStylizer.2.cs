/*
 * Lays out and draws one worksheet cell. FindIdMember moves merged-range cells to their top-left
 * anchor, reads the value and format, and turns them into formatted text, alignment, rotation,
 * font and indent; ReadBsonType then splits the text into lines, fits single-line non-string or
 * shrink-to-fit text, computes its bounds, lets it widen over neighbouring columns through
 * TestMapGuid and draws it. Data bars and icons from conditional formats are painted before the
 * text, and an icon pushes the text right. When FpSave is set, horizontal positions are measured
 * from the right edge. Numbers too wide for the cell are cut to fewer significant digits by a
 * binary search, or replaced by a row of '#'.
 */
using System;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;
using System.Globalization;
using FlexCel.Core;

#pragma warning disable 169, 1591


#region RENDERING
namespace FlexCel.Render
{
    internal partial class HtmlStylizer
		: ErrorModel
	{
        /// <summary>
        /// Header text is the row number as passed, formatted with the current culture; row 12
        /// gives "12".
        /// </summary>
        private TRichString GetRowHeader(int row)
        {
            return new TRichString(row.ToString(CultureInfo.CurrentCulture), Combinator.SetItemsSource<TRTFRun>(), AlphaBlending);
        }

        /// <summary>
        /// Measures text with this instance's AssetLinks as canvas, TState as font cache and
        /// Confidential as zoom, the same arguments ReadBsonType receives from FindIdMember.
        /// </summary>
        private TUISize OtherMethod(TUIFont font, TTextAndUnicodeInfo text, out double ascent)
        {
            return AddressDetails.StartNewNode(AssetLinks, TState, Confidential, font, text, out ascent);
        }

		/// <summary>
		/// Draws a cell.
		/// </summary>
		private void FindIdMember(int col, int row, int tagCol, int tagRow, TUIRectangle cellBounds, TUIRectangle clipBounds, SharedSteps spannedCells,
			bool draw, bool measureOnly, CSharp542 spillMode, LeafShort tagMode)
		{
			// Margin in drawing units, scaled by Confidential/100; factor 2, InstanceExpr 1 and
			// Confidential 150 give 3.
			double realScale = ManagedType.CellMarginFactor * InstanceExpr * Confidential/100;
			// These defaults are what header cells (row or column 0) render with; the block under
			// row > 0 and col > 0 overwrites them from the cell's own format.
			bool willWrap = false;
			bool vertical = false;
			bool generalAlign = false;
			THFlxAlignment horizontalAlignement = THFlxAlignment.general;
			TVFlxAlignment vAlignment = TVFlxAlignment.bottom;
			double MaxRotation = 0;
			bool shrinkToFit = false;
			double textSpaceReduction = 0;
			TUIColor fColor = Colors.Black;
			TFlxFont cFont = AlphaBlending.GetDefaultFont;
		
			ConfigOption fStyle = new ConfigOption(TFlxFontStyles.None);
			Analytics cfRTAllign = Analytics.TypeForwarders;
			Panorama cfVertAlign = Panorama.OmitDebugInfo;
			bool cellIsString = false;
			double number = 0;
		
			double indent = 0;

			bool hideCfText = false;

			TRichString cellText = new TRichString();
			TFlxReadingOrder readingOrder = TFlxReadingOrder.Context;				

			// Returns before anything is measured, drawn or tagged when AlphaBlending is null.
			if (AlphaBlending == null) return;

			TAdaptativeFormats adaptativeFormat = null;
       
			bool empty = false;
		
			// Only real cells, with both indexes positive, read a value and format; row 0 and
			// column 0 are headers handled further down.
			if (row > 0 & col > 0)
			{
				// The range the cell expands to is used below to size the rectangle and find its
				// top-left anchor.
				TXlsCellRange expanded = Exactly(row, col, out empty);
		
				// An empty cell adds nothing to a measurement, so it is left at once.
				if (empty && measureOnly)
					return;

				// Columns col up to Right - 1 of this row get a null entry in spannedCells, keyed
				// by PartitionKind.RaiseCompleted(row, i).
				if (!empty && expanded.Right > col && spannedCells != null)
				{
					for(int i = col; i < expanded.Right; i++)
						spannedCells[PartitionKind.RaiseCompleted(row, i)] = null;
				}

				// In right-to-left layout the merged width is measured the same way, but X moves
				// left by the columns after col up to the right edge, because the sheet is laid out
				// from the right.
				if (FpSave)
				{
					// For a range over columns 3..5 reached from column 3, width becomes
					// VisitRepeat(3, 6) and X moves left by VisitRepeat(4, 6), the span of columns
					// 4 and 5.
					if (expanded.Left != expanded.Right) cellBounds.Width = VisitRepeat(expanded.Left, expanded.Right + 1);
					if (col < expanded.Right) cellBounds.X -= VisitRepeat(col + 1, expanded.Right + 1);
				}
				else
				{
					// X moves back over the columns from Left up to col, so Left 2 and col 4
					// subtract VisitRepeat(2, 4), and the rectangle starts at the range's left
					// edge.
					if (col > expanded.Left)
						cellBounds.X -= VisitRepeat(expanded.Left, col);

					if (expanded.Left != expanded.Right) cellBounds.Width = VisitRepeat(expanded.Left, expanded.Right + 1);
				}

				// Rows are handled the same way: Y moves up to the range top and the height covers
				// Top through Bottom.
				if (row > expanded.Top) cellBounds.Y -= PageDown(expanded.Top, row);
				
				
				if (expanded.Top != expanded.Bottom) cellBounds.Height = PageDown(expanded.Top, expanded.Bottom + 1);
				
				// A cell inside a range but not at its corner is rendered as the corner cell, with
				// bounds already moved there.
				if (col > expanded.Left || row > expanded.Top)
				{
					FindIdMember(expanded.Left, expanded.Top, tagCol, tagRow, cellBounds, clipBounds, spannedCells, draw, measureOnly, spillMode, tagMode);
					return;
				}

				// Formulas are replaced below by their text or by their result converted through
				// TExcelTypes.NoHeadersTest.
				object cellValue = DeserializeXml(row, col);

				TFormula cellFormula = cellValue as TFormula;
				if (cellFormula != null)
				{
					if (ObjectToID)
						cellValue = cellFormula.Text;
					else
						cellValue = TExcelTypes.NoHeadersTest(cellFormula.Result);
				}
				
				TDrawingConditionalFormat conditionalFormat;
				// The out parameter carries any conditional formatting, which CurrentType uses for
				// data bars and icons.
				TFlxFormat cellFormat = CreateAndMap(row, col, empty, draw, out conditionalFormat);
				readingOrder = cellFormat.ReadingOrder;

				// Sets the type-based alignment and, for numbers in a general-like format, the raw
				// number later used by DateHeader.
				Sentiment(cellValue, cellFormat, ref cellIsString, ref number, ref cfRTAllign);

				willWrap = cellFormat.WillWrap;
				
				// Non-string values keep wrapping only when EffectsManager.TransformFor reports
				// '\n' for the number format.
				if (!cellIsString && willWrap && !EffectsManager.TransformFor(cellFormat.Format, '\n'))
					willWrap = false;
				
				fColor = cellFormat.Font.Color.ToColor(ManagedType, Colors.Black);

				// A clone, so changes made to cFont while drawing stay off the format's own font.
				cFont = (TFlxFont)cellFormat.Font.Clone();

				// Conditional graphics are painted only when drawing with NumSizes false; they may
				// hide the text and set the text shift.
				if (draw && !NumSizes)
				{					
					CurrentType(ManagedType, cellFormat, conditionalFormat, cFont, cellBounds, realScale, out textSpaceReduction, out hideCfText);
				}

				fStyle = new ConfigOption(cellFormat.Font.Style);

				// The returned rotation is in degrees, as ReadBsonType converts it with PI/180;
				// FpSave is passed through.
				MaxRotation = RemoveSegment(cellFormat.Rotation, out vertical, FpSave);
				// Shrink-to-fit is ignored for cells that wrap.
				shrinkToFit = cellFormat.ShrinkToFit && !cellFormat.WillWrap;
				horizontalAlignement = cellFormat.HAlignment;
				// An explicit left, center or right alignment overrides the type-based one;
				// general keeps it and sets generalAlign.
				KeptRecords(horizontalAlignement, ref cfRTAllign, out generalAlign);

				vAlignment = cellFormat.VAlignment;
				AsMapKeys(vAlignment, MaxRotation, ref cfVertAlign);
				
				// The number format may change fColor through ref and can return an adaptive
				// format.
				cellText = TFlxNumberFormat.FormatValue(cellValue, cellFormat.Format, ref fColor, AlphaBlending, out bool _, out bool _, out adaptativeFormat);
				
				if (adaptativeFormat != null && !adaptativeFormat.IsEmpty)
				{
					// Separators are applied to the plain string, and the result is rebuilt as a
					// new TRichString.
					cellText = new TRichString(adaptativeFormat.ApplySeparators(cellText.ToString()));
				}
				cellText = Output1.QueueTraffic(cellText, SensorType, cellFormat.ReadingOrder, AliasRole);

				if (cellFormat.Indent != 0)
				{
					// Indent level times three space widths of font 0, times 0.743; level 2 with
					// space width 5 gives 2 * 3 * 5 * 0.743 = 22.29, then scaled by Confidential
					// as the setting below picks.
					indent = cellFormat.Indent * 3 * ExcelMetrics.GetFont0SpaceWidth(ManagedType) * 0.743;
					switch(ManagedType.CellIndentationRendering)
					{
						case TCellIndentationRendering.DontScaleIndentationWithPrintScale:
							break;
		
						case TCellIndentationRendering.ScaleIndentationWithPrintScale:
							indent *= Confidential;
							break;
		
						case TCellIndentationRendering.DontScaleIndentationWithPrintScaleExceptWhenPrintHeadings:
							if (ManagedType.PrintHeadings)
								indent *= Confidential;
							break;
					}
				}
			}
			// Row headers of rows where GetAutoRowHeight is false are drawn bold and navy.
			if (col == 0 && row > 0 & !ManagedType.GetAutoRowHeight(row))
			{
				cFont.Style |= TFlxFontStyles.Bold;
				fColor = Colors.Navy;
			}
			// Headers are centered; a column header gets CommitChanges(col), a row header gets its
			// number, and the corner cell (0, 0) keeps empty text.
			if (col == 0 || row == 0)
			{			
				cfRTAllign = Analytics.Register;
				if (row == 0 && col != 0)
					cellText = CommitChanges(col);
				else if (row != 0)
					cellText = GetRowHeader(row);
			}

			// When AdjustForScale holds, this cell draws nothing of its own. The nearest columns
			// to the left and right where it does not hold are found, and if PassThruArray or
			// ParseDecimal accepts one, that cell is rendered at its own sheet position measured
			// from this cell.
			if (AdjustForScale(row, col))
			{

				if (spillMode != CSharp542.Application)
				{
					// Steps one stored column back from col and keeps walking left while
					// AdjustForScale still holds.
					int colIndex = AlphaBlending.ColToIndex(row, col) - 1;
					for(; colIndex > 0 && AdjustForScale(row, AlphaBlending.ColFromIndex(row, colIndex)); colIndex--);
				
					if (colIndex > 0)
					{
						int iniCol = AlphaBlending.ColFromIndex(row, colIndex);
						if (PassThruArray(row, iniCol))
						{
							double left;
							double right;
							// Places iniCol horizontally relative to this cell; the row's top and
							// bottom are kept.
							CreditCard(col, ref cellBounds, iniCol, out left, out right);
							FindIdMember(iniCol, row, tagCol, tagRow, TUIRectangle.FromLTRB(left, cellBounds.Top, right, cellBounds.Bottom), clipBounds, spannedCells, draw, measureOnly, spillMode, tagMode);
						}
					}
				}
				
				if (spillMode != default(CSharp542))
				{
					// The scan to the right starts at col itself and stops at ColCountInRow.
					int colIndex = AlphaBlending.ColToIndex(row, col);
					for(; colIndex > 0 && colIndex <= AlphaBlending.ColCountInRow(row) && AdjustForScale(row, AlphaBlending.ColFromIndex(row, colIndex)); colIndex++);
				
					if (colIndex > 0 && colIndex <= AlphaBlending.ColCountInRow(row))
					{
						int iniCol = AlphaBlending.ColFromIndex(row, colIndex);
						if (ParseDecimal(row, iniCol))
						{
							double left;
							double right;

							CreditCard(col, ref cellBounds, iniCol, out left, out right);
							FindIdMember(iniCol, row, tagCol, tagRow, TUIRectangle.FromLTRB(left, cellBounds.Top, right, cellBounds.Bottom), clipBounds, spannedCells, draw, measureOnly, spillMode, tagMode);
						}
					}
				}
				return;
			}

			// The text area loses the width taken by a conditional-format icon.
			TUIRectangle iBounds = textSpaceReduction > 0? new TUIRectangle(cellBounds.Left + textSpaceReduction, cellBounds.Top, cellBounds.Width - textSpaceReduction, cellBounds.Height) : cellBounds;

			// Content is bracketed by TagCellBegin and TagContentEnd only when drawing with the
			// default tagMode.
			if (draw && tagMode == default(LeafShort))
				AssetLinks.TagCellBegin(tagRow, tagCol);
			// When a data bar or icon set hides values, only those graphics remain in the cell.
			if (!hideCfText)
			{
				TTextAndUnicodeInfo sTalk = new TTextAndUnicodeInfo(cellText, readingOrder);
				ReadBsonType(AlphaBlending, AssetLinks, TState, Confidential, SensorType, this, col, row,
					ref iBounds, ref clipBounds, spannedCells, draw, measureOnly, realScale, willWrap, generalAlign, horizontalAlignement,
					vAlignment, MaxRotation, vertical, cFont, ref fColor, ref fStyle, ref cfRTAllign, cfVertAlign,
					indent, sTalk, empty, cellIsString, number, adaptativeFormat, shrinkToFit, FpSave);
			}
			if (draw && tagMode == default(LeafShort))
				AssetLinks.TagContentEnd();

		}

        /// <summary>
        /// In left-to-right layout baseCol 2 and targetCol 4 give left = bounds.Left +
        /// VisitRepeat(2, 4) and right = bounds.Left + VisitRepeat(2, 5); with FpSave both are
        /// measured back from bounds.Right.
        /// </summary>
        private void CreditCard(int baseCol, ref TUIRectangle bounds, int targetCol, out double left, out double right)
		{
			if (FpSave)
			{
				left = bounds.Right - VisitRepeat(baseCol, targetCol + 1);
				right = bounds.Right - VisitRepeat(baseCol, targetCol);
			}
			else
			{
				left = bounds.Left + VisitRepeat(baseCol, targetCol);
				right = bounds.Left + VisitRepeat(baseCol, targetCol + 1);
			}
		}

        /// <summary>
        /// Mirrors a position for right-to-left layout: 30 in a total width of 200 becomes 170.
        /// </summary>
        private double PopulateStream(double position, double totalWidth)
		{
			if (FpSave)
				return totalWidth - position;
			else
				return position;
		}

        /// <summary>
        /// Returns offset 0 and visible values without a conditional format. A data bar or icon set
        /// can request hidden values; icons are skipped for rotated text, and their width becomes
        /// textOffset.
        /// </summary>
        private void CurrentType(ExcelFile workbook, TFlxFormat format, TDrawingConditionalFormat specialFormat, TFlxFont cFont, TUIRectangle cellBounds, double realScale, out double textOffset, out bool hideValues)
		{
			textOffset = 0;
			hideValues = false;

			if (specialFormat == null) return;

			if (specialFormat.DataBar.HasDataBar)
			{
                if (!hideValues)
					hideValues = specialFormat.DataBar.HideValues;
				paintDataBar(specialFormat, cellBounds);

			}

			if (specialFormat.IconSet.HasIcon && format.Rotation == 0)
			{
				if (!hideValues)
					hideValues = specialFormat.IconSet.HideValues;

				paintIcon(format, specialFormat, cFont, cellBounds, out textOffset);
			}
		}

        /// <summary>
        /// DataBar.Rectangle holds fractions of the inner cell, which is the cell less borderInset
        /// on each side. An inner width of 100 and db.Width 0.4 give a 40-unit bar starting at
        /// inner left + 100 * db.Left. Nothing is drawn for a negative width, a zero width without
        /// an axis, or a height of zero or less.
        /// </summary>
        private void paintDataBar(TDrawingConditionalFormat cFormat, TUIRectangle cellBounds)
		{
			double borderInset = ManagedType.CellMarginFactor * Confidential;
			
			TUIRectangle db = cFormat.DataBar.Rectangle;
			double barWidth = (cellBounds.Width - borderInset * 2) * db.Width;
			if (barWidth < 0) return;
			if (cFormat.DataBar.AxisColor.IsEmpty && barWidth == 0) return;
			double barHeight = (cellBounds.Height - borderInset * 2) * db.Height;
			
			if (barHeight <= 0) return;

			TUIRectangle barRect = new TUIRectangle(cellBounds.Left + borderInset + (cellBounds.Width - borderInset * 2) * db.Left,
				cellBounds.Top + borderInset + (cellBounds.Height - borderInset * 2) * db.Top, barWidth, barHeight);
			
			// Clipping is replaced with the cell bounds, so the bar and axis stay inside the cell.
			AssetLinks.SetClipReplace(cellBounds);

			if (barWidth > 0)
			{
				using(TUIPen pen = getPen(cFormat.DataBar.BorderColor))
				using(TUIBrush brush = getBrush(barRect , cFormat.DataBar.FillColor, cFormat.DataBar.IsGradient, cFormat.DataBar.IsRightToLeft))
					AssetLinks.DrawAndFillRectangle(pen, brush, barRect.Left, barRect.Top, barRect.Width, barRect.Height);
			}
			// The axis is a dashed vertical line at Rectangle.Right for right-to-left bars and at
			// Left otherwise, mapped through the same inner-cell fractions.
			if (!cFormat.DataBar.AxisColor.IsEmpty)
			{
				using(TUIPen pen = TUIPen.Create(cFormat.DataBar.AxisColor, 0.75 * Confidential))
				{
					pen.DashStyle = TUIDashStyle.Dash;
					double cR = cFormat.DataBar.IsRightToLeft? cFormat.DataBar.Rectangle.Right: cFormat.DataBar.Rectangle.Left;

					double cT = cellBounds.Left + borderInset + (cellBounds.Width - 2 * borderInset) * cR;
					AssetLinks.DrawLine(pen, cT, cellBounds.Top, cT, cellBounds.Bottom);
				}
			}

		}

        /// <summary>
        /// No pen for an empty color or when NumSizes is set; the width is 0.5 scaled by
        /// Confidential.
        /// </summary>
        private TUIPen getPen(TUIColor color)
		{
			if (color.IsEmpty || NumSizes) return null;

			return TUIPen.Create(color, 0.5 * Confidential);
		}

        /// <summary>
        /// A gradient at angle 0 runs between the color and white; right-to-left bars start with
        /// white, so their color lies on the right.
        /// </summary>
        private TUIBrush getBrush(TUIRectangle brushBounds, TUIColor color, bool isGradient, bool rightToLeft)
		{
			if (color.IsEmpty) return null;

			if (isGradient)
			{
				if (rightToLeft)
					return TUILinearGradientBrush.Create(brushBounds, TUIColor.FromArgb(255, 255, 255), color, 0, false);
				else
					return TUILinearGradientBrush.Create(brushBounds, color, TUIColor.FromArgb(255, 255, 255), 0, false);
			}
			else
			{
				return TUISolidBrush.Create(color);
			}
		}
		
        /// <summary>
        /// The icon is a square as tall as the font's "Mg" height less 1.5 margins on each side:
        /// margin 2 gives inset 3, and height 20 gives size 14 and textOffset 20. It sits at the
        /// top unless the vertical alignment centers it or puts it at the bottom.
        /// </summary>
        private void paintIcon(TFlxFormat format, TDrawingConditionalFormat specialFormat, TFlxFont cFont, TUIRectangle cellBounds, out double textOffset)
		{
			TUIFont font = TState.VisitNewLine(cFont, Confidential);

			double borderInset = ManagedType.CellMarginFactor * Confidential * 1.5;

			double iconSize = AssetLinks.MeasureString(TTextAndUnicodeInfo.Mg, font, null).Height - borderInset * 2;

			double top = cellBounds.Top + borderInset;
			double left = cellBounds.Left + borderInset;
		
			switch(format.VAlignment)
			{
				case TVFlxAlignment.center:
					top = (cellBounds.Top + cellBounds.Bottom - iconSize) / 2;
					break;

				case TVFlxAlignment.bottom:
				case TVFlxAlignment.justify:
				case TVFlxAlignment.distributed:
					top = cellBounds.Bottom - iconSize - borderInset;					
					break;
			}

			AssetLinks.SetClipReplace(cellBounds);

			new LeafBArray(AssetLinks, Confidential).FixUpOldFormat(new TUIRectangle(left, top, iconSize, iconSize), specialFormat.IconSet.Icon.IconSet, specialFormat.IconSet.Icon.IconNumber);
			textOffset = iconSize + borderInset * 2;
		}

		/// <summary>
		/// Alignment values follow KeptRecords' mapping: TypeForwarders left, Register center,
		/// CurveR right. Booleans and errors are centered, strings go left unless right-to-left
		/// text is detected, and numbers and other types go right. isString and number change only
		/// in the cases that set them.
		/// </summary>
		public static void Sentiment([Alias("TCellValue")] object value, TFlxFormat format, ref bool isString, ref double number, ref Analytics textAlign)
		{
			TCellType cellType = TExcelTypes.ObjectToCellType(value);
			switch (cellType)
			{
				case TCellType.Bool:
				case TCellType.Error:
					textAlign = Analytics.Register;
					break;

				case TCellType.String:
				case TCellType.Unknown:
					TRichString richText = value as TRichString;
					string text;
					if (richText != null)
						text = (string)richText;
					else
						text = value as string;

					if (text != null && TTextAndUnicodeInfo.IsTextRightToLeft(text, true))
						textAlign = Analytics.CurveR;
					else
						textAlign = Analytics.TypeForwarders;
					isString = true;
					break;

				case TCellType.Number:
					// Only an empty, "@" or General format stores the raw number; otherwise number
					// stays 0 as FindIdMember passes it, and DateHeader then fills with '#'.
					if (format.Format == null || format.Format.Length == 0 || format.Format == "@" || string.Equals(format.Format, "general", StringComparison.OrdinalIgnoreCase))
					{
						number = Convert.ToDouble(value, CultureInfo.CurrentCulture);
					}
					textAlign = Analytics.CurveR;
					break;

				default:
					textAlign = Analytics.CurveR;
					break;
			}
		}

		/// <summary>
		/// Justify and distributed become top only for unrotated text; rotated text keeps the
		/// incoming value, which is bottom by default in FindIdMember.
		/// </summary>
		internal static void AsMapKeys(TVFlxAlignment vAlignment, double rotation, ref Panorama vertAlign)
		{
			switch (vAlignment)
			{
				case TVFlxAlignment.top:
					vertAlign = Panorama.SkillConfig;
					break;

				case TVFlxAlignment.center:
					vertAlign = Panorama.BitwiseOr;
					break;

				case TVFlxAlignment.bottom:
					vertAlign = Panorama.OmitDebugInfo;
					break;

				case TVFlxAlignment.justify:
				case TVFlxAlignment.distributed:
					if (rotation == 0)
						vertAlign = Panorama.SkillConfig;
					break;
			}
		}

		/// <summary>
		/// General leaves textAlign as Sentiment set it and only flags isGeneral.
		/// </summary>
		internal static void KeptRecords(THFlxAlignment hAlignment, ref Analytics textAlign, out bool isGeneral)
		{
			isGeneral = false;
			switch (hAlignment)
			{
				case THFlxAlignment.left:
					textAlign = Analytics.TypeForwarders;
					break;

				case THFlxAlignment.center:
				case THFlxAlignment.center_across_selection:
					textAlign = Analytics.Register;
					break;

				case THFlxAlignment.right:
					textAlign = Analytics.CurveR;
					break;

				case THFlxAlignment.general:
					isGeneral = true;
					break;
			}
		}
		
        /// <summary>
        /// Fills availableWidth with '#': with width 50 and a '#' 7 wide, count is 7 and the width
        /// is 49. A zero char width gives 15 characters, and a negative count becomes 0.
        /// </summary>
        private static Service2 ReadSize(IFlxGraphics canvas, InsertsEntity fontCache, double zoom, TUIFont font, double availableWidth)
		{
			TTextAndUnicodeInfo tTester = new TTextAndUnicodeInfo(new TRichString("#"), TFlxReadingOrder.Context);
			double ascent;
			TUISize charSize = AddressDetails.StartNewNode(canvas, fontCache, zoom, font, tTester, out ascent);

			int count = charSize.Width == 0? 15: (int)(availableWidth / charSize.Width);
			if (count < 0) count = 0;

			return new Service2(new TTextAndUnicodeInfo(new TRichString(new string('#', count)), TFlxReadingOrder.Context), false, charSize.Width * count, charSize.Height, null);
		}


		/// <summary>
		/// Value 0 goes straight to the '#' fill. Otherwise a binary search over "G" precisions 1
		/// to 16 keeps the widest one that fits inside availableWidth less a margin on each side:
		/// the first try is test 7 ("G8"); a fit moves i to 8, and a miss moves proba to 6.
		/// </summary>
		public static Service2 DateHeader(IFlxGraphics canvas, InsertsEntity fontCache, double zoom, TUIFont font, 
			double value, double availableWidth, double margin)
		{

			if (value == 0)
				return ReadSize(canvas, fontCache, zoom, font, availableWidth);

			TUISize realSize = new TUISize(0,0);
			TTextAndUnicodeInfo goodSeed = null;

			int proba = 15;
			int i = 0;
			while (i <= proba)
			{
				int test = (proba + i)/2;
				TTextAndUnicodeInfo tSeed = new TTextAndUnicodeInfo(new TRichString(value.ToString("G" + (test + 1).ToString(CultureInfo.CurrentCulture), CultureInfo.CurrentCulture)), TFlxReadingOrder.Context);

				double ascent;
				TUISize textSize = AddressDetails.StartNewNode(canvas, fontCache, zoom, font, tSeed, out ascent);
				if (textSize.Width > availableWidth - (2 * margin))
				{
					proba = test - 1;
				}
				else
				{
					goodSeed = tSeed;
					realSize = textSize;
					i = test + 1;
				}

			}

			if (goodSeed != null)
				return new Service2(goodSeed, false, realSize.Width, realSize.Height, null);

			return ReadSize(canvas, fontCache, zoom, font, availableWidth);
		}


        /// <summary>
        /// Static, so any ErrorModel passed as model supplies the spill logic. The font size is
        /// fontStyle.Journal times zoom; Output1.ResolveType splits the text into lines,
        /// SerializeXNode computes bounds and line widths, and ParseRuntime draws.
        /// </summary>
        internal static void ReadBsonType(ExcelFile xls, IFlxGraphics canvas, InsertsEntity fontCache, double zoom, bool textOption, 
			ErrorModel model, int col, int row, 
			ref TUIRectangle cellRect, ref TUIRectangle clipRect, SharedSteps spannedCells,
			bool draw, bool measureOnly, double margin, 
			bool willWrap, bool generalAlign, THFlxAlignment hAlign, TVFlxAlignment vAlign, double rotation, bool vertical,
			TFlxFont font, ref TUIColor fontColor, ref ConfigOption fontStyle, ref Analytics textAlign, Panorama textVAlign, double indent, TTextAndUnicodeInfo text,
			bool emptyCell, bool isString, double number,
			TAdaptativeFormats adaptiveFormat, bool shrinkToFit, bool rightToLeft
		) 
		{
			TUIFont uiFont = fontCache.VisitNewLine(font, fontStyle.Journal * zoom);

			TUITextDecoration textDecoration = ExcelFont.ConvertTextDecoration(font);
			double sin = Math.Sin(rotation * Math.PI/180);
			double cos = Math.Cos(rotation * Math.PI/180);

			TUISize textSize;
			ErrorType lines;
			ScreenFunction totalHeight;

			// Adaptive formats take part only when drawing.
			TAdaptativeFormats adaptivePath = draw? adaptiveFormat: null;
			double ratio = 1;
			TUIRectangle indentedRect = new TUIRectangle(cellRect.Left + indent, cellRect.Top, cellRect.Width - indent, cellRect.Height);

			Output1.ResolveType(canvas, fontCache, zoom, indentedRect, margin, willWrap, rotation, vertical, text, uiFont, adaptivePath, out textSize, out lines, out totalHeight);	

			// Nothing to place or draw without lines.
			if (lines.Count <= 0) return ;
			// Only single-line text that is not a string, or that uses shrink-to-fit, is fitted;
			// other string text may overflow into neighbours instead.
			if (lines.Count == 1 && (shrinkToFit || !isString))
			{
				double availableWidth = cellRect.Width;

				// For rotated text the room is the slant across the cell height: at 45°, height 40
				// and SpecialName 10 it is 40 / 0.707 - 10 = 46.6.
				if (rotation != 0)
					availableWidth = cellRect.Height / Math.Abs(sin) - lines[0].SpecialName * cos / Math.Abs(sin);

				if (lines[0].PInvokeMethod > availableWidth - 2 * margin)
				{
					if (shrinkToFit)
					{
						if (lines[0].PInvokeMethod > 0) ratio = (availableWidth - 2 * margin) / lines[0].PInvokeMethod;
						if (ratio > 1) ratio = 1;

						lines[0].PInvokeMethod *= ratio;
						lines[0].SpecialName *= ratio;

						textSize.Width *= ratio;
						textSize.Height *= ratio;
					}
					else
					{
						// The line is replaced by fewer digits or a '#' fill.
						lines[0] = DateHeader(canvas, fontCache, zoom, uiFont, number, availableWidth, margin);
					}
				}
			}

			double[] lineWidths;
			double[] spaceSize;
			TUIRectangle totalBounds = Output1.SerializeXNode(out lineWidths, out spaceSize, text, textVAlign, ref textAlign, indent, rotation, cellRect, margin, textSize, generalAlign, vertical, sin, cos, lines, xls.Linespacing, vAlign, rightToLeft);		

			// While measuring, wrapped, empty or shrink-to-fit cells stop here; others still go
			// through TestMapGuid, so spannedCells is updated.
			if ((willWrap | emptyCell | shrinkToFit) & measureOnly) return;

			TUIRectangle contentRect = new TUIRectangle(cellRect.Left + margin, cellRect.Top, cellRect.Width - 2 * margin, cellRect.Height);
			if (!willWrap && !emptyCell && col >= 0 && !shrinkToFit)
				model.TestMapGuid(col, row, spannedCells, textAlign, ref contentRect, ref totalBounds);

			// Drawing happens only for non-empty text.
			if (draw && text.Length > 0)
				Output1.ParseRuntime(xls, canvas, fontCache, zoom, textOption, cellRect, clipRect, contentRect, totalBounds, margin, hAlign, vAlign, rotation, 
					fontColor, fontStyle, textSize, lines, uiFont, textDecoration, totalHeight, lineWidths, spaceSize, ratio);
		}

		/// <summary>
		/// Widens cellRect over neighbouring columns while textRect still sticks out on that side
		/// and AdjustForScale holds. It stops at ForController or at the column limits. Each step
		/// adds the column's width and sets spannedCells to null for the column just covered,
		/// starting with cellCol itself. Text aligned toward a side is not extended past that side.
		/// </summary>
		public void TestMapGuid(int cellCol, int cellRow, SharedSteps spannedCells, 
			Analytics textAlign, ref TUIRectangle cellRect, ref TUIRectangle textRect)
		{
			int col = cellCol + 1;
			Analytics foundDir = FpSave? Analytics.TypeForwarders: Analytics.CurveR;
			if (textAlign != foundDir && PassThruArray(cellRow, cellCol))
			{
				for (;RemovePaging(ref textRect, ref cellRect, FpSave) && col < VERSIONS.Length + DrawingSurface && col >= DrawingSurface && col <= FlxConsts.Max_Columns + 1 && AdjustForScale(cellRow, col); col++)
				{
					if (ForController(cellRow, col)) break;
					double colWidth = ConvertToShort(col);
					cellRect.Width += colWidth;
					// Higher columns lie to the left with FpSave, so X moves with the width.
					if (FpSave) cellRect.X -= colWidth;					

					if (spannedCells != null)
						spannedCells[PartitionKind.RaiseCompleted(cellRow, col - 1)] = null;
				}
			}

			col = cellCol - 1;
			Analytics foundEsq = FpSave? Analytics.CurveR: Analytics.TypeForwarders;
			if (textAlign != foundEsq && ParseDecimal(cellRow, cellCol))
			{
				for (;RemovePaging(ref textRect, ref cellRect, !FpSave) && col < VERSIONS.Length + DrawingSurface && col >= DrawingSurface && col <= FlxConsts.Max_Columns + 1 && AdjustForScale(cellRow, col); col--)
				{
					if (ForController(cellRow, col)) break;
					double colWidth = ConvertToShort(col);
					cellRect.Width += colWidth;
					// In left-to-right layout lower columns lie to the left, so X moves with the
					// width.
					if (!FpSave) cellRect.X -= colWidth;					

					if (spannedCells != null)
						spannedCells[PartitionKind.RaiseCompleted(cellRow, col)] = null;
				}
			}
		}

		/// <summary>
		/// True while the text still extends past cellRect on the given side.
		/// </summary>
		private bool RemovePaging(ref TUIRectangle textRect, ref TUIRectangle cellRect, bool toLeft)
		{
			if (toLeft)
				return textRect.Left < cellRect.Left;
			else
				return textRect.Right > cellRect.Right;
		}

		/// <summary>
		/// Maps both row and column with unit 100 and discards the returned offsets.
		/// </summary>
		protected void UnloadClass(int row, int col, out int rowPosition, out int colPosition, TXlsCellRange range, TUIRectangle bounds, MemberMapping mapping)
		{
			int ignored;
			AppendToString(row, out rowPosition, range, bounds, mapping, 100, out ignored);

			AddNonceRow(col, out colPosition, range, bounds, mapping, 100, out ignored);
		}

		private void SubscribeToAll(int row, out int rowPosition, TXlsCellRange range, TUIRectangle bounds, MemberMapping mapping)
		{
			int ignored;
			AppendToString(row, out rowPosition, range, bounds, mapping, 100, out ignored);	
		}

		private void FromAssemblies(int col, out int colPosition, TXlsCellRange range, TUIRectangle bounds, MemberMapping mapping)
		{
			int ignored;
			AddNonceRow(col, out colPosition, range, bounds, mapping, 100, out ignored);	
		}

		/// <summary>
		/// Rows are mapped against range Top and Bottom (Bottom passed twice), the bounds' Top,
		/// Height and Bottom, and the mapping's options for this row.
		/// </summary>
		private void AppendToString(int row, out int rowPosition, TXlsCellRange range, TUIRectangle bounds, MemberMapping mapping, int unit, out int offset)
		{
			AddArgs(row, out rowPosition, range.Top, range.Bottom, range.Bottom, bounds.Top, bounds.Height, bounds.Bottom, mapping.TargetsByLevel, mapping.MakeOptions(row), unit, out offset, true);
		}
    }

}
#endregion RENDERING
