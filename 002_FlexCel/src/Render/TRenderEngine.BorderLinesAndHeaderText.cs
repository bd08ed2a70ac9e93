/*
 * Draws the horizontal and vertical border and gridline segments of a cell range, and measures or
 * draws page header and footer text with its images. The two border walks scan the range one line
 * at a time and join neighbouring cells whose line has the same colour and style into one run,
 * which goes out through OnGetCompleted when it ends. Per-column or per-row arrays carry the
 * previous line's border styles and moving flags into the next line. ScrollCanvas fills per-line
 * width, height and widest-character arrays when draw is false, and reads them for alignment and
 * line offsets when draw is true, so a measuring call must come before a drawing call that uses
 * the same arrays.
 */
using System;
using System.Drawing;
using System.IO;
using System.Globalization;

using FlexCel.Core;


namespace FlexCel.Render
{
	internal partial class TRenderEngine : IObjectPositionProvider
	{
		/// <summary>
		/// Walks each row line from range.Top to range.Bottom + 1, and each column up to one past
		/// the last, so both the bottom edge of the last row and the final run of every line are
		/// reached. A top border or gridline at a cell extends the current run. A change of colour
		/// or style, or a true result from DefineValue, closes the run and starts another. Both
		/// loops stop early once the position passes the right or bottom of rect.
		/// </summary>
		private void IndexOf(TXlsCellRange range, TUIRectangle rect, TUIPen pen, bool extendBottom)
		{
			int row = range.Top;
			int col = 0;

			double top = rect.Top;
			double left = rect.Left;

			// Indexed by column offset from range.Left; holds the moving flag from the row above,
			// so a gridline is suppressed when either this cell or the one above it reports
			// moving.
			bool[] usedefault = new bool[range.ColCount + 1];
			// Slot col - range.Left + 1 keeps the left and top border styles seen at that column
			// in the previous row; slot 0 is never written and stays default as the left neighbour
			// of the first column.
			Launchpad[] lastborders = new Launchpad[range.ColCount + 1];
			for (; row <= range.Bottom + 1; row++)
			{
				col = range.Left;
				left = rect.Left;

				double startleft = left;
				int startcol = col;
				bool lastcell = false;
				TUIColor lastcolor = Colors.White;
				TFlxBorderStyle lastborder = TFlxBorderStyle.None;
				bool lastcondition = false;
				// Caps at one past the sheet's last column, so the inner loop reaches at most
				// Max_Columns + 2, where the check below skips GetSpan.
				int right = Math.Min(range.Right, FlxConsts.Max_Columns + 1);
				bool nsfirstpagefooter = false;
				for (; col <= right + 1; col++)
				{
					TXlsCellRange merged = null;
					bool rightBorderDontIntersectsHiddenColumn = false;
					if (row <= FlxConsts.Max_Rows + 1 && col <= FlxConsts.Max_Columns + 1)
					{
						merged = GetSpan(row, col, out rightBorderDontIntersectsHiddenColumn);
					}

					TUIColor color = gridLineColor;
					TFlxBorderStyle border = TFlxBorderStyle.Hair;
					bool condition = false;
					bool conditionNSI = false;
					//Calculating condition.
					bool nextintonlandscape = false;
					TFlxBorders nstmpwinner = null;
					Launchpad nofallthrough;
					nofallthrough = default(Launchpad);

					// Only real columns supply borders; the extra column right + 1 leaves
					// condition false so the last open run is flushed.
					if (col <= right)
					{
						bool movingh;
						TFlxBorders borders = ExecuteUndo(row, col, true, range, out movingh);
						nstmpwinner = borders;
						int actcol = col - range.Left + 1;
						// Read before the slot is overwritten, so nofallthrough holds this
						// column's styles from the row above, while lastborders[actcol - 1]
						// already holds the left neighbour in the current row.
						nofallthrough = lastborders[actcol];
						lastborders[actcol].ErrorHandlers = borders.Left.Style;
						lastborders[actcol].OrderList = borders.Top.Style;

						DrawDiagonals(pen, borders, left, top, row, col, range, merged);

						conditionNSI = DefineValue(borders, ref nofallthrough, ref lastborders[actcol - 1], true, ref nsfirstpagefooter, out nextintonlandscape);

						// A gridline needs grid printing on and a false result from the cache call
						// for the cell above (row - 1).
						bool shouldDrawTopBorder = printGridLines && !cellFormatCache.LoadAssemblies(xls, row - 1, col);
						if (movingh || usedefault[col - range.Left])
						{
							shouldDrawTopBorder = false;
						}

						usedefault[col - range.Left] = movingh;
						// Gridline rows run from range.Top + 1 to range.Bottom, or to range.Bottom
						// + 1 with extendBottom. Example: Top 1, Bottom 3 gives rows 2 and 3, or 2
						// to 4 when extended. Row range.Top only ever gets an explicit border.
						int tmp = extendBottom ? range.Bottom + 1 : range.Bottom;
						condition = shouldDrawTopBorder && (row > range.Top && !(row > tmp));
						border = borders.Top.Style;
						// An explicit top border overrides the gridline rules and is drawn in its
						// own colour, even on the first row or when gridlines are off.
						if (border != TFlxBorderStyle.None)
						{
							color = ToUIColor(borders.Top.Color);
							condition = true;
						}

					}
					else
						condition = false;

					if (merged != null && merged.Top < row) condition = false; //renders a merged cell once, even if it selects more than one.

					// Splitting on any colour or style change keeps each emitted segment to a
					// single pen setting.
					bool forceNewWinner = color != lastcolor || border != lastborder || conditionNSI;
					// The closed run covers startcol to col - 1 at height top, from startleft to
					// the current left; lastcondition comes from the run's first cell and
					// nextintonlandscape from the cell just after it.
					if (lastcell && (!condition || forceNewWinner))
					{
						//Renders old cell
						OnGetCompleted(
							row, startcol, row, col - 1, -1, range, TCellSide.AfterStart, pen, lastcolor, lastborder, startleft, top, left, top, true, lastcondition, nextintonlandscape, rect.Left + rect.Right);
					}

					//Starting a new cell
					if (condition && (!lastcell || forceNewWinner))
					{
						// Records where the new run starts and computes lastcondition for its
						// first cell; the ref flag passed is a scratch local, so the row-level
						// flag is left untouched.
						startleft = left;
						startcol = col;

						bool canticipateTopBorder = false;
						if (nstmpwinner != null)
						{
							int uc = col - range.Left + 1;
							DefineValue(nstmpwinner, ref nofallthrough, ref lastborders[uc - 1], false, ref canticipateTopBorder, out lastcondition);
						}
					}

					lastcell = condition;
					lastcolor = color;
					lastborder = border;

					// Width is added after this check, so the column that first crosses rect.Right
					// is still processed before the loop ends.
					if (left > rect.Right)
						break; //Oops, too wide already.

					if (col <= range.Right)
						left += GetColWidthInPoints(col);
				}

				if (top > rect.Bottom)
					break; //Oops, too tall already.

				// The extra row range.Bottom + 1 adds no height; its line lies on the bottom edge
				// of the last row.
				if (row <= range.Bottom)
					top += GetRowHeightInPoints(row);
			}
		}

		/// <summary>
		/// The same run-building walk as IndexOf, turned ninety degrees: column lines from
		/// range.Left to range.Right + 1, each scanned down its rows, drawing left borders and
		/// vertical gridlines. It also skips a line when the cell to the left (row, col - 1) is
		/// already in drawnCells. Through top and left it reports the position where the scan
		/// stopped.
		/// </summary>
		private void TestBitwiseNot(TXlsCellRange range, TUIRectangle rect, double width, TUIPen pen, TSpannedCells drawnCells, bool extendRight, out double top, out double left)
		{
			int col = range.Left;
			int row = 0;

			left = rect.Left;
			top = rect.Top;

			bool[] usedefault = new bool[range.RowCount + 1];
			// Indexed by row offset from range.Top; slot row - range.Top + 1 keeps the styles from
			// the previous column, and slot 0 stays default.
			Launchpad[] lastborders = new Launchpad[range.RowCount + 1];
			for (; col <= range.Right + 1; col++)
			{
				row = range.Top;
				top = rect.Top;

				double starttop = top;
				int startrow = row;
				bool lastcondition = false;
				TUIColor lastcolor = Colors.White;
				TFlxBorderStyle lastborder = TFlxBorderStyle.None;
				bool lastcell = false;
				int bottom = Math.Min(range.Bottom, FlxConsts.Max_Rows + 1);
				bool firstflag = false;
				for (; row <= bottom + 1; row++)
				{
					TXlsCellRange merged = null;
					bool hiddenRow = false;
					if (col <= FlxConsts.Max_Columns + 1 && row <= FlxConsts.Max_Rows + 1)
					{
						merged = GetSpan(row, col, out hiddenRow);
					}

					TUIColor color = gridLineColor;
					TFlxBorderStyle border = TFlxBorderStyle.Hair;
					bool condition = false;
					bool conditionNSI = false;
					bool nextcondition = false;
					TFlxBorders tmpborders = null;
					Launchpad previous;
					previous = default(Launchpad);

					if (row <= bottom)
					{
						bool movingv;
						TFlxBorders borders = ExecuteUndo(row, col, true, range, out movingv);
						tmpborders = borders;
						int actrow = row - range.Top + 1;
						// previous keeps this row's styles from the column to the left before the
						// overwrite; Substitute14 receives the cell above first and this value
						// second.
						previous = lastborders[actrow];
						lastborders[actrow].ErrorHandlers = borders.Left.Style;
						lastborders[actrow].OrderList = borders.Top.Style;

						conditionNSI = Substitute14(borders, ref lastborders[actrow - 1], ref previous, true, ref firstflag, out nextcondition);

						bool shouldDrawLeftBorder = printGridLines && !cellFormatCache.DumpSummary(xls, row, col - 1);
						if (movingv || usedefault[row - range.Top])
						{
							shouldDrawLeftBorder = false;
						}

						usedefault[row - range.Top] = movingv;
						// With extendRight the gridline on the right edge of the last column (col
						// = range.Right + 1) is included; the edge at range.Left gets only
						// explicit borders.
						int tmp = extendRight ? range.Right + 1 : range.Right;
						condition = shouldDrawLeftBorder && (col > range.Left && !(col > tmp));
						border = borders.Left.Style;
						if (border != TFlxBorderStyle.None)
						{
							color = ToUIColor(borders.Left.Color);
							condition = true;
						}

						// A cell whose left neighbour is already in drawnCells gets no left line
						// here, not even an explicit border; col > 1 avoids looking up column 0.
						if (col > 1 && condition && drawnCells.ContainsKey(IdMap0.SetSnapshot(row, col - 1)))
						{
							condition = false;
						}
					}
					else
						condition = false;

					if (merged != null && merged.Left < col) condition = false; //renders a merged cell once, even if it selects more than one.

					bool forceNewWinner = color != lastcolor || border != lastborder || conditionNSI;
					// Emits a vertical segment at x = left from starttop down to top, covering
					// startrow to row - 1.
					if (lastcell && (!condition || forceNewWinner))
					{
						//Renders old cell
						OnGetCompleted(
							startrow, col, row - 1, col, -1, range, TCellSide.LastPrimitive, pen, lastcolor, lastborder, left, starttop, left, top, false, lastcondition, nextcondition, rect.Left + rect.Right);
					}

					//Starting a new cell
					if (condition && (!lastcell || forceNewWinner))
					{
						starttop = top;
						startrow = row;

						bool dummy = false;
						if (tmpborders != null)
						{
							int ur = row - range.Top + 1;
							Substitute14(tmpborders, ref lastborders[ur - 1], ref previous, false, ref dummy, out lastcondition);
						}
					}

					lastcell = condition;
					lastcolor = color;
					lastborder = border;

					if (top > rect.Bottom)
						break; //Oops, too tall already.

					if (row <= range.Bottom)
						top += GetRowHeightInPoints(row);
				}

				if (left > rect.Right)
					break; //Oops, too wide already.

				if (col <= range.Right)
					left += GetColWidthInPoints(col);
			}
		}

		/// <summary>
		/// Inserts an image for printing.
		/// </summary>
		public static void DrawHeaderFooterImage(ExcelFile excelFile, IFlxGraphics g, THeaderAndFooterKind kind, THeaderAndFooterPos pos, 
			bool draw, double startHeaderLeft, double startHeaderTop, ref double headerSmallX, ref double headerSmallY, double headerImageScale)
		{
			try
			{
				THeaderOrFooterImageProperties prop = excelFile.GetHeaderOrFooterImageProperties(kind, pos);
				if (prop == null || prop.Anchor == null) return;

				// Anchor sizes are in units of 96 per inch and are scaled by PrintDpi and the
				// header scale. A 192 wide anchor at scale 1 gives 2 * PrintDpi.
				double headerWidth = prop.Anchor.Width / 96.0 * PrintDpi * headerImageScale;
				double headerHeight = prop.Anchor.Height / 96.0 * PrintDpi * headerImageScale;
				// The image goes to the right of what the line already holds (headerSmallX), with
				// its bottom edge on startHeaderTop and its body extending upward.
				TUIRectangle imageRectangle = new TUIRectangle(startHeaderLeft + headerSmallX, startHeaderTop - headerHeight, headerWidth, headerHeight);

				// These updates run when measuring and when drawing, so the caller's running line
				// width and height include the image either way.
				headerSmallX += headerWidth;
                if (headerHeight > headerSmallY) headerSmallY = headerHeight;

                TXlsImgType ImageFormat = TXlsImgType.Unknown;
                using (MemoryStream imageStream = new MemoryStream())
                {
                    excelFile.GetHeaderOrFooterImage(kind, pos, ref ImageFormat, imageStream);
                    if (imageStream != null && draw)
                    {
                        // Grayscale is requested when the workbook prints in black and white or
                        // the image itself is grayscale.
                        TShapeRenderer.GetTypeValue(g, prop.CropArea, prop.TransparentColor, prop.Brightness, prop.Contrast,
                            prop.Gamma, TUIColor.Empty, prop.BiLevel, excelFile.PrintBlackAndWhite || prop.Grayscale, imageRectangle, imageStream, null, false, false);
                    }
                }

			}
            catch (FileNotFoundException e)
            {
                // A missing image file is reported to trace listeners and skipped; other
                // exceptions propagate.
                if (FlexCelTrace.HasListeners) FlexCelTrace.Write(new TRenderErrorDrawingImageError(e.Message));
            }
		}

		/// <summary>
		/// Measures or draws the text of a header or footer, parsing its formatting codes.
		/// </summary>
		/// <param name="kind">Type of the Header or Footer</param>
		/// <param name="pos">First page/Even page/Odd Page</param>
		/// <param name="row">The page number being printed.</param>
		/// <param name="totalPages">Total number of pages.</param>
		/// <param name="text">Text for the Header/Footer</param>
		/// <param name="draw">True if we are drawing. Otherwise, we are calculating sizes only and the arrays are created.</param>
		/// <param name="documentEndLeft">Left position of the block.</param>
		/// <param name="documentEndTop">Top position of the block.</param>
		/// <param name="cachedHeadersLength">The width of each line.</param>
		/// <param name="hostAddress">The height of each line.</param>
		/// <param name="thingsToBeDone">The largest character width found in each line.</param>
		/// <param name="returnAlignment">The alignment of the block.</param>
		/// <param name="scale">Scale applied to fonts and images.</param>
		private void ScrollCanvas(THeaderAndFooterKind kind, THeaderAndFooterPos pos, int row, int totalPages, string text, bool draw,
			double documentEndLeft, double documentEndTop,
			ref double[] cachedHeadersLength, ref double[] hostAddress, ref double[] thingsToBeDone,
			THFlxAlignment returnAlignment, double scale)
		{
			// Read once, so date and time codes within one call agree.
			DateTime t = DateTime.Now;
			// The codes below change this font object's underline, style, name, size and colour as
			// they are read; cf is reopened after style, name and size changes.
			TFlxFont textFormat = xls.GetDefaultFont;
			string fontName = textFormat.Name;

			TUITextDecoration         decoration = ExcelFont.ConvertTextDecoration(textFormat);
			TUIFont cf = fontCache.OpenIfClosed(textFormat, scale);
            TUIColor color = Colors.Black;

            // The trailing '&' makes the last text segment end at a delimiter, so it is measured
            // or drawn like the others.
            string header = text + "&";
			string fld = string.Empty;
			int currentStart = 0;

			bool putunder = false;
			bool putdoubleunderline = false;
			bool refOdd = false;
			bool refEven = false;
			bool isitalic = false;
			bool isbold = false;
			bool grayloss = false;

			// Measuring mode creates fresh arrays for ten lines; drawing mode relies on the values
			// a measuring call left in them.
			if (!draw)
			{
				cachedHeadersLength = new double[10];
				hostAddress = new double[10];
				thingsToBeDone = new double[10];
			}

			double offsetY = 0;
			double currentwidth = 0;
			double currentheight = 0;
			int fontchangecount = 0;
			int headernum = 0;

			do
			{
				double documentEndLeftAdjusted = documentEndLeft;
				// Alignment uses the full line width from measuring: right alignment starts at
				// documentEndLeft minus the width, centre at minus half. Example: width 100 at 500
				// gives 400 or 450. In measuring mode the widths are partial, but nothing is
				// drawn.
				if (returnAlignment == THFlxAlignment.right)
				{
					documentEndLeftAdjusted = documentEndLeft - cachedHeadersLength[headernum];
				}
                else if (returnAlignment == THFlxAlignment.center)
                {
                    documentEndLeftAdjusted -= (cachedHeadersLength[headernum] / 2);
                }

				// fontchangecount is 1 only after "&&", so the search skips the second '&' and
				// keeps it as literal text. Example: "A&&B" plus the sentinel gives segment "A",
				// then the '&' code, then a search from index 3 that finds the sentinel at 4,
				// giving segment "&B".
				int end = header.IndexOfAny(new char[] { '&', '\n' }, currentStart + fontchangecount);

				if (end < 0) return;
				
				fontchangecount = 0;

                // fld holds a field value set by the previous code, placed in front of the literal
                // text that follows it.
                TTextAndUnicodeInfo chars = new TTextAndUnicodeInfo(new TRichString(fld + header.Substring(currentStart, end - currentStart), ValidateResult.GetStringIndex<TRTFRun>(), xls), TFlxReadingOrder.Context); 

				TFlxFont fformat = null;
				double charwidth = 0;
                TUIFont fcf = cf;
                // Under the X or Y codes the segment uses a font two thirds the size, rounded in
                // twentieths of a point: 220 (11 pt) becomes 147.
                if (refEven || refOdd)
				{
					fformat = (TFlxFont)textFormat.Clone();
					fformat.Size20 = (int)Math.Round(fformat.Size20/1.5);
					fcf = fontCache.OpenIfClosed(fformat, scale);
				}

                TUISize s = ValidateTag(fcf, chars, out charwidth);

				// Tracks the line's widest character; in drawing mode the slot already holds the
				// measured maximum.
				if (thingsToBeDone[headernum] < charwidth)
					thingsToBeDone[headernum] = charwidth;

				if (draw)
				{
					double baselineShift = 0;

					double locDocEndTop;
                    double locDocEndLeft;
                    // Y shifts the baseline by the Mg height / 2.5 and X by minus the Mg height /
                    // 1.5.
                    if (refOdd)
                    {
                        TUISize mgSize = this.canvas.MeasureString(TTextAndUnicodeInfo.Mg, fcf, null);
                        baselineShift = (mgSize.Height) / 2.5;
                    }
                    if (refEven)
                    {
                        TUISize mgSize = this.canvas.MeasureString(TTextAndUnicodeInfo.Mg, fcf, null);
                        baselineShift = -mgSize.Height / 1.5;
                    }

                    // A segment whose character width is below the line's widest moves by the
                    // difference: its vertical position is top + offsetY minus (line maximum - its
                    // own width).
                    double locDocEndAdjust = (thingsToBeDone[headernum] - charwidth);
					locDocEndTop = documentEndTop + offsetY;
					// The horizontal position advances by the width already placed on the line,
					// through canvas.IncX with the segment's reading order.
					locDocEndLeft = documentEndLeftAdjusted + canvas.IncX(currentwidth, chars.DefinedReadingOrder());

					TTextRenderer.DrawTextLine(xls, canvas, fontCache, scale, fcf, decoration, color, locDocEndLeft,
                        cachedHeadersLength[headernum], locDocEndTop - locDocEndAdjust, baselineShift, TTextRenderer.ToVisualOrder(chars, printOverflow,
                        xls, fcf, decoration, color, 1 / scale), 0, 0, null, 1.0);
                }
				
				// A field value is used only once, with the segment right after its code.
				fld = string.Empty;

				currentwidth += s.Width;
				
				if (!draw)
					cachedHeadersLength[headernum] = currentwidth;

				if (s.Height > currentheight)
					currentheight = s.Height;

				if (!draw)
					hostAddress[headernum] = currentheight;

				// Steps past the delimiter just found, so the character before currentStart is
				// that '&' or newline.
				currentStart = end + 1;

				if (header[currentStart - 1] == '\n')
				{
					// offsetY grows by the height of the next line times the line spacing; in
					// measuring mode that slot is still zero.
					if (headernum + 1 < hostAddress.Length)
					{
						offsetY += hostAddress[headernum + 1] * xls.Linespacing;
					}
					currentwidth = 0;
					currentheight = 0;

                    headernum++;
					// When the line count outgrows the arrays, all three grow by ten slots and
					// keep their values; they are ref parameters, so the caller receives the
					// larger arrays.
					if (headernum >= cachedHeadersLength.Length)
					{
						double[] a;

						a = new double[cachedHeadersLength.Length + 10];
						Array.Copy(cachedHeadersLength, 0, a, 0, cachedHeadersLength.Length);
						cachedHeadersLength = a;
					
						a = new double[hostAddress.Length + 10];
						Array.Copy(hostAddress, 0, a, 0, hostAddress.Length);
						hostAddress = a;
					
						a = new double[thingsToBeDone.Length + 10];
						Array.Copy(thingsToBeDone, 0, a, 0, thingsToBeDone.Length);
						thingsToBeDone = a;
					}
				}
				else if (currentStart < header.Length)
				{
					// U toggles single underline and cancels double. E turns double off only when
					// double is on and single is not, and otherwise sets double. Example: "&E&E"
					// gives double then none; "&U&E" gives single then double.
					if (header[currentStart] == 'U')
					{
						if (putunder)
						{
							textFormat.Underline = TFlxUnderline.None;
                            decoration = decoration.WithUnderline(TUIUnderline.None);
						}
						else
						{
							textFormat.Underline = TFlxUnderline.Single;
                            decoration = decoration.WithUnderline(TUIUnderline.Single);
						}
						putdoubleunderline = false;
						putunder = !putunder;

						currentStart++;
					}
					else if (header[currentStart] == 'E')
					{
						if (putdoubleunderline && !putunder)
						{
							textFormat.Underline = TFlxUnderline.None;
                            decoration = decoration.WithUnderline(TUIUnderline.None);
						}
						else
						{
							textFormat.Underline = TFlxUnderline.Double;
                            decoration = decoration.WithUnderline(TUIUnderline.Double);
						}
						putunder = false;
						putdoubleunderline = !putdoubleunderline;

						currentStart++;
					}
					else if (header[currentStart] == 'S')
					{
						if (grayloss)
						{
							textFormat.Style &= ~TFlxFontStyles.StrikeOut;
                            decoration = decoration.WithStrikeout(TUIStrikeout.None);
						}
						else
						{
							textFormat.Style |= TFlxFontStyles.StrikeOut;
                            decoration = decoration.WithStrikeout(TUIStrikeout.Single);
						}
						grayloss = !grayloss;

						currentStart++;
					}
					else if (header[currentStart] == 'B' || header[currentStart] == 'b')
					{
						// Bold and italic codes accept either case, toggle the style and reopen
						// cf; underline and strikeout change only the decoration, so cf is not
						// reopened for them.
						if (isbold)
						{
							textFormat.Style &= ~TFlxFontStyles.Bold;
						}
						else
						{
							textFormat.Style |= TFlxFontStyles.Bold;
						}
						cf = fontCache.OpenIfClosed(textFormat, scale);

						isbold = !isbold;
						currentStart++;
					}
					else if (header[currentStart] == 'I' || header[currentStart] == 'i')
					{
						if (isitalic)
						{
							textFormat.Style &=  ~TFlxFontStyles.Italic;
						}
						else
						{
							textFormat.Style |= TFlxFontStyles.Italic;
						}
						cf = fontCache.OpenIfClosed(textFormat, scale);
						isitalic = !isitalic;

						currentStart++;
					}
					else if (header[currentStart] == 'Y')
					{
						// Y and X each toggle their own flag and clear the other, so at most one
						// applies to the next segment.
						refOdd = !refOdd;
						refEven = false;

						currentStart++;
					}
					else if (header[currentStart] == 'X')
					{
						refEven = !refEven;
						refOdd = false;

						currentStart++;
					}
					else if (header[currentStart] == 'G')
					{
                        // The image's size is added to the running line width and height;
                        // measuring mode stores them at once because no text segment has to follow
                        // on this line.
                        DrawHeaderFooterImage(xls, canvas, kind, pos, draw, documentEndLeftAdjusted, documentEndTop + offsetY, ref currentwidth, ref currentheight, scale);
						if (!draw)
						{
							cachedHeadersLength[headernum] = currentwidth;
							hostAddress[headernum] = currentheight;
						}
						currentStart++;
					}
					else if (header[currentStart] == '"')
					{
						// Expects "name,style". A name of "-" keeps the default font name, and a
						// missing comma means an empty style, which clears bold and italic. Bold
						// and Italic match case-sensitively anywhere in the style. Without a
						// closing quote nothing changes, and parsing resumes after the opening
						// quote.
						currentStart++;
						end = header.IndexOf('\"', currentStart);
						if (end >= 0)
						{
							string name = string.Empty;
							string style = string.Empty;

							int first = header.IndexOf(',', currentStart, end - currentStart);
							if (first >= 0)
							{
								name = header.Substring(currentStart, first - currentStart);
								style = header.Substring(first + 1, end - first - 1);
								if (name != null && name.Trim() == "-")
								{
									name = fontName;
								}
							}
							else
							{
								name = header.Substring(currentStart, end - currentStart);
							}

							if (style.IndexOf("Bold", StringComparison.Ordinal) >= 0)
							{
								isbold = true;
								textFormat.Style |= TFlxFontStyles.Bold;
							}
							else
							{
								textFormat.Style &=  ~TFlxFontStyles.Bold;
								isbold = false;
							}

							if (style.IndexOf("Italic", StringComparison.Ordinal) >= 0)
							{
								textFormat.Style |= TFlxFontStyles.Italic;
								isitalic = true;
							}
							else
							{
                                textFormat.Style &=  ~TFlxFontStyles.Italic;
								isitalic = false;
							}

							textFormat.Name = name;
							cf = fontCache.OpenIfClosed(textFormat, scale);

							currentStart = end + 1;
						}
					}
					else if (header[currentStart] >= '0' && header[currentStart] <= '9')
					{
						// Reads all consecutive digits as a point size stored in twentieths: "&14"
						// sets Size20 to 280.
						int size = 0;
						do
						{
							size = size*10 + (header[currentStart] - '0');
							currentStart++;
						} while (currentStart < header.Length && header[currentStart] >= '0' && header[currentStart] <= '9');
						

						textFormat.Size20 = size*20;
						cf = fontCache.OpenIfClosed(textFormat, scale);
					}
					else if (header[currentStart] == 'K')
					{
						textFormat.Color =  THtmlColors.RestartProcess(header, ref currentStart);
						// The text color is applied only when blackAndWhite is false; otherwise
						// the parsed color is stored in the font but the drawing color is left as
						// it was.
						if (!blackAndWhite)
						{
							color = textFormat.Color.ToColor(xls);
						}
					}
					else if (header[currentStart] == '&')
					{
						// Leaves currentStart on the second '&' so it becomes the first character
						// of the next segment.
						fontchangecount = 1;
					}
					else if (header[currentStart] == 'A')
					{
						currentStart++;
						fld = xls.SheetName;
					}
					else if (header[currentStart] == 'D')
					{
						currentStart++;
						fld = t.Date.ToShortDateString();
					}
					else if (header[currentStart] == 'T')
					{
						currentStart++;
						fld = t.ToShortTimeString();
					}
					else if (header[currentStart] == 'P')
					{
						currentStart++;
						// The page number is row shifted by the first page number: with
						// PrintFirstPageNumber 5, row 1 shows 5 and row 3 shows 7; when it is
						// unset, row is shown as is.
						fld = ((xls.PrintFirstPageNumber.HasValue? xls.PrintFirstPageNumber.Value -1 : 0) + row).ToString(CultureInfo.CurrentCulture);
					}
					else if (header[currentStart] == 'N')
					{
						currentStart++;
						fld = totalPages.ToString(CultureInfo.CurrentCulture);
					}
					else if (header[currentStart] == 'F')
					{
						currentStart++;
						// Only the file name, without its directory.
						fld = Path.GetFileName(xls.ActiveFileName);
					}
					else if (header[currentStart] == 'Z')
					{
						currentStart++;
						// A workbook never saved or opened from a stream has no file name, and so no path.
						fld = string.IsNullOrEmpty(xls.ActiveFileName) ? string.Empty : Path.GetDirectoryName(Path.GetFullPath(xls.ActiveFileName)) + Path.DirectorySeparatorChar;
					}
					else
					{
						// An unknown code letter is consumed and ignored.
						currentStart++;
					}
				}

			} while (currentStart < header.Length);
		}

        /// <summary>
        /// Returns 0 for a null or empty array. When the flag is set it returns the negated sum of
        /// every entry but the first, otherwise the first entry. Example: {3, 4, 5} gives -9 with
        /// the flag and 3 without.
        /// </summary>
        private static double HighlightUpTo(double[] thisIDtype, bool leftBorderDrawsOnFirst)
        {
            if (thisIDtype == null || thisIDtype.Length == 0) return 0;
		    if (leftBorderDrawsOnFirst)
			{
				double ret = 0;
				for (int i = 1; i < thisIDtype.Length; i++)
				{
					 ret += thisIDtype[i];
				}

				return -ret;
			}
	
			return thisIDtype[0];
		}
	}
}
