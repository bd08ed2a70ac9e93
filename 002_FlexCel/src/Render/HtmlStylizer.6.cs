/*
 * Draws page headers and footers, cell background fills, hyperlink areas and comment areas for one
 * printed range onto a canvas. Each header or footer section is parsed from its ampersand codes
 * twice by InAnyState: first with draw false to measure per-line widths, heights and descents,
 * then with draw true to align and draw using those same arrays. GetServer picks the page's header
 * and footer text, sets a clip, draws both through RemoveTail, and always restores the clip to the
 * print bounds. ParseAstType groups neighbouring cells with matching fills into rectangular blocks
 * through GenResult and WaitForExit, recording each block in a DocumentQuery so its cells are
 * skipped later.
 */
using System;
using System.IO;
using FlexCel.Core;

//Avoids conflict with FlxConvert.ToColor
using Colors = FlexCel.Core.Colors;

namespace FlexCel.Render
{
	internal partial class HtmlStylizer : ErrorModel
	{
		#region Page Header and Footer
		/// <summary>
		/// Places the header or footer image of one section at the current line position and
		/// advances lineX and lineHeight, in both the measuring and the drawing pass. The anchor
		/// size is divided by 96 and multiplied by InstanceExpr and zoom; for example, a width of
		/// 192 with both factors at 1 gives 2.0.
		/// </summary>
		public static void GenUnboxArg(ExcelFile xls, IFlxGraphics canvas, THeaderAndFooterKind kind, THeaderAndFooterPos section, bool draw, double x, double y, ref double lineX, ref double lineHeight, double zoom)
		{
			try
			{
				THeaderOrFooterImageProperties imageProps = xls.GetHeaderOrFooterImageProperties(kind, section);
				// With no image or no anchor, lineX and lineHeight stay unchanged.
				if (imageProps == null || imageProps.Anchor == null) return;

				double imageWidth = imageProps.Anchor.Width / 96.0 * InstanceExpr * zoom;
				double imageHeight = imageProps.Anchor.Height / 96.0 * InstanceExpr * zoom;
				// The top is y minus the height, so the image sits on y as its bottom edge, like
				// the text baseline.
				TUIRectangle imageRect = new TUIRectangle(x + lineX, y - imageHeight, imageWidth, imageHeight);
				lineX += imageWidth;
				if (imageHeight > lineHeight) lineHeight = imageHeight;

				TXlsImgType imageType = TXlsImgType.Unknown;
				using (MemoryStream imageData = new MemoryStream())
				{
					xls.GetHeaderOrFooterImage(kind, section, ref imageType, imageData);
					if (draw)
					{
						// The image is grayscale when either the workbook prints in black and
						// white or the image itself is marked grayscale.
						OpCodeInfo.PopToken(canvas, imageProps.CropArea, imageProps.TransparentColor, imageProps.Brightness, imageProps.Contrast, imageProps.Gamma, TUIColor.Empty, imageProps.BiLevel,
							xls.PrintBlackAndWhite || imageProps.Grayscale, imageRect, imageData, null, false, false);
					}
				}
			}
			catch (FileNotFoundException ex)
			{
				// A missing image file is reported only through the trace, and only when it has
				// listeners, so the rest of the header still renders.
				if (FlexCelTrace.HasListeners) FlexCelTrace.Write(new TRenderErrorDrawingImageError(ex.Message));
			}
		}

		private void InAnyState(THeaderAndFooterKind kind, THeaderAndFooterPos section, int pageNumber, int pageCount, string sectionText, bool draw, double x, double y,
			ref double[] lineWidths, ref double[] lineHeights, ref double[] lineDescents, THFlxAlignment alignment, double zoom)
		{
			// The time is read once, so &D and &T within one section show the same moment.
			DateTime now = DateTime.Now;
			TFlxFont font = AlphaBlending.GetDefaultFont;
			string defaultFontName = font.Name;
			TUITextDecoration decoration = ExcelFont.ConvertTextDecoration(font);
			TUIFont uiFont = TState.VisitNewLine(font, zoom);
			TUIColor fontColor = Colors.Black;

			// The appended '&' makes the last run end at a delimiter, and it leaves pos at the
			// text length so the loop stops.
			string text = sectionText + "&";
			string fieldText = String.Empty;

			int pos = 0;
			bool singleUnderline = false;
			bool doubleUnderline = false;
			bool subscript = false;
			bool superscript = false;
			bool italic = false;
			bool bold = false;
			bool strikeout = false;

			// Only the measuring pass allocates; the arrays start with 10 lines and grow below.
			if (!draw)
			{
				lineWidths = new double[10];
				lineHeights = new double[10];
				lineDescents = new double[10];
			}

			double lineTop = 0;
			double lineX = 0;
			double lineHeight = 0;
			int skip = 0;
			int line = 0;
			do
			{
				double startX = x;
				// Right alignment starts a full measured width left of x, and centre alignment
				// starts half a width left of it. In the measuring pass the widths are still zero.
				if (alignment == THFlxAlignment.right) startX = x - lineWidths[line];
				else if (alignment == THFlxAlignment.center) startX = x - lineWidths[line] / 2;

				// After "&&", skip is 1, so the second '&' is searched past and becomes literal
				// text. For example, "a&&b&" gives the runs "a" and "&b".
				int nextPos = text.IndexOfAny(new char[] { '&', '\n' }, pos + skip);
				if (nextPos < 0) return;
				skip = 0;
				// Text from a field code such as &P is put in front of the run that follows it,
				// then cleared further down.
				TTextAndUnicodeInfo textInfo = new TTextAndUnicodeInfo(new TRichString(fieldText + text.Substring(pos, nextPos - pos), Combinator.SetItemsSource<TRTFRun>(), AlphaBlending), TFlxReadingOrder.Context);

				double descent;
				TUIFont runFont = uiFont;
				if (superscript || subscript)
				{
					TFlxFont smallFont = (TFlxFont)font.Clone();
					// Sub- and superscript use a clone 1.5 times smaller, so the base font stays
					// unchanged. For example, Size20 220 becomes 147.
					smallFont.Size20 = (int)Math.Round(smallFont.Size20 / 1.5);
					runFont = TState.VisitNewLine(smallFont, zoom);
				}
				TUISize runSize = OtherMethod(runFont, textInfo, out descent);

				// Each line keeps the largest descent of its runs. In the drawing pass this is
				// already the measured maximum.
				if (lineDescents[line] < descent) lineDescents[line] = descent;
				if (draw)
				{
					double baselineShift = 0;
					// Subscript moves the baseline down by the sample string's height / 2.5, and
					// superscript moves it up by that height / 1.5.
					if (subscript) baselineShift = AssetLinks.MeasureString(TTextAndUnicodeInfo.Mg, runFont, null).Height / 2.5;
					if (superscript) baselineShift = -AssetLinks.MeasureString(TTextAndUnicodeInfo.Mg, runFont, null).Height / 1.5;

					// A run with a smaller descent than the line's largest is raised by the
					// difference, so all runs share one baseline.
					double descentDiff = lineDescents[line] - descent;
					double textX = startX + AssetLinks.IncX(lineX, textInfo.DefinedReadingOrder());
					Output1.ToBigInt(AlphaBlending, AssetLinks, TState, zoom, runFont, decoration, fontColor, textX, lineWidths[line], y + lineTop - descentDiff, baselineShift,
						Output1.FindAllUsers(textInfo, SensorType, ManagedType, runFont, decoration, fontColor, 1.0 / zoom), 0, 0, null, 1);
				}

				fieldText = String.Empty;

				lineX += runSize.Width;
				// Only the measuring pass records widths and heights; the drawing pass must not
				// overwrite the measured values it aligns with.
				if (!draw) lineWidths[line] = lineX;

				if (runSize.Height > lineHeight) lineHeight = runSize.Height;
				if (!draw) lineHeights[line] = lineHeight;

				pos = nextPos + 1;
				// A newline advances lineTop by the next line's measured height times Linespacing.
				// In the measuring pass those heights are still zero, so lineTop stays at 0.
				if (text[pos - 1] == '\n')
				{
					if (line + 1 < lineHeights.Length)
					{
						lineTop += lineHeights[line + 1] * ManagedType.Linespacing;
					}
					lineX = 0;
					lineHeight = 0;
					line++;
					// The arrays grow by 10 and keep their earlier values. Because they are ref
					// parameters, the caller receives the grown arrays.
					if (line >= lineWidths.Length)
					{
						double[] newArray = new double[lineWidths.Length + 10];
						Array.Copy(lineWidths, 0, newArray, 0, lineWidths.Length);
						lineWidths = newArray;

						newArray = new double[lineHeights.Length + 10];
						Array.Copy(lineHeights, 0, newArray, 0, lineHeights.Length);
						lineHeights = newArray;

						newArray = new double[lineDescents.Length + 10];
						Array.Copy(lineDescents, 0, newArray, 0, lineDescents.Length);
						lineDescents = newArray;
					}
				}
				else if (pos < text.Length)
				{
					// Format codes change the state for later runs and consume their code
					// character. Underline and strikeout change only the decoration, while bold,
					// italic, font and size rebuild uiFont.
					if (text[pos] == 'U')
					{
						if (singleUnderline)
						{
							font.Underline = TFlxUnderline.None;
							decoration = decoration.WithUnderline(TUIUnderline.None);
						}
						else
						{
							font.Underline = TFlxUnderline.Single;
							decoration = decoration.WithUnderline(TUIUnderline.Single);
						}
						doubleUnderline = false;
						singleUnderline = !singleUnderline;
						pos++;
					}
					else if (text[pos] == 'E')
					{
						// &E turns double underline off only if it is on without single underline;
						// otherwise it turns it on. Either &U or &E clears the other flag.
						if (doubleUnderline && !singleUnderline)
						{
							font.Underline = TFlxUnderline.None;
							decoration = decoration.WithUnderline(TUIUnderline.None);
						}
						else
						{
							font.Underline = TFlxUnderline.Double;
							decoration = decoration.WithUnderline(TUIUnderline.Double);
						}
						singleUnderline = false;
						doubleUnderline = !doubleUnderline;
						pos++;
					}
					else if (text[pos] == 'S')
					{
						if (strikeout)
						{
							font.Style &= ~TFlxFontStyles.StrikeOut;
							decoration = decoration.WithStrikeout(TUIStrikeout.None);
						}
						else
						{
							font.Style |= TFlxFontStyles.StrikeOut;
							decoration = decoration.WithStrikeout(TUIStrikeout.Single);
						}
						strikeout = !strikeout;
						pos++;
					}
					else if (text[pos] == 'B' || text[pos] == 'b')
					{
						if (bold)
						{
							font.Style &= ~TFlxFontStyles.Bold;
						}
						else
						{
							font.Style |= TFlxFontStyles.Bold;
						}
						uiFont = TState.VisitNewLine(font, zoom);
						bold = !bold;
						pos++;
					}
					else if (text[pos] == 'I' || text[pos] == 'i')
					{
						if (italic)
						{
							font.Style &= ~TFlxFontStyles.Italic;
						}
						else
						{
							font.Style |= TFlxFontStyles.Italic;
						}
						uiFont = TState.VisitNewLine(font, zoom);
						italic = !italic;
						pos++;
					}
					else if (text[pos] == 'Y')
					{
						// Subscript and superscript exclude each other: turning one on turns the
						// other off.
						subscript = !subscript;
						superscript = false;
						pos++;
					}
					else if (text[pos] == 'X')
					{
						superscript = !superscript;
						subscript = false;
						pos++;
					}
					else if (text[pos] == 'G')
					{
						// The image changes lineX and lineHeight outside the run measuring, so the
						// measuring pass copies them into the arrays here.
						GenUnboxArg(AlphaBlending, AssetLinks, kind, section, draw, startX, y + lineTop, ref lineX, ref lineHeight, zoom);
						if (!draw)
						{
							lineWidths[line] = lineX;
							lineHeights[line] = lineHeight;
						}
						pos++;
					}
					else if (text[pos] == '"')
					{
						// Font code &"Name,Style". A name of "-" means the font's name at the
						// start of the call. Bold and italic are set only if the style contains
						// "Bold" or "Italic" (case-sensitive), and are cleared otherwise,
						// including when there is no comma. With no closing quote nothing changes,
						// and the text after the quote becomes run text.
						pos++;
						nextPos = text.IndexOf('"', pos);
						if (nextPos >= 0)
						{
							string fontName = String.Empty;
							string fontStyle = String.Empty;
							int commaPos = text.IndexOf(',', pos, nextPos - pos);
							if (commaPos >= 0)
							{
								fontName = text.Substring(pos, commaPos - pos);
								fontStyle = text.Substring(commaPos + 1, nextPos - commaPos - 1);
								if (fontName != null && fontName.Trim() == "-") fontName = defaultFontName;
							}
							else
							{
								fontName = text.Substring(pos, nextPos - pos);
							}
							if (fontStyle.IndexOf("Bold", StringComparison.Ordinal) >= 0)
							{
								bold = true;
								font.Style |= TFlxFontStyles.Bold;
							}
							else
							{
								font.Style &= ~TFlxFontStyles.Bold;
								bold = false;
							}

							if (fontStyle.IndexOf("Italic", StringComparison.Ordinal) >= 0)
							{
								font.Style |= TFlxFontStyles.Italic;
								italic = true;
							}
							else
							{
								font.Style &= ~TFlxFontStyles.Italic;
								italic = false;
							}
							font.Name = fontName;
							uiFont = TState.VisitNewLine(font, zoom);
							pos = nextPos + 1;
						}
					}
					else if (text[pos] >= '0' && text[pos] <= '9')
					{
						// All consecutive digits make up the point size, which is stored in
						// twentieths. For example, "&14" gives Size20 280.
						int fontSize = 0;
						do
						{
							fontSize = fontSize * 10 + text[pos] - '0';
							pos++;
						}
						while (pos < text.Length && text[pos] >= '0' && text[pos] <= '9');

						font.Size20 = fontSize * 20;
						uiFont = TState.VisitNewLine(font, zoom);
					}
					else if (text[pos] == 'K')
					{
						// ToSnakeCase reads the colour and advances pos itself. The drawn colour
						// is updated only when NumSizes is false.
						font.Color = THtmlColors.ToSnakeCase(text, ref pos);
						if (!NumSizes) fontColor = font.Color.ToColor(ManagedType);
					}
					else if (text[pos] == '&')
					{
						skip = 1;
					}
					else if (text[pos] == 'A')
					{
						pos++;
						fieldText = ManagedType.SheetName;
					}
					else if (text[pos] == 'D')
					{
						pos++;
						fieldText = now.Date.ToShortDateString();
					}
					else if (text[pos] == 'T')
					{
						pos++;
						fieldText = now.ToShortTimeString();
					}
					else if (text[pos] == 'P')
					{
						pos++;
						// The page number is shifted by PrintFirstPageNumber - 1 when that is set.
						// For example, a first page number of 5 and pageNumber 2 give "6".
						fieldText = ((AlphaBlending.PrintFirstPageNumber.HasValue ? AlphaBlending.PrintFirstPageNumber.Value - 1 : 0) + pageNumber).ToString(System.Globalization.CultureInfo.CurrentCulture);
					}
					else if (text[pos] == 'N')
					{
						pos++;
						fieldText = pageCount.ToString(System.Globalization.CultureInfo.CurrentCulture);
					}
					else if (text[pos] == 'F')
					{
						pos++;
						fieldText = Path.GetFileName(AlphaBlending.ActiveFileName);
					}
					else if (text[pos] == 'Z')
					{
						pos++;
						string activeFileName = AlphaBlending.ActiveFileName;
						// Directory of the full path plus a separator, or empty when the file has
						// no name.
						fieldText = String.IsNullOrEmpty(activeFileName) ? String.Empty : Path.GetDirectoryName(Path.GetFullPath(activeFileName)) + Path.DirectorySeparatorChar;
					}
					else pos++;
				}
			}
			while (pos < text.Length);
		}

		private static double RunDecodeTest(double[] lineDescents, bool isFooter)
		{
			if (lineDescents == null || lineDescents.Length == 0) return 0;

			if (isFooter)
			{
				double total = 0;
				for (int i = 1; i < lineDescents.Length; i++) total += lineDescents[i];
				return -total;
			}

			return lineDescents[0];
		}

		/// <summary>
		/// Splits the text into left, centre and right sections and measures then draws each one.
		/// The sections use positions firstSection, +1 and +2 for image lookup; GetServer passes 0
		/// for headers and 3 for footers. The left section is anchored at the left edge plus
		/// sideMargin, the centre at the midpoint, and the right at the right edge minus
		/// sideMargin. All three are shifted by xOffset, and the same arrays are reused by each
		/// section's measuring pass.
		/// </summary>
		protected void RemoveTail(THeaderAndFooterKind kind, int firstSection, TUIRectangle bounds, double xOffset, string headerText, int pageNumber, int pageCount, double y, bool isFooter, double zoom, double sideMargin)
		{
			string leftText = String.Empty;
			string centerText = String.Empty;
			string rightText = String.Empty;
			AlphaBlending.FillPageHeaderOrFooter(headerText, ref leftText, ref centerText, ref rightText);

			double leftX = bounds.Left + sideMargin - xOffset;

			double[] lineWidths = null, lineHeights = null, lineDescents = null;
			InAnyState(kind, (THeaderAndFooterPos)firstSection, pageNumber, pageCount, leftText, false, 0, 0, ref lineWidths, ref lineHeights, ref lineDescents, THFlxAlignment.left, zoom);
			InAnyState(kind, (THeaderAndFooterPos)firstSection, pageNumber, pageCount, leftText, true, leftX, y + RunDecodeTest(lineHeights, isFooter), ref lineWidths, ref lineHeights, ref lineDescents, THFlxAlignment.left, zoom);

			InAnyState(kind, (THeaderAndFooterPos)(firstSection + 1), pageNumber, pageCount, centerText, false, 0, 0, ref lineWidths, ref lineHeights, ref lineDescents, THFlxAlignment.center, zoom);
			InAnyState(kind, (THeaderAndFooterPos)(firstSection + 1), pageNumber, pageCount, centerText, true, ((bounds.Right + bounds.Left) / 2) - xOffset, y + RunDecodeTest(lineHeights, isFooter), ref lineWidths, ref lineHeights, ref lineDescents, THFlxAlignment.center, zoom);

			InAnyState(kind, (THeaderAndFooterPos)(firstSection + 2), pageNumber, pageCount, rightText, false, 0, 0, ref lineWidths, ref lineHeights, ref lineDescents, THFlxAlignment.right, zoom);
			InAnyState(kind, (THeaderAndFooterPos)(firstSection + 2), pageNumber, pageCount, rightText, true, bounds.Right - sideMargin - xOffset, y + RunDecodeTest(lineHeights, isFooter), ref lineWidths, ref lineHeights, ref lineDescents, THFlxAlignment.right, zoom);
		}

		private void GetServer(TUIRectangle pageBounds, int pageNumber, int pageCount, TUIRectangle printBounds, TUIRectangle headerClip)
		{
			try
			{
				THeaderAndFooter hf = AlphaBlending.GetPageHeaderAndFooter();
				string headerText = hf.GetHeader(pageNumber);
				string footerText = hf.GetFooter(pageNumber);
				THeaderAndFooterKind kind = hf.GetHeaderAndFooterKind(pageNumber);

				// The finally block still restores the clip on this early return.
				if (footerText.Length == 0 && headerText.Length == 0) return;
				AssetLinks.SetClipReplace(headerClip);

				// The offsets are applied only when Graph.Left or Graph.Top is positive, and are
				// scaled by /100 * InstanceExpr.
				double xOffset = Graph.Left > 0 ? Graph.Left / 100 * InstanceExpr : 0;
				double yOffset = Graph.Top > 0 ? Graph.Top / 100 * InstanceExpr : 0;
				TUIRectangle bounds = pageBounds;
				// Aligned margins take the horizontal extent from the print bounds and use no side
				// margin; otherwise the page bounds are used with a side margin of 54.
				if (hf.AlignMargins)
				{
					bounds.X = printBounds.X;
					bounds.Width = printBounds.Width;
				}
				double zoom = hf.ScaleWithDoc ? Confidential : 1;
				double sideMargin = hf.AlignMargins ? 0 : 54;

				// Headers are placed IntentPrefix.Header below the page top, and footers
				// IntentPrefix.Footer above the page bottom. Each is skipped when its bit is set
				// in Macros.
				if ((Macros & THidePrintObjects.Headers) == 0)
				{
					AssetLinks.TagContentBegin(QueryCommand.DebugMode, null);
					RemoveTail(kind, 0, bounds, xOffset, headerText, pageNumber, pageCount, pageBounds.Top + IntentPrefix.Header * InstanceExpr - yOffset, false, zoom, sideMargin);
					AssetLinks.TagContentEnd();
				}

				if ((Macros & THidePrintObjects.Footers) == 0)
				{
					AssetLinks.TagContentBegin(QueryCommand.FuntionalTest, null);
					RemoveTail(kind, 3, bounds, xOffset, footerText, pageNumber, pageCount, pageBounds.Top + pageBounds.Height - IntentPrefix.Footer * InstanceExpr - yOffset, true, zoom, sideMargin);
					AssetLinks.TagContentEnd();
				}
			}
			finally
			{
				AssetLinks.SetClipReplace(printBounds);
			}
		}
		#endregion

		#region Hyperlinks And Comments
		/// <summary>
		/// Decides whether a second cell's fill may join the block started by the first. Gradients
		/// join only when the first cell's table also contains the second cell and the gradients
		/// are equal. Other patterns need the same pattern and the same background and foreground
		/// colours.
		/// </summary>
		private bool FromObject(int row1, int col1, int row2, int col2, TFlxFormat format1, TFlxFormat format2)
		{
			if (format1.FillPattern.Pattern == TFlxPatternStyle.Gradient)
			{
				TTableDefinition table = ManagedType.GetTableAtCell(ManagedType.ActiveSheet, row1, col1);
				if (table != null && table.Range.Contains(row2, col2) && ((format1.FillPattern.Pattern == format2.FillPattern.Pattern && format1.FillPattern.Gradient.Equals(format2.FillPattern.Gradient))))
				{
					return true;
				}

				return false;
			}
			else
			{
				return (format1.FillPattern.Pattern == format2.FillPattern.Pattern && format1.FillPattern.BgColor == format2.FillPattern.BgColor && format1.FillPattern.FgColor == format2.FillPattern.FgColor);
			}
		}

		/// <summary>
		/// Scans one row rightward from col, extending a block across cells and merged ranges whose
		/// fill matches the first one. On return col is one past the block, firstRange and
		/// firstFormat describe the first cell, and cellRange is the last range examined. The scan
		/// stops at a cell already in usedCells, at a fill that does not match, or at a merged
		/// gradient range.
		/// </summary>
		private void WaitForExit(DocumentQuery usedCells, int lastCol, int row, ref int col, out TFlxFormat firstFormat, out TXlsCellRange cellRange, out TXlsCellRange firstRange)
		{
			bool isMerged;
			cellRange = Exactly(row, col, out isMerged);
			firstRange = cellRange;
			firstFormat = ReadList(cellRange.Top, cellRange.Left, isMerged);

			bool isMergedGradient = EmitExposers(firstFormat, cellRange);
			col = cellRange.Right + 1;

			// A merged gradient range becomes a block by itself and is never extended.
			bool keepGoing = !isMergedGradient;
			while (col <= lastCol & keepGoing)
			{
				if (usedCells.SetFinalize(row, col)) break;
				cellRange = Exactly(row, col, out isMerged);
				TFlxFormat format = ReadList(cellRange.Top, cellRange.Left, isMerged);
				if (EmitExposers(format, cellRange))
				{
					keepGoing = false;
				}
				else
				{
					if (FromObject(firstRange.Top, firstRange.Left, cellRange.Top, cellRange.Left, firstFormat, format))
					{
						col = cellRange.Right + 1;
					}
					else
					{
						keepGoing = false;
					}
				}
			}
			// A merged range can end past lastCol, so col is clamped to lastCol + 1.
			if (col > lastCol + 1)
			{
				col = lastCol + 1;
			}
		}

		/// <summary>
		/// True for a gradient fill over a range of more than one cell. Such ranges are painted as
		/// one block.
		/// </summary>
		private static bool EmitExposers(TFlxFormat format, TXlsCellRange cellRange)
		{
			return (cellRange.ColCount > 1 || cellRange.RowCount > 1) && format.FillPattern.Pattern == TFlxPatternStyle.Gradient;
		}

		/// <summary>
		/// Builds one rectangular fill block starting at (row, col), records it in usedCells, and
		/// returns its format, size and column count. A merged gradient block covers exactly its
		/// merged range. Otherwise the block grows downward while each next row, scanned only up to
		/// endCol - 1, has a matching fill and ends at the same column.
		/// </summary>
		private void GenResult(DocumentQuery usedCells, TUIRectangle bounds, TXlsCellRange range, int row, int col, out TFlxFormat format, out TUISize blockSize, out int colCount)
		{
			double currentHeight = UrlRegex(row);
			int endCol = col;

			TXlsCellRange cellRange, firstRange;
			WaitForExit(usedCells, range.Right, row, ref endCol, out format, out cellRange, out firstRange);

			int endRow;
			double currentWidth;
			if (EmitExposers(format, firstRange))
			{
				endCol = firstRange.Right + 1;
				endRow = firstRange.Bottom + 1;

				currentHeight = PageDown(row, endRow);
			}
			else
			{
				endRow = row + 1;
				while (endRow <= range.Bottom)
				{
					int rowEndCol = col;
					TFlxFormat rowFormat;
					TXlsCellRange rowFirstRange;
					WaitForExit(usedCells, endCol - 1, endRow, ref rowEndCol, out rowFormat, out cellRange, out rowFirstRange);

					// A row whose run ends before endCol would make the block ragged, so the block
					// stops at the row above.
					if (!FromObject(firstRange.Top, firstRange.Left, rowFirstRange.Top, rowFirstRange.Left, format, rowFormat) || rowEndCol != endCol) break;

					endRow++;
					if (currentHeight > bounds.Height) break; //We check the height here so at least 1 row gets included.
					// After endRow++, endRow - 1 is the row just added.
					currentHeight += UrlRegex(endRow - 1);
				}
			}

			currentWidth = VisitRepeat(col, endCol);

			usedCells.EnumerateKeys(row, col, endRow, endCol);
			colCount = endCol - col;
			blockSize = new TUISize(currentWidth, currentHeight);
		}

		/// <summary>
		/// Paints cell fills for the range row by row, keeping a running x and y from the bounds'
		/// top-left. Cells already covered by a recorded block only advance x. Columns stop once x
		/// passes the bounds width, and rows stop once y passes the bottom, so one block beyond
		/// each edge may still be drawn.
		/// </summary>
		private void ParseAstType(TXlsCellRange range, TUIRectangle bounds)
		{
			int row = range.Top;
			double y = bounds.Top;

			DocumentQuery usedCells = new DocumentQuery();
			Authentication tableBounds = null;

			while (row <= range.Bottom)
			{
				int col = range.Left;
				double x = 0;
				while (col <= range.Right)
				{
					int usedIndex;
					TFlxFormat format;
					TUISize blockSize;
					int colCount;
					if (usedCells.ToString2(row, col, out usedIndex))
					{
						TXlsCellRange usedRange = usedCells[usedIndex];
						if (x > bounds.Width) break;
						x += VisitRepeat(col, usedRange.Right + 1);
						col = usedRange.Right + 1;
						continue;
					}

					GenResult(usedCells, bounds, range, row, col, out format, out blockSize, out colCount);

					if (format.FillPattern.Pattern != TFlxPatternStyle.None)
					{
						TExcelColor bgColor = format.FillPattern.BgColor;
						TExcelColor fgColor = format.FillPattern.FgColor;
						// Solid fills default to a white foreground and other patterns to black.
						// When NumSizes is set, the default colours replace the cell's colours.
						TUIColor defaultFgColor = Colors.Black;
						if (format.FillPattern.Pattern == TFlxPatternStyle.Solid)
						{
							defaultFgColor = Colors.White;
						}
						TUIColor fgUIColor = (NumSizes ? defaultFgColor : fgColor.ToColor(ManagedType, defaultFgColor));
						TUIColor bgUIColor = (NumSizes ? Colors.White : bgColor.ToColor(ManagedType, Colors.White));
						TUIRectangle cellRect = TestPut(ref bounds, y, x, ref blockSize);
						TUIRectangle brushRect = cellRect;
						if (format.FillPattern.Pattern == TFlxPatternStyle.Gradient)
						{
							// A gradient brush may be stretched over the whole table so the
							// gradient runs across separate blocks, while only cellRect is filled.
							MergeInto(row, col, colCount, ref brushRect, ref tableBounds);
						}
						using (TUIBrush brush = FrameRelSym.ConvertLambda(format.FillPattern.Pattern, fgUIColor, bgUIColor, format.FillPattern.Gradient, brushRect, ManagedType, ManagedType.PrintBlackAndWhite))
						{
							AssetLinks.FillRectangle(brush, cellRect);
						}

					}
					col += colCount;

					if (x > bounds.Width) break;
					x += blockSize.Width;
				}
				if (y > bounds.Bottom) break;
				y += UrlRegex(row);
				row++;
				usedCells.ExitReadLock(row);
			}
		}

		/// <summary>
		/// Replaces brushRect with a rectangle covering the whole table that contains (row, col).
		/// It caches the result in tableBounds, so later blocks in the same table reuse it without
		/// looking the table up again. When FpSave is set, the left position is measured from the
		/// table's right edge instead of its left.
		/// </summary>
		private void MergeInto(int row, int col, int colCount, ref TUIRectangle brushRect, ref Authentication tableBounds)
		{
			if (tableBounds != null && tableBounds.Prior.Contains(row, col))
			{
				brushRect = tableBounds.CheckIdRequest;
				return;
			}

			TTableDefinition table = ManagedType.GetTableAtCell(ManagedType.ActiveSheet, row, col);
			if (table != null)
			{
				double tableX = FpSave ? brushRect.Left + VisitRepeat(table.Range.Right + 1, col + colCount) : brushRect.Left + VisitRepeat(col, table.Range.Left);

				brushRect = new TUIRectangle(tableX, brushRect.Top + PageDown(row, table.Range.Top),
								VisitRepeat(table.Range.Left, table.Range.Right + 1),
								PageDown(table.Range.Top, table.Range.Bottom + 1));
				tableBounds = new Authentication(table.Range, brushRect);
			}
		}

		/// <summary>
		/// With FpSave, x counts from the right edge. For example, Right 500, x 100 and width 50
		/// give a left of 350.
		/// </summary>
		private TUIRectangle TestPut(ref TUIRectangle bounds, double y, double x, ref TUISize blockSize)
		{
			if (FpSave)
			{
				return new TUIRectangle(bounds.Right - x - blockSize.Width, y,
					blockSize.Width, blockSize.Height);
			}
			else
			{
				return new TUIRectangle(bounds.Left + x, y, blockSize.Width, blockSize.Height);
			}
		}

		private void SomeCoolValue(TXlsCellRange range, TUIRectangle bounds)
		{
			if ((Macros & THidePrintObjects.Hyperlynks) != 0) return;

			// Each link is clipped to the range, and a link with no overlap is skipped.
			// Backslashes in the URL become forward slashes.
			AlphaBlending.LoopHyperLinks(range, false, (THyperLink url, TXlsCellRange linkRange) =>
			{
				int Left = Math.Max(linkRange.Left, range.Left);
				int Right = Math.Min(linkRange.Right, range.Right);
				int Top = Math.Max(linkRange.Top, range.Top);
				int Bottom = Math.Min(linkRange.Bottom, range.Bottom);

				if (Left > Right || Top > Bottom) return;

				if (url.LinkType == THyperLinkType.CurrentWorkbook) return; //Links in the same excel file.
				AssetLinks.AddHyperlink(bounds.Left + VisitRepeat(range.Left, Left), bounds.Top + PageDown(range.Top, Top), VisitRepeat(Left, Right + 1), PageDown(Top, Bottom + 1), url.FullUrl.Replace('\\', '/'), url.Hint);

			});
		}

		private void TestMapSingle(TXlsCellRange range, TUIRectangle bounds)
		{
			if ((Macros & THidePrintObjects.Comments) != 0) return;

			// Rows past the last row that has comments need no scan.
			int To = Math.Min(range.Bottom, AlphaBlending.CommentRowCount());

			for (int Row = range.Top; Row <= To; Row++)
			{
				// Comment indexes within a row start at 1.
				for (int CId = 1; CId <= AlphaBlending.CommentCountRow(Row); CId++)
				{
					TRichString ts = AlphaBlending.GetCommentRow(Row, CId);
					int Col = AlphaBlending.GetCommentRowCol(Row, CId);

					if (Col < range.Left || Col > range.Right) continue;

					// The comment area covers the cell's merged range, clipped to the printed
					// range.
					TXlsCellRange Bounds = AlphaBlending.CellMergedBounds(Row, Col);
					int Left = Math.Max(Bounds.Left, range.Left);
					int Right = Math.Min(Bounds.Right, range.Right);
					int Top = Math.Max(Bounds.Top, range.Top);
					int Bottom = Math.Min(Bounds.Bottom, range.Bottom);

					if (Left > Right || Top > Bottom) continue;

					AssetLinks.AddComment(bounds.Left + VisitRepeat(range.Left, Left), bounds.Top + PageDown(range.Top, Top), VisitRepeat(Left, Right + 1), PageDown(Top, Bottom + 1), ts.ToString(System.Globalization.CultureInfo.CurrentCulture));
				}
			}
		}
		#endregion
	}
}
