/*
 * Writes the rows of a worksheet range as HTML table rows and cells. ReadPosMap walks each row of
 * the range, skips rows of zero height, opens the row and hands each stored cell of the row to
 * BuildGraph. BuildGraph decides whether a cell is written, then formats, measures and fits its
 * text, works out its column and row spans, and writes the <td>. It can also write an image
 * container, a data-bar background or an icon-set div for the cell. lastCol and col are shared by
 * reference, so BuildGraph can move the caller's column loop past the cells a span covers. The
 * last methods build the conditional-format styling: data bars become base64 SVG data URLs, and
 * icons become CSS class names whose rule bodies embed an 8x8 SVG.
 */
using System;
using System.Globalization;
using FlexCel.Core;
using System.Text;
using System.Xml;

namespace FlexCel.Render
{
	internal partial class THtmlEngine
	{
		/// <summary>
		/// The workbook's IgnoreFormulaText and FormulaReferenceStyle are changed for the export
		/// and put back in the finally block, so they come back unchanged even when the loop
		/// returns early on cancellation or throws.
		/// </summary>
		private void ReadPosMap(ExcelFile xls, THtmlOutput OutputDir, TXlsCellRange range, THtmlExportState CurrentSect, FlexCelHtmlExportProgress FlHtmlProgress, string CellStyleName, bool Original)
		{
			// One measuring canvas serves every cell of the range for font and text measurement,
			// and it is disposed when the range is done.
			using (TMeasuringCanvas Colors = new TMeasuringCanvas())
			{
				// The behaviors and ExchangeItem are only refreshed when the Hyperlynks bit of
				// OctalInteger is clear; ErrorResult also forces a new ExchangeItem.
				if ((OctalInteger & THidePrintObjects.Hyperlynks) == 0)
				{
					CurrentSect.Addend.UpdateBehavior(xls, range); //update behaviors.
				}
				if (ErrorResult || ((OctalInteger & THidePrintObjects.Hyperlynks) == 0))
				{
					CurrentSect.ExchangeItem = new ArglistAccess();
					CurrentSect.ExchangeItem.GetSystemDir(xls);
				}
				TFlxFormat DefaultFormat = xls.GetDefaultFormat;
				// Keep the workbook's own settings so the finally block can restore them.
				bool lastIgnore = xls.IgnoreFormulaText;
				TReferenceStyle refStyle = xls.FormulaReferenceStyle;
				try
				{
					// The formula text that is exported uses the reference style chosen in the
					// workbook options.
					if (xls.OptionsR1C1)
					{
						xls.FormulaReferenceStyle = TReferenceStyle.R1C1;
					}
					else
					{
						xls.FormulaReferenceStyle = TReferenceStyle.A1;
					}
					xls.IgnoreFormulaText = !xls.ShowFormulaText;

					// Row heights of zero or less are hidden rows, and they get no <tr> at all.
					for (int rowIndex = range.Top; rowIndex <= range.Bottom; rowIndex++)
					{
						// Cancellation is checked once per row; the return still runs the finally
						// block below.
						if (ChainLinks.Canceled) { return; }
						FlHtmlProgress.CreateBundle();

						int h = xls.GetRowHeight(rowIndex, true);
						if (h <= 0) { continue; }
						int rowFormat = xls.GetRowFormat(rowIndex);
						double rowHeight = GetLogger(xls, rowIndex);
						bool RowHeightAutogrow = xls.GetAutoRowHeight(rowIndex);

						string pageBreakStyle = string.Empty;
						// A page break after the row is only written when page breaks are not
						// hidden and the row has a horizontal break.
						if ((OctalInteger & THidePrintObjects.PageBreaks) == 0)
						{
							if (xls.HasHPageBreak(rowIndex))
							{
								pageBreakStyle = "page-break-after: always;";
							}
						}

						// HTML 3.2 has no CSS, so the height goes in an attribute in pixels, for
						// example 15pt * 96 / 72 = 20. Other versions use a CSS height in points.
						if (b82f26fa09fd54808823af4956713508a == THtmlVersion.Html_32)
						{
							ScrollUp(xls, OutputDir, range, CurrentSect, " <tr valign='bottom' height='" + ((rowHeight * 96) / 72).ToString(BlueChannel, CultureInfo.InvariantCulture) + "'>");
						}
						else
						{
							ScrollUp(xls, OutputDir, range, CurrentSect, " <tr " + UnloadSymbols(xls, rowFormat, CurrentSect) + " style='height:" + rowHeight.ToString(BlueChannel, CultureInfo.InvariantCulture) + "pt;" + pageBreakStyle + "'>");
						}
						// Leading cell that shows the row number, written in the current culture.
						if (AtHourOfDay(xls))
						{
							TestKeepTemp(OutputDir, "    <td " + f0b41e7c59c654e6889c19dc26d252ae3 + GetMessageById(OutputDir, xls, CurrentSect, -1, 1) + ">" + rowIndex.ToString(CultureInfo.CurrentCulture) + "</td>");
						}
						// col is an index into the cells stored in the row, not a column number;
						// ColFromIndex maps it to a column, and the loop stops at the first cell
						// beyond range.Right.
						int colCount = xls.ColCountInRow(rowIndex);
						// lastCol starts one column left of the range, meaning nothing has been
						// written in this row yet.
						int lastCol = range.Left - 1;
						for (int col = 1; col <= colCount; col++)
						{
							int cidx = xls.ColFromIndex(rowIndex, col);
							if (cidx > range.Right) { break; }
							// BuildGraph may push col forward past cells its span covers, and it
							// sets lastCol to the last column it wrote.
							BuildGraph(xls, OutputDir, range, Colors, rowIndex, h, rowHeight, RowHeightAutogrow, ref lastCol, ref col, cidx,
								CurrentSect, CellStyleName, Original, DefaultFormat);
						}
						// Once the stored cells are done, AddBookmark is given the columns from
						// lastCol up to one past the range's right edge.
						AddBookmark(xls, OutputDir, rowIndex, lastCol, range.Right + 1, CurrentSect, range);
						GetOutput(OutputDir);
					}
				}
				finally
				{
					xls.IgnoreFormulaText = lastIgnore;
					xls.FormulaReferenceStyle = refStyle;
				}
			}
		}

		/// <summary>
		/// Writes one stored cell, or nothing. It skips hidden columns and cells covered by a
		/// merge, resolves the shown value, fits the text to the available width, and picks spans
		/// and extra wrappers. It then updates lastCol and col so the caller resumes after
		/// everything the cell spans.
		/// </summary>
		private void BuildGraph(ExcelFile xls, THtmlOutput OutputDir, TXlsCellRange range, TMeasuringCanvas Colors, int rowIndex, int rowHeight, double rowHeightF, bool RowHeightAutogrow, ref int lastCol, ref int col, int cidx,
			THtmlExportState CurrentSect, string CellStyleName, bool Original, TFlxFormat DefaultFormat)
		{
			// Cells left of the range are skipped without moving lastCol.
			if (cidx < range.Left) { return; }
			// If column is 0 width, don't export the cell.
			int cwidth = xls.GetColWidth(cidx, true);
			if (cwidth <= 0) { return; }

            int cw = -1;

			// cw receives the cell's format index; if it is out of range, the default format is
			// used.
			object v = xls.GetCellValueIndexed(rowIndex, col, ref cw);
			if (cw < 0 || cw > xls.FormatCount) { cw = xls.DefaultFormatId; }
			TDrawingConditionalFormat drawCf;
			// drawCf carries the conditional-format drawing data, which the data-bar and icon-set
			// steps use later.
			TFlxFormat format = CurrentSect.DispatchFn.Grouping3(xls, rowIndex, cidx, false, true, out drawCf);

			TXlsCellRange mergedRange = GetExportedMergedRange(rowIndex, cidx, CurrentSect);
			// Only a single, non-empty cell can widen through center-across-selection.
			if (mergedRange.ColCount == 1 && mergedRange.RowCount == 1 && v != null)
			{
				ExtendCenterAcrossSelection(xls, CurrentSect, range.Right, rowIndex, cidx, format, ref mergedRange);
			}

			//Only the top left cell of a merged range is written.
			if (rowIndex > mergedRange.Top || cidx > mergedRange.Left)
			{
				// A cell covered by a merge is not written. The gap up to it is handled, lastCol
				// jumps to the merge's right edge, and col is set one below the index of the next
				// column, so the caller's col++ lands on it. For example, if that column maps to
				// index 7, col becomes 6. At Max_Columns there is no next column, so the last
				// column's index is used.
				if (cidx >= mergedRange.Left)
				{
					AddBookmark(xls, OutputDir, rowIndex, lastCol, cidx, CurrentSect, range);
				}
				lastCol = mergedRange.Right;
				int nextIdx;
				if (lastCol >= FlxConsts.Max_Columns)
				{
					nextIdx = xls.ColToIndex(rowIndex, FlxConsts.Max_Columns);
				}
				else
				{
					nextIdx = xls.ColToIndex(rowIndex, lastCol + 1) - 1;
				}
				if (nextIdx > col) col = nextIdx;
				return;
			}
			// An empty single cell writes nothing here; its column stays in the gap for a later
			// AddBookmark call.
			if (mergedRange.ColCount == 1 && mergedRange.RowCount == 1 && v == null) { return; }

			// A merged range written from a cell other than its own top-left one (hidden, or outside the range) shows
			// the value of that cell, in the format of the cell written (the CSS holds the formats of the cells shown).
			TXlsCellRange wholeRange = mergedRange.IsOneCell ? mergedRange : xls.CellMergedBounds(rowIndex, cidx);
			// A merge is shown with the value of its real top-left cell, even when it is written
			// from another cell.
			if (wholeRange.Top != rowIndex || wholeRange.Left != cidx) v = xls.GetCellValue(wholeRange.Top, wholeRange.Left);

			// A formula shows either its text or its result, following ShowFormulaText.
			TFormula formula = v as TFormula;
			if (formula != null)
			{
				if (xls.ShowFormulaText)
				{
					v = formula.Text;
				}
				else
				{
					v = TExcelTypes.AdjustTag(formula.Result);
				}
			}
			TUIColor numberColor = TUIColor.Empty;
			bool isAMask; bool isNumber; TAdaptativeFormats AdaptativeFormats;
			// FormatValue also returns the number-format colour and any adaptive (wildcard)
			// format, both used further down.
			TTextAndUnicodeInfo textToFormat = new TTextAndUnicodeInfo(TFlxNumberFormat.FormatValue(v, format.Format, ref numberColor, xls, out isAMask, out isNumber, out AdaptativeFormats), format.ReadingOrder);
			TFlxApplyBorders borders = OnInsert(xls, rowIndex, cidx, CurrentSect, range, format);
			TAlignSide textAlignment = TAlignSide.EndPoints;

			bool WWrap = false; double effWidth = 0;
			TRenderEngine.InnerRun(v, format, ref WWrap, ref effWidth, ref textAlignment);

            double logicalCellWidth = RecognizeAlias(xls, cidx);
			// Dwidth covers the merged columns from Left up to Right + 1, where the end is
			// exclusive.
			double Dwidth = TestHelp(xls, mergedRange.Left, mergedRange.Right + 1);

			TUIFont font = Colors.FontCache.OpenIfClosed(format.Font, HaveName);

			bool shrinktofit = !format.WillWrap && format.ShrinkToFit;
			double indent = 0;
			if (format.Indent > 0)
			{
				// For example, indent 2 with a space width of 5 gives 2 * 3 * 5 * .743 = 22.29.
				indent = format.Indent * 3 * ExcelMetrics.GetFont0SpaceWidth(xls) * .743;
			}
			// A wildcard fill is expanded to fill the width left after the indent and 3 units of
			// padding.
			if (AdaptativeFormats != null && AdaptativeFormats.WildcardPos >= 0)
			{
				TTextLine memberToPosition = new TTextLine(textToFormat, false, 0, 0, AdaptativeFormats);
                TUISize cardinal;cardinal = new TUISize(); TTextRenderer.FillWildcard(Colors.Canvas, Colors.FontCache, 1, font, Dwidth - indent - 3, ref cardinal, memberToPosition);
				textToFormat = memberToPosition.Text;
			}

			double lineHeight; var sz = TTextWrapper.MeasureText(Colors.Canvas, Colors.FontCache, 1, font, textToFormat, out lineHeight);

			// The same 3 units of padding plus the indent are added to every measured width.
			sz.Width += indent + 3;

			// Text that overflows while neither wrapping nor shrinking is replaced by the result
			// of OnActivated and then measured again.
			if (!WWrap && !shrinktofit && sz.Width > Dwidth)
			{
				textToFormat = TRenderEngine.OnActivated(Colors.Canvas, Colors.FontCache, 1, font, effWidth, Dwidth, Authenticators).Text;
				sz = TTextWrapper.MeasureText(Colors.Canvas, Colors.FontCache, 1, font, textToFormat, out lineHeight);
				sz.Width += indent + 3;
			}

			double drtop = 1;
			// Shrink-to-fit scales by Dwidth / width, capped at 1. For example, a width of 60 for
			// text 80 wide gives 0.75, and the font is reopened at 0.75 of its size. A zero width
			// gives 0 instead of dividing.
			if (shrinktofit && sz.Width > Dwidth)
			{
				drtop = sz.Width == 0 ? 0 : Dwidth / sz.Width;
				if (drtop > 1) { drtop = 1; }

				font = Colors.FontCache.OpenIfClosed(format.Font, HaveName * drtop);
                sz.Width *= drtop;
                sz.Height *= drtop;
			}

			int mergedRows = 1;
			double tmprowHeight = rowHeightF;
			int tmpcidx = cidx;
			TFlxFormat tmpFormat = format;
			int mergedCol;
			int mergedColCount;
			string spanAttributes;

			// Merged cells span their visible rows and columns and take tmpFormat from the
			// bottom-right cell. Other cells may spread their text into neighbours through
			// FindCandidates, which also returns new spans, a new Dwidth and a new start column.
			if (mergedRange.ColCount > 1 || mergedRange.RowCount > 1)
			{
				int mergedRow;
                tmprowHeight = UseAlias(xls, mergedRange.Top, mergedRange.Bottom + 1, out mergedRow);

                mergedCol = CountVisibleCols(xls, mergedRange.Left, mergedRange.Right);
                spanAttributes = Escape1(" colspan = '{0}' rowspan ='{1}'", mergedCol, mergedRow);

				mergedRows = mergedRange.RowCount;
				mergedColCount = mergedRange.ColCount;
				tmpFormat = CurrentSect.DispatchFn.IsUnicode(xls, mergedRange.Bottom, mergedRange.Right, true);
			}
			else
			{
				spanAttributes = FindCandidates(xls, CurrentSect,
					rowIndex, col, sz, format, ref tmpcidx, lastCol, range.Right, logicalCellWidth, WWrap,
                    out mergedCol, out mergedColCount, out Dwidth, textAlignment);

				if (mergedCol > 1) { tmpFormat = CurrentSect.DispatchFn.IsUnicode(xls, rowIndex, (tmpcidx + mergedCol - 1), true); }
			}
			// Handle the gap between the last written column and the column this cell starts at.
			AddBookmark(xls, OutputDir, rowIndex, lastCol, tmpcidx, CurrentSect, range);

			bool useDiv = WWrap && format.WillWrap;
			// Under these support flags, or in HTML 3.2, text that does not wrap is cut to the
			// characters that fit Dwidth - 3. If no character fits, an empty rich string is used
			// that keeps the reading order.
			if (Undefined.Outlook2007CssSupport || Undefined.WordWrapSupport || b82f26fa09fd54808823af4956713508a == THtmlVersion.Html_32)
			{
				if (!useDiv && textToFormat.Length > 0)
				{
					int chars = textToFormat.Length;
					TTextWrapper.CountFittingChars(Colors.Canvas, Colors.FontCache, 1, textToFormat, font, Dwidth - 3, 0, ref chars);

                    sz.Width = cwidth;

					if (chars > 0)
						textToFormat = textToFormat.Substring(0, chars);
					else
                        textToFormat = new TTextAndUnicodeInfo(new TRichString(), textToFormat.DefinedReadingOrder());
				}
			}

			bool useHEX = false;
			THtmlImage[,][] cellImages;
			// When pictures belong to this cell, the <td> becomes a container. It holds the
			// pictures, then a one-row nested table whose cell carries the text, and that table is
			// closed after the content. spanAttributes is cleared so the inner cell does not span
			// again.
			if (CurrentSect.MemStream.WriteSymbol(rowIndex, tmpcidx, mergedRows, mergedCol, out cellImages))
			{
				useHEX = true;

				//Writing the picture itself.
				string pic = DoBulkInsert(xls, format, tmpFormat, true, TAlignSide.EndPoints, true, Dwidth, mergedCol, true,
                    tmprowHeight, mergedRows, true, null, borders);

                string cellstyle = b82f26fa09fd54808823af4956713508a == THtmlVersion.Html_32 ? string.Empty : "class ='imagecell'";

                TestKeepTemp(OutputDir, Escape1("<td {0}{1}{2}>",cellstyle, spanAttributes, pic));
				StatusOnColon1(OutputDir, string.Empty);
				spanAttributes = string.Empty;

				FindAllUsers(xls, OutputDir, rowIndex, tmpcidx, cellImages, CurrentSect);

				//summary is not a valid html5 attribute
                string tableStyle = b82f26fa09fd54808823af4956713508a == THtmlVersion.Html_5 ? "" : "summary='Helper container'";
				StatusOnColon1(OutputDir, "<table " + BorderAttribute(0) + CellSpacingAttributes() + tableStyle + " style='border-collapse: collapse; border-spacing: 0;'><tr>");
			}

			// Rotation is written specially only outside HTML5, when CHECKED is set, and for
			// rotations 90, 180 or 255.
			bool ShouldRotate = b82f26fa09fd54808823af4956713508a != THtmlVersion.Html_5 && CHECKED && (format.Rotation == 90 || format.Rotation == 180 || format.Rotation == 255); //On html5 all rotations are valid.

			string formatId = CommentTitle(OutputDir, xls, rowIndex, cidx);
			bool hasRotation = false;

			string colorstyle = b82f26fa09fd54808823af4956713508a == THtmlVersion.Html_32 ? string.Empty : MethodCallTest(xls, format, CurrentSect, false);
			string bkimagestyle = b82f26fa09fd54808823af4956713508a == THtmlVersion.Html_32 ? string.Empty : DataBarStyle(xls, drawCf, Dwidth, tmprowHeight, ref hasRotation);

			// A data-bar background is combined with a gradient fill, as a comma-separated list,
			// so that both stay as backgrounds.
			string conditionalStyle = "";
			if (!string.IsNullOrEmpty(bkimagestyle))
			{
				conditionalStyle = bkimagestyle;
				if (format.FillPattern.Pattern == TFlxPatternStyle.Gradient)
				{
					conditionalStyle = conditionalStyle + ", " + TCssRule.ReverseMap(xls, format.FillPattern.Gradient, ErrorCallback);
				}
			}

			string dbarstyle = b82f26fa09fd54808823af4956713508a == THtmlVersion.Html_32 ? string.Empty : IconSetStyle(xls, format, CurrentSect, drawCf, ref hasRotation);

			// The class span is 1 for cells that are not merged, even when their text spreads over
			// several columns.
			int colCount = mergedRange.ColCount == 1 ? 1 : mergedCol;
			string classphrase = b82f26fa09fd54808823af4956713508a == THtmlVersion.Html_32 ? string.Empty : "class='" + colorstyle + ArrayInsert(cidx, colCount) + "'";

			string textalignment = DirAttribute(xls, textToFormat, tmpFormat.ReadingOrder);
			double DatabarExtraWidth;
			string base64 = AsEnumerable(xls, format, tmpFormat, !useHEX, textAlignment, string.IsNullOrEmpty(dbarstyle), useHEX || Undefined.Outlook2007CssSupport || CreateSet(OutputDir, CurrentSect, cidx, mergedCol), Dwidth, mergedCol, useHEX, tmprowHeight, mergedRows, !useHEX, textToFormat.Text, ShouldRotate, borders, conditionalStyle, out DatabarExtraWidth);

			// Inside the image container, the style gets border:0, after EndWithSemicolon has
			// closed the earlier declarations.
			if (useHEX && b82f26fa09fd54808823af4956713508a != THtmlVersion.Html_32)
			{
				base64 = " style ='" + EndWithSemicolon(base64) + "border:0'";
			}
			TestKeepTemp(OutputDir, "  <td " + classphrase + base64 + spanAttributes + formatId + textalignment + ">"); //The conditional style has to be in the cell, not the div

			// Icon-set div. With hidden values, only the icon position is set. Otherwise the text
			// is padded past the icon by 1.05 times the font size plus DatabarExtraWidth, for
			// example 11pt with no extra width gives 11.55pt.
			if (!string.IsNullOrEmpty(dbarstyle))
			{
				string textClass = "";
				if (drawCf.IconSet.HideValues)
				{
					string valueIconAlignOffset = TCssRule.SetParameters(format, false);

                    textClass = "background-position-x: " + valueIconAlignOffset + ";";
				}
				else
				{
                    textClass = "padding-left: " + ((font.SizeInPoints * 1.05) + DatabarExtraWidth).ToString(BlueChannel, CultureInfo.InvariantCulture) + "pt;";
				}
				WriteNewEpoch(OutputDir, "<div class='" + dbarstyle.Trim() + "' style='background-size: " + font.SizeInPoints.ToString(CultureInfo.InvariantCulture) + "pt;"
					+ textClass + "'>");
			}

			// The cell content is written here, between the optional div and the closing tags
			// below.
			GetColorBgra(xls, OutputDir, rowIndex, rowHeight, rowHeightF, RowHeightAutogrow, cidx, CurrentSect, CellStyleName, Original, DefaultFormat, format, mergedRange, numberColor, textToFormat, textAlignment, logicalCellWidth, Dwidth, sz, drtop, tmprowHeight, useDiv, ShouldRotate, formatId, colorstyle, hasRotation);

			if (!string.IsNullOrEmpty(dbarstyle))
			{
				WriteNewEpoch(OutputDir, "</div>");
			}

			// Closing order mirrors the opening order: first the div, then the nested table, then
			// the outer <td>.
			if (useHEX)
			{
				StatusOnColon1(OutputDir, "</td></tr></table>");
			}
			StatusOnColon1(OutputDir, "</td>");

			// lastCol becomes the last column this cell covers, moving past zero-width columns
			// only while it is still left of cidx. If the span is wider than one column, col moves
			// to the index before the next column and never moves backward.
			lastCol = tmpcidx + mergedColCount - 1;
			while (xls.GetColWidth(lastCol, true) <= 0 && (lastCol < cidx)) lastCol++;
            
            if (mergedColCount > 1)
            {
                int colBidx;
                if (lastCol >= FlxConsts.Max_Columns)
                {
                    colBidx = xls.ColToIndex(rowIndex, FlxConsts.Max_Columns);
                }
                else
                {
                    colBidx = xls.ColToIndex(rowIndex, lastCol + 1) - 1;
                }
                if (colBidx >= col) col = colBidx;
            }
		}

		/// <summary>
		/// Returns an empty string when there is no conditional format or when printing in black
		/// and white. Otherwise it returns a url() holding the data-bar SVG. yRawDataOnly is only
		/// ever switched on here, never off.
		/// </summary>
		private string DataBarStyle(ExcelFile xls, TDrawingConditionalFormat drawCf, double Dwidth, double DheightInPoints, ref bool yRawDataOnly)
		{
			string styleProperties = string.Empty;
			if (drawCf == null) return styleProperties;
			if (xls.PrintBlackAndWhite) return styleProperties;

			if (drawCf.DataBar.HasDataBar)
			{
				if (!yRawDataOnly) yRawDataOnly = drawCf.DataBar.HideValues;
				styleProperties = DataBarImageUrl(xls.CellMarginFactor, xls.PrintBlackAndWhite, Dwidth, DheightInPoints, drawCf.DataBar);
			}
			return styleProperties;
		}

		/// <summary>
		/// Same rules as DataBarStyle, but icons also need a rotation of 0. The class name is
		/// returned with a leading space, which the caller trims.
		/// </summary>
		private string IconSetStyle(ExcelFile xls, TFlxFormat format, THtmlExportState Driver, TDrawingConditionalFormat textDrawCf, ref bool yRawDataOnly)
		{
			string styleProperties = string.Empty;
			if (textDrawCf == null) return styleProperties;
			if (xls.PrintBlackAndWhite) return styleProperties;
			if (textDrawCf.IconSet.HasIcon && format.Rotation == 0) //Icons with text rotation are not supported
			{
				if (!yRawDataOnly) yRawDataOnly = textDrawCf.IconSet.HideValues;

				styleProperties += " " + IconClass(textDrawCf.IconSet, Driver);
			}
			return styleProperties;
		}

		/// <summary>
		/// Always returns the icon's class name. The CSS rule with the embedded SVG is only handed
		/// to BuildOrQuery when the CSS settings have a Url and Verisign.GetFromTo accepts the
		/// icon.
		/// </summary>
		private string IconClass(TDrawingConditionalFormatIconSet cfIconSetInfo, THtmlExportState Driver)
		{
			string bkImage = IconClassName(cfIconSetInfo.Icon);

			TCssInformation extraSettings = Driver.OpenAlways;
			if (extraSettings != null && extraSettings.Url != null &&
				Driver.Verisign.GetFromTo(cfIconSetInfo.Icon))
			{
				string serverUrl = IconCssRuleBody(cfIconSetInfo.Icon);
				BuildOrQuery(extraSettings.Data, serverUrl, bkImage);
			}

			return bkImage;
		}

		/// <summary>
		/// For example, icon number 2 of a set gives CssPrefix + "cf_icon_" + the set's enum name
		/// in lower case + "_2".
		/// </summary>
		private string IconClassName(TConditionalFormatCustomIconDef iconInfo)
		{
			return CssPrefix + "cf_icon_" + BaseType.EnumGetName<TCondFmtIconSet>(iconInfo.IconSet).ToLowerInvariant() + "_" + iconInfo.IconNumber.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The SVG is turned into UTF-8 bytes and then base64 with no line breaks, so it fits in
		/// one url() value; the body ends with the rule's closing brace.
		/// </summary>
		private string IconCssRuleBody(TConditionalFormatCustomIconDef iconInfo)
		{
			return "  background-image: url('data:image/svg+xml;base64," + Convert.ToBase64String(Encoding.UTF8.GetBytes(IconSvg(iconInfo)), Base64FormattingOptions.None) + "');" + Environment.NewLine +
			"  background-repeat: no-repeat;" + Environment.NewLine +
			"  background-position-y: center" + Environment.NewLine +
			" }" + Environment.NewLine;
		}

		/// <summary>
		/// The XML declaration is written by hand as a processing instruction, because
		/// OmitXmlDeclaration turns off the automatic one; it names utf-8 to match the bytes the
		/// caller encodes.
		/// </summary>
		private string IconSvg(TConditionalFormatCustomIconDef icon)
		{
			StringBuilder sb = new StringBuilder();
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Encoding = Encoding.UTF8;
			settings.OmitXmlDeclaration = true;
			using (var writer = XmlWriter.Create(sb, settings))
			{
				string encoding = "utf-8";
				writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"" + encoding + "\" standalone = \"no\"");

				TSVGGraphics gr = new TSVGGraphics(writer, "cficon", false);
				gr.CreateSFormat();
				try
				{
					// An 8x8 canvas with the icon drawn in a 7x7 rectangle inset by .5.
					// DestroySFormat in the finally block pairs with CreateSFormat even if drawing
					// throws.
					gr.CreateIfNeeded("", "A conditional format icon", new TUISize(8, 8) , null);
					ClientStrings colors = new ClientStrings(gr, 1);
					colors.ShowViewModel(new TUIRectangle(.5, .5, 7, 7), icon.IconSet, icon.IconNumber);
					gr.FindOneByIdAs();
				}
				finally
				{
					gr.DestroySFormat();
				}

				writer.WriteEndDocument();
			}
			return sb.ToString();
		}

		/// <summary>
		/// The SVG from ContinueReply is base64-encoded into a double-quoted url(), ready to be
		/// used as a CSS background value.
		/// </summary>
		private string DataBarImageUrl(double marginFactor, bool PrintBlackAndWhite, double Dwidth, double DheightInPoints, TDrawingConditionalFormatDataBar dbaetting)
		{
			return "url(\"data:image/svg+xml;base64," + Convert.ToBase64String(Encoding.UTF8.GetBytes(ContinueReply(marginFactor, PrintBlackAndWhite, Dwidth, DheightInPoints, dbaetting)), Base64FormattingOptions.None) + "\")";
		}
	}
}
