/*
 * Draws a page's header and footer text and images, the background fills of a cell range, and the
 * link and comment regions over that range. Each header or footer is split into left, center and
 * right sections. Each section goes through BuildBehavior twice: a measuring pass fills per-line
 * width, height and image arrays, and a drawing pass uses those arrays to align lines and place
 * runs. ArrayOrder places &G images and shares the running line width and height through ref
 * parameters. Cell fills merge neighbouring cells with matching fills into rectangles and record
 * them in a TokenInfo so later rows skip covered cells.
 */
using System;
using System.Globalization;
using System.IO;
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.Pdf;
using FlexCel.Report;

namespace FlexCel.Render
{
	#region ExcelRenderer
   internal partial class NancyContext : ServiceRemoved
	{		
		#region ResultsPerPage
			
		/// <summary>
		/// Places one header or footer image at the current text position. The anchor size is
		/// divided by 96 and scaled by ConfigItems and zoom, so a 192-wide anchor at zoom 1 gives 2
		/// * ConfigItems. totalWidth and maxHeight grow in both passes so the image counts toward
		/// the line size, but the image is drawn only when doAdvance is true. The rectangle's
		/// bottom edge sits at lastY. A FileNotFoundException is swallowed and reported only when
		/// the trace flag is set.
		/// </summary>
		public static void ArrayOrder(ExcelFile xls, SeatQuantity testResult, THeaderAndFooterKind hfKind, THeaderAndFooterPos thfPos, bool doAdvance, double baseX, double lastY, ref double totalWidth, ref double maxHeight, double zoom)
		{
			try
			{
				THeaderOrFooterImageProperties hp = xls.GetHeaderOrFooterImageProperties(hfKind, thfPos);
				// With no properties or no anchor, the image takes no space and the running width
				// stays unchanged.
				if (hp == null || hp.Anchor == null) return;

				double imgWidth = hp.Anchor.Width / 96d * ConfigItems * zoom;
				double imgHeight = hp.Anchor.Height / 96d * ConfigItems * zoom;

				TUIRectangle outputArea = new TUIRectangle(baseX + totalWidth, lastY - imgHeight, imgWidth, imgHeight);
				totalWidth += imgWidth;
				if (imgHeight > maxHeight) maxHeight = imgHeight;

				TXlsImgType imgType = TXlsImgType.Unknown;
				using (MemoryStream streamW = new MemoryStream())
				{
					xls.GetHeaderOrFooterImage(hfKind, thfPos, ref imgType, streamW);
					if (streamW != null && doAdvance)
					{
						ImportExpr.ReadBackward(testResult, hp.CropArea, hp.TransparentColor, hp.Brightness, hp.Contrast, hp.Gamma, TUIColor.Empty, hp.BiLevel, xls.PrintBlackAndWhite || hp.Grayscale, outputArea, streamW, null, false, false);
					}
				}
			}			
			catch (FileNotFoundException ex)
			{
				if (FlexCelTrace.SubProperty1)
				{
					FlexCelTrace.TestLengthTwo(new TRenderErrorDrawingImageError(ex.Message));
				}
			}
		}

		/// <summary>
		/// Parses a header or footer section in which '&amp;' starts a format or field code and
		/// '\n' starts a new line. With doAdvance false, it allocates fresh arrays and records for
		/// each line i its cumulative width, its tallest run and its largest extra image value.
		/// With doAdvance true, it must get the arrays from a measuring call on the same string,
		/// because it reads Widths[i] to align each line. Font and decoration state changes as
		/// codes are met and applies to every later run.
		/// </summary>
		private void BuildBehavior(THeaderAndFooterKind hfKind, THeaderAndFooterPos thfPos, int headerFooterIndex, int wExtra, string hf, bool doAdvance, double baseX, double lastY, ref double[] Widths, ref double [] Heights , ref double[] Imgs, THFlxAlignment alignment, double zoom)
		{
			// Captured once per call, so &D and &T inside one section use the same moment.
			DateTime todaysDate = DateTime.Now;			
			TFlxFont fnt = Committing.GetDefaultFont;
			string defaultFontName = fnt.Name;

			TUITextDecoration decoration = ExcelFont.ConvertTextDecoration(fnt);
			TUIFont tUIFnt = PropertyTest.SchedulePurge(fnt, zoom);
			TUIColor textColor = Colors.Black;

            // The trailing '&' makes sure the final text run ends at a delimiter, so IndexOfAny
            // finds it and the tail is drawn instead of being dropped by the early return.
            string hfWork = hf + "&";
			string someString = string.Empty;			
			int beginWith = 0;

			bool underline = false;
			bool doubleUnderline = false;
			bool bold = false;
			bool italic = false;
			bool subScript = false;
			bool superScript = false;			
			bool strikethrough = false;
		
			if (!doAdvance)
			{
				Widths = new double[10];
				Heights = new double[10];
				Imgs = new double[10];
			}

			double heightExtra = 0;

			double totalWidth = 0;
			double maxHeight = 0;
            int charSkip = 0;	
			int i = 0;
			do
			{
              
				// Uses the width measured in the first pass. For example, a centered line with
				// Widths[i]=100 and baseX=300 starts at 250. In the measuring pass the arrays are
				// still zero, so the start is just baseX.
				double headerXPos = baseX;
				if (alignment == THFlxAlignment.right)
				{
					headerXPos = baseX - Widths[i];
				}
				else if (alignment == THFlxAlignment.center)
				{
					headerXPos = baseX - Widths[i] / 2;
				}

				// charSkip is 1 only after "&&". The search then begins past the second '&', and
				// that '&' stays at the start of the next substring as literal text. For "a&&b",
				// the runs are "a" and "&b".
				int newPos = hfWork.IndexOfAny(new char[]{'&', '\n'}, beginWith + charSkip);
                // Ends parsing when no delimiter remains. This can happen when the string ends in
                // "&&".
                if (newPos < 0) return;				
                
				charSkip = 0;
				// someString carries a field value such as the page number or date, which is
				// prepended to the text that follows it and cleared after use.
				DefRangeSym aRichText = new DefRangeSym(new TRichString(someString + hfWork.Substring(beginWith, newPos - beginWith), CustomLanguage.AppendLabel<TRTFRun>(), Committing), TFlxReadingOrder.Context);
				double extraImg = 0;

				TUIFont font2AddOn = tUIFnt;
				// Sub- and superscript runs use a font two thirds the size. For example, Size20
				// 300 (15 pt) becomes 200.
				if (subScript || superScript)
				{
					TFlxFont newF = (TFlxFont)fnt.Clone();
					newF.Size20 = (int)Math.Round((double)newF.Size20 / 1.5);						
					font2AddOn = PropertyTest.SchedulePurge(newF, zoom);
				}

				TUISize currSize = TestOutReplace(font2AddOn, aRichText , out extraImg);
				// Imgs[i] keeps the largest extra value reported on the line, so every run on the
				// line can be shifted against it.
				if (Imgs[i] < extraImg) Imgs[i] = extraImg;

				if (doAdvance)
				{
					double deltaS = 0;
					// Superscript raises the run by height/2.5, and subscript lowers it by
					// height/1.5.
					if (superScript) deltaS = ZeroPosition.TransformLock(DefRangeSym.NegativeOne, font2AddOn, null).Height/2.5;
					if (subScript) deltaS = -ZeroPosition.TransformLock(DefRangeSym.NegativeOne, font2AddOn, null).Height/1.5;

					// A run whose extra value is smaller than the line's largest is shifted by the
					// difference, so all runs on the line share one baseline.
					double extraY = (Imgs[i] - extraImg);
					double xExtra2 = headerXPos + ZeroPosition.AddOptional(totalWidth, aRichText.RemoveEffect()); 
					BlobRequest.Recall(Committing, ZeroPosition, PropertyTest, zoom, font2AddOn, decoration, textColor, xExtra2, Widths[i], lastY + heightExtra - extraY, deltaS, BlobRequest.TryFindParent(aRichText, StatsPeriodSec, HasFile, font2AddOn, decoration, textColor, 1d / zoom), 0, 0, null, 1d);
				}

				someString = string.Empty;


				// Widths[i] is cumulative, so after the last run it holds the full line width that
				// the drawing pass uses for alignment.
				totalWidth += currSize.Width;
				if (!doAdvance) Widths[i] = totalWidth;

				if(currSize.Height > maxHeight) maxHeight = currSize.Height;
				if (!doAdvance) Heights[i] = maxHeight;
								
				beginWith = newPos + 1;
				// On a newline, the y offset advances by the next line's measured height times the
				// line spacing. In the measuring pass those heights are still zero, so only the
				// drawing pass moves down. The arrays grow in steps of 10 once the line count
				// reaches their length.
				if (hfWork[beginWith-1] == '\n')
				{
					if (i + 1 < Heights.Length) heightExtra += Heights[i + 1] * HasFile.Linespacing;
					totalWidth = 0;
					maxHeight = 0;
					i++;
					if (i >= Widths.Length)
					{
						double[] aa = new double[Widths.Length + 10];
						Array.Copy(Widths, 0, aa, 0, Widths.Length);
						Widths = aa;

						aa = new double[Heights.Length + 10];
						Array.Copy(Heights, 0, aa, 0, Heights.Length);
						Heights = aa;

						aa = new double[Imgs.Length + 10];
						Array.Copy(Imgs, 0, aa, 0, Imgs.Length);
						Imgs = aa;
					}
				}
				else if (beginWith < hfWork.Length)
				{
					// &U toggles single underline, and also clears the double-underline state.
					if (hfWork[beginWith] == 'U')
					{
						if (underline)
						{
							fnt.Underline = TFlxUnderline.None;
							decoration = decoration.WithUnderline(TUIUnderline.None);
						}
						else
						{
							fnt.Underline = TFlxUnderline.Single;
							decoration = decoration.WithUnderline(TUIUnderline.Single);
						}
						doubleUnderline = false;
						underline = !underline;
						beginWith++;
					}
					else if (hfWork[beginWith] == 'E')
					{
						// &E toggles double underline. After &U, the single state is cleared, so
						// &U&E ends with double underline.
						if (doubleUnderline && !underline)
						{
							fnt.Underline = TFlxUnderline.None;
							decoration = decoration.WithUnderline(TUIUnderline.None);
						}
						else
						{
							fnt.Underline = TFlxUnderline.Double;
							decoration = decoration.WithUnderline(TUIUnderline.Double);
						}
						underline = false;
						doubleUnderline = !doubleUnderline;
						beginWith++;
					}
					else if (hfWork[beginWith] == 'S')
					{
						// &S toggles strikethrough through both the font style and the drawing
						// decoration.
						if (strikethrough)
						{
							fnt.Style &= ~(TFlxFontStyles.StrikeOut);
							decoration = decoration.WithStrikeout(TUIStrikeout.None);
						}
						else
						{
							fnt.Style |= TFlxFontStyles.StrikeOut;
							decoration = decoration.WithStrikeout(TUIStrikeout.Single);
						}
						strikethrough = !strikethrough;
						beginWith++;
					}
					else if (hfWork[beginWith] == 'B' || hfWork[beginWith] == 'b')
					{
						// Bold and italic change the font metrics, so tUIFnt is rebuilt for
						// measuring and drawing. Underline and strike only change the decoration.
						if (bold)
							fnt.Style &= ~(TFlxFontStyles.Bold);								
						else
							fnt.Style |= TFlxFontStyles.Bold;

                        tUIFnt = PropertyTest.SchedulePurge(fnt, zoom);
                        bold = !bold;
                        beginWith++;
					}
					else if (hfWork[beginWith] == 'I' || hfWork[beginWith] == 'i')
					{
                        if (italic)
                            fnt.Style &= ~(TFlxFontStyles.Italic);
                        else
                            fnt.Style |= TFlxFontStyles.Italic;

                        tUIFnt = PropertyTest.SchedulePurge(fnt, zoom);
                        italic = !italic;
						beginWith++;
					}
					else if (hfWork[beginWith] == 'Y')
					{
						// &Y and &X exclude each other: turning one on turns the other off.
						superScript = !superScript;
						subScript = false;
						beginWith++;
					}
					else if (hfWork[beginWith] == 'X')
					{
						subScript = !subScript;
						superScript = false;
						beginWith++;
					}
					else if (hfWork[beginWith] == 'G')
					{
						// &G inserts the section's image at the current x. In the measuring pass,
						// the line's width and height are updated so the image is included in
						// alignment.
						ArrayOrder(Committing, ZeroPosition, hfKind, thfPos, doAdvance, headerXPos, lastY + heightExtra, ref totalWidth, ref maxHeight, zoom);
						
						if (!doAdvance)
						{
							Widths[i] = totalWidth;					
							Heights[i] = maxHeight;
						}
						beginWith++;
					}
					else if (hfWork[beginWith] == '"')
					{
						// &"Name,Style" sets the font. A name of "-" means the default font name
						// captured at the start. "Bold" and "Italic" are searched case-sensitively
						// in the style, and a style without them clears those flags. Without a
						// comma, the style is empty and both flags are cleared. Without a closing
						// quote, parsing continues after the quote as plain text.
						beginWith++;
						newPos = hfWork.IndexOf('"', beginWith);

						if (newPos >= 0)
						{
						    string title = string.Empty;
						    string style = string.Empty;
							int comma = hfWork.IndexOf(',', beginWith, newPos - beginWith);
							if (comma >= 0)
							{
                                title = hfWork.Substring(beginWith, comma - beginWith);
                                style = hfWork.Substring(comma + 1, newPos - comma - 1);
								
                                if (title != null && title.Trim() == "-")
								{
                                    title = defaultFontName;
								}
							}
							else
							{
                                title = hfWork.Substring(beginWith, newPos - beginWith);							
							}

							if (style.IndexOf("Bold", StringComparison.Ordinal) >= 0)
							{
								bold = true;
								fnt.Style |= TFlxFontStyles.Bold;
							}
							else
							{
								fnt.Style &= ~(TFlxFontStyles.Bold);
								bold = false;
							}

							if (style.IndexOf("Italic", StringComparison.Ordinal) >= 0)
							{
								fnt.Style |= TFlxFontStyles.Italic;
								italic = true;
							}
							else
							{
								fnt.Style &= ~(TFlxFontStyles.Italic);
								italic = false;
							}

							fnt.Name = title;
                            tUIFnt = PropertyTest.SchedulePurge(fnt, zoom);
							beginWith = newPos + 1;
						}
					}
					else if (hfWork[beginWith] >= '0' && hfWork[beginWith] <= '9')
					{
						// A run of digits sets the size in points, stored in twentieths. For
						// example, &12 gives Size20 240.
						int n = 0;
						do
						{
							n = n * 10 + hfWork[beginWith] - '0';
							beginWith++;
						} while (beginWith < hfWork.Length && hfWork[beginWith] >= '0' && hfWork[beginWith] <= '9');
						fnt.Size20 = n * 20;
						tUIFnt = PropertyTest.SchedulePurge(fnt, zoom);
					}
					else if (hfWork[beginWith] == 'K')
					{
						fnt.Color = THtmlColors.GetResults(hfWork, ref beginWith); //doesn't add 1 to beginWith, because the color might not be found.
						// When LassoPolygon is set, the font color is stored but the drawn text
						// color is not changed.
						if (!LassoPolygon)
                            textColor = fnt.Color.ToColor(HasFile);
					}
					else if (hfWork[beginWith] == '&')
					{
                        charSkip = 1;					
					}
					else if (hfWork[beginWith] == 'A')
					{
						beginWith++;
						someString = HasFile.SheetName;
					}
					else if (hfWork[beginWith] == 'D')
					{
						beginWith++;
						someString = todaysDate.Date.ToShortDateString();
					}
					else if (hfWork[beginWith] == 'T')
					{
						beginWith++;
						someString = todaysDate.ToShortTimeString();
					}
					else if (hfWork[beginWith] == 'P')
					{
						beginWith++;
                        // The page field is headerFooterIndex offset by the first page number
                        // minus one. With first page 5 and index 1, it prints 5; with no first
                        // page set, it prints the index.
                        someString = ((Committing.PrintFirstPageNumber.HasValue ? Committing.PrintFirstPageNumber.Value - 1 : 0) + headerFooterIndex).ToString(CultureInfo.CurrentCulture);
					}
					else if (hfWork[beginWith] == 'N')
					{
						beginWith++;
						// &N prints wExtra, which IsDeleteLeft passes in as the page count.
						someString = wExtra.ToString(CultureInfo.CurrentCulture);
					}
					else if (hfWork[beginWith] == 'F')
					{
						beginWith++;
						someString = Path.GetFileName(Committing.ActiveFileName);
					}
					else if (hfWork[beginWith] == 'Z' )
					{
						beginWith++;
						// &Z yields the full directory with a trailing separator, or an empty
						// string when there is no active file name.
						someString = string.IsNullOrEmpty(Committing.ActiveFileName) ? string.Empty : Path.GetDirectoryName(Path.GetFullPath(Committing.ActiveFileName)) + Path.DirectorySeparatorChar;
					}					
					else beginWith++; 
				}

			} while (beginWith < hfWork.Length);
		}

		/// <summary>
		/// Computes the y adjustment applied to a section's first line from the measured line
		/// heights. For headers (subSkip false), it returns the first line's height so text sits
		/// below the header position. For footers, it returns minus the sum of the lines after the
		/// first, so the block grows upward. Heights [12,10,14] give -24. Unused array slots are
		/// zero, so they add nothing.
		/// </summary>
		private static double PickMin(double[] ar, bool subSkip)
		{
			if (ar == null || ar.Length == 0) return 0;
			if (subSkip) 
			{
				double tot = 0;
				for (int i = 1; i < ar.Length; i++)
				{
					tot += ar[i];
				}
				return - tot;
			}
			else
			{
				return ar[0];
			}
		}

		/// <summary>
		/// Splits the header or footer code into left, center and right sections, and measures then
		/// draws each one. firstPos is 0 for headers and 3 for footers, and the +1 and +2 offsets
		/// select the center and right image positions. Left and right sections are inset by
		/// secFirst from the area edges, and center is the midpoint. Each measuring call allocates
		/// new arrays, so PickMin always sees the heights of the section about to be drawn.
		/// </summary>
		protected void IsDeleteLeft(THeaderAndFooterKind hfKind, int firstPos, TUIRectangle po, double offsetX, string h, int pageNumber, int pageCount, double topY, bool ad, double printz, double secFirst)
		{
            string left = string.Empty;
			string center = string.Empty;
            string right = string.Empty;

            Committing.FillPageHeaderOrFooter(h, ref left, ref center, ref right);
			double lx = po.Left + secFirst - offsetX;
			double[] w1 = null;
			double[] h1 = null;
			double[] i1 = null;

            BuildBehavior(hfKind, (THeaderAndFooterPos)firstPos, pageNumber, pageCount, left, false, 0, 0, ref w1, ref h1, ref i1, THFlxAlignment.left, printz);
			BuildBehavior(hfKind, (THeaderAndFooterPos)firstPos, pageNumber, pageCount, left, true, lx, topY + PickMin(h1, ad), ref w1, ref h1, ref i1, THFlxAlignment.left, printz);

            BuildBehavior(hfKind, (THeaderAndFooterPos)(firstPos + 1), pageNumber, pageCount, center, false, 0, 0, ref w1, ref h1, ref i1, THFlxAlignment.center, printz);
            BuildBehavior(hfKind, (THeaderAndFooterPos)(firstPos + 1), pageNumber, pageCount, center, true, (po.Right + po.Left) / 2 - offsetX, topY + PickMin(h1, ad), ref w1, ref h1, ref i1, THFlxAlignment.center, printz);

            BuildBehavior(hfKind, (THeaderAndFooterPos)(firstPos + 2), pageNumber, pageCount, right, false, 0, 0, ref w1, ref h1, ref i1, THFlxAlignment.right, printz);
            BuildBehavior(hfKind, (THeaderAndFooterPos)(firstPos + 2), pageNumber, pageCount, right, true, po.Right - secFirst - offsetX, topY + PickMin(h1, ad), ref w1, ref h1, ref i1, THFlxAlignment.right, printz);
		}

		/// <summary>
		/// Draws the header and footer of one page, clipped to headerClip. The finally block
		/// restores the print-area clip even when drawing throws. With AlignMargins, the horizontal
		/// extent comes from the print area and the side margin is 0; otherwise the full page width
		/// is used with a 54 margin. Each part is drawn between AnchorDeleted and InvocableRule
		/// calls and is skipped when OutputStates hides it.
		/// </summary>
		private void AsInsert(TUIRectangle pageArea, int pageNumber, int pageCount, TUIRectangle printArea, TUIRectangle headerClip)
		{
			try
			{
				THeaderAndFooter hf = Committing.GetPageHeaderAndFooter();
				string header = hf.GetHeader(pageNumber);
				string footer = hf.GetFooter(pageNumber);
				THeaderAndFooterKind hfKind = hf.GetHeaderAndFooterKind(pageNumber);
				if (footer.Length == 0 && header.Length == 0) return;

				ZeroPosition.SearchMulti(headerClip);
				// Only positive offsets are applied, after dividing by 100 and scaling by
				// ConfigItems.
				double xOffset = Mta2sta.Left > 0 ? Mta2sta.Left / 100d * ConfigItems : 0;
				double yOffset = Mta2sta.Top > 0 ? Mta2sta.Top / 100d * ConfigItems : 0;

				TUIRectangle hfArea = pageArea;
				if (hf.AlignMargins)
				{
					hfArea.X = printArea.X;
					hfArea.Width = printArea.Width;
				}

				double scale = hf.ScaleWithDoc ? TrialsCount : 1;
				double sideMargin = hf.AlignMargins ? 0 : 54;

				if ((OutputStates & THidePrintObjects.Headers) == 0) //if we don't hide headers
				{
					ZeroPosition.AnchorDeleted(PUTAttribute.IsDropped, null);
					IsDeleteLeft(hfKind, 0, hfArea, xOffset, header, pageNumber, pageCount, pageArea.Top + Loader.Header * ConfigItems - yOffset, false, scale, sideMargin);
					ZeroPosition.InvocableRule();
				}

				if ((OutputStates & THidePrintObjects.Footers) == 0) //if we don't hide footers
				{
					ZeroPosition.AnchorDeleted(PUTAttribute.CryptoPassword, null);
					// The footer baseline is measured up from the page bottom, and PickMin with ad
					// true then stacks earlier lines above it.
					IsDeleteLeft(hfKind, 3, hfArea, xOffset, footer, pageNumber, pageCount, pageArea.Top + pageArea.Height - Loader.Footer * ConfigItems - yOffset, true, scale, sideMargin);
					ZeroPosition.InvocableRule();
				}
			}
			finally
			{
				ZeroPosition.SearchMulti(printArea);
			}
		}
		#endregion

		#region Cell fills
		/// <summary>
		/// Decides whether a cell's fill can join the block started at the first cell. Gradient
		/// cells join only when they lie in the table that contains the first cell and have the
		/// same gradient, so a gradient can span a table. Other fills need the same pattern and the
		/// same foreground and background colors.
		/// </summary>
		private bool DoAddTask(int firstRow, int firstCol, int row, int col, TFlxFormat firstFormat, TFlxFormat format)
		{
			if (firstFormat.FillPattern.Pattern == TFlxPatternStyle.Gradient)
			{
				TTableDefinition table = HasFile.GetTableAtCell(HasFile.ActiveSheet, firstRow, firstCol);
				return table != null && table.Range.Contains(row, col)
					&& firstFormat.FillPattern.Pattern == format.FillPattern.Pattern
					&& firstFormat.FillPattern.Gradient.Equals(format.FillPattern.Gradient);
			}

			return firstFormat.FillPattern.Pattern == format.FillPattern.Pattern
				&& firstFormat.FillPattern.BgColor == format.FillPattern.BgColor
				&& firstFormat.FillPattern.FgColor == format.FillPattern.FgColor;
		}

		/// <summary>
		/// Starting at col, takes the cell's merged range and format, then extends rightward while
		/// fills match. It stops at lastCol, at a cell already in usedCells, or at the first
		/// mismatch. On return, col is one past the last included column, capped at lastCol+1
		/// because a merged range can reach beyond the limit. A multi-cell gradient range is never
		/// extended.
		/// </summary>
		private void FlushLog(TokenInfo usedCells, int lastCol, int row, ref int col, out TFlxFormat format, out TXlsCellRange cellRange, out TXlsCellRange firstRange)
		{
			bool isMerged;
			cellRange = RebuildTree(row, col, out isMerged);
			firstRange = cellRange;
			format = SetIsEnabled(cellRange.Top, cellRange.Left);
			bool isGradientBlock = BitwiseOrTest(format, cellRange);
			col = cellRange.Right + 1;

			bool canContinue = !isGradientBlock;
			while (col <= lastCol && canContinue)
			{
				if (usedCells.GetStackValue(row, col)) break;
				cellRange = RebuildTree(row, col, out isMerged);
				TFlxFormat nextFormat = SetIsEnabled(cellRange.Top, cellRange.Left);
				if (DoAddTask(firstRange.Top, firstRange.Left, cellRange.Top, cellRange.Left, format, nextFormat))
				{
					col = cellRange.Right + 1;
				}
				else
				{
					canContinue = false;
				}
			}

			if (col > lastCol + 1) col = lastCol + 1;
		}

		private static bool BitwiseOrTest(TFlxFormat format, TXlsCellRange cellRange)
		{
			return (cellRange.ColCount > 1 || cellRange.RowCount > 1) && format.FillPattern.Pattern == TFlxPatternStyle.Gradient;
		}

		/// <summary>
		/// Builds one fill rectangle. It first extends across columns, then down rows while each
		/// next row's run from col has the same fill and ends exactly at nextCol, which keeps the
		/// block rectangular. A multi-cell gradient range uses its own bounds. The block is
		/// recorded in usedCells so later rows skip it.
		/// </summary>
		private void SetStackTrace(TokenInfo usedCells, TUIRectangle area, TXlsCellRange range, int row, int col, out TFlxFormat format, out TUISize size, out int colCount)
		{
			double height = TranslateTake(row);
			int nextCol = col;
			TXlsCellRange cellRange;
			TXlsCellRange firstRange;
			FlushLog(usedCells, range.Right, row, ref nextCol, out format, out cellRange, out firstRange);

			int nextRow;
			if (BitwiseOrTest(format, firstRange))
			{
				nextCol = firstRange.Right + 1;
				nextRow = firstRange.Bottom + 1;
				height = PrepareAsync(row, nextRow);
			}
			else
			{
				nextRow = row + 1;
				while (nextRow <= range.Bottom)
				{
					int rowEndCol = col;
					TFlxFormat rowFormat;
					TXlsCellRange rowFirstRange;
					FlushLog(usedCells, nextCol - 1, nextRow, ref rowEndCol, out rowFormat, out cellRange, out rowFirstRange);
					// Row growth stops when the next row's run is narrower than the block. The
					// limit nextCol-1 prevents the run from being wider.
					if (!DoAddTask(firstRange.Top, firstRange.Left, rowFirstRange.Top, rowFirstRange.Left, format, rowFormat) || rowEndCol != nextCol) break;

					nextRow++;
					// Growth stops once the block is already taller than the area, so only visible
					// rows are added.
					if (height > area.Height) break;
					height += TranslateTake(nextRow - 1);
				}
			}

			double width = LowerBound(col, nextCol);
			usedCells.LoadResource(row, col, nextRow, nextCol);
			colCount = nextCol - col;
			size = new TUISize(width, height);
		}

		/// <summary>
		/// Walks the range row by row and paints each fill block once, advancing x and y by column
		/// widths and row heights. Cells already covered by an earlier block only advance x. Each
		/// loop stops after its position passes the area's width or bottom.
		/// </summary>
		private void CountDocs(TXlsCellRange range, TUIRectangle area)
		{
			int row = range.Top;
			double y = area.Top;
			TokenInfo usedCells = new TokenInfo();
			DbImage tableCache = null;

			while (row <= range.Bottom)
			{
				int col = range.Left;
				double x = 0;
				while (col <= range.Right)
				{
					int usedIndex;
					TFlxFormat format;
					TUISize size;
					int colCount;
					if (usedCells.NormalIf3(row, col, out usedIndex))
					{
						TXlsCellRange usedRange = usedCells[usedIndex];
						if (x > area.Width) break;
						x += LowerBound(col, usedRange.Right + 1);
						col = usedRange.Right + 1;
					}
					else
					{
						SetStackTrace(usedCells, area, range, row, col, out format, out size, out colCount);
						if (format.FillPattern.Pattern != TFlxPatternStyle.None)
						{
							TExcelColor bgColor = format.FillPattern.BgColor;
							TExcelColor fgColor = format.FillPattern.FgColor;
							TUIColor defaultFg = Colors.Black;
							// Solid fills default to a white foreground, and other patterns to
							// black. When LassoPolygon is set, these defaults replace the file's
							// colors.
							if (format.FillPattern.Pattern == TFlxPatternStyle.Solid) defaultFg = Colors.White;

							TUIColor fg = LassoPolygon ? defaultFg : fgColor.ToColor(HasFile, defaultFg);
							TUIColor bg = LassoPolygon ? Colors.White : bgColor.ToColor(HasFile, Colors.White);

							TUIRectangle cellRect = AddAndClause(ref area, y, x, ref size);
							TUIRectangle gradientRect = cellRect;
							if (format.FillPattern.Pattern == TFlxPatternStyle.Gradient)
							{
								// Gradient brushes use the whole table's rectangle, so the
								// gradient stays continuous across blocks.
								CreateRequests(row, col, colCount, ref gradientRect, ref tableCache);
							}

							using (TUIBrush brush = TypeSystem.AddEntities(format.FillPattern.Pattern, fg, bg, format.FillPattern.Gradient, gradientRect, HasFile, HasFile.PrintBlackAndWhite))
							{
								ZeroPosition.GetEndOfRun(brush, cellRect);
							}
						}

						col += colCount;
						if (x > area.Width) break;
						x += size.Width;
					}
				}

				if (y > area.Bottom) break;
				y += TranslateTake(row);
				row++;
				usedCells.IsJsonResponse(row);
			}
		}

		/// <summary>
		/// Computes the rectangle of the table that contains the cell, relative to the block's own
		/// rectangle. tableCache keeps the last table found, so later cells in the same table reuse
		/// its rectangle without another lookup. When IpLeft is set, the horizontal offset is
		/// measured between the block's end and the table's right edge, matching the mirrored
		/// placement in AddAndClause.
		/// </summary>
		private void CreateRequests(int row, int col, int colCount, ref TUIRectangle rect, ref DbImage tableCache)
		{
			if (tableCache != null && tableCache.Final.Contains(row, col))
			{
				rect = tableCache.RevealImage;
				return;
			}

			TTableDefinition table = HasFile.GetTableAtCell(HasFile.ActiveSheet, row, col);
			if (table != null)
			{
				double left = IpLeft
					? rect.Left + LowerBound(table.Range.Right + 1, col + colCount)
					: rect.Left + LowerBound(col, table.Range.Left);
				rect = new TUIRectangle(left, rect.Top + PrepareAsync(row, table.Range.Top), LowerBound(table.Range.Left, table.Range.Right + 1), PrepareAsync(table.Range.Top, table.Range.Bottom + 1));
				tableCache = new DbImage(table.Range, rect);
			}
		}

		/// <summary>
		/// When IpLeft is set, x counts from the area's right edge. With Right 500, x 100 and width
		/// 50, the left edge is 350.
		/// </summary>
		private TUIRectangle AddAndClause(ref TUIRectangle area, double y, double x, ref TUISize size)
		{
			if (IpLeft)
			{
				return new TUIRectangle(area.Right - x - size.Width, y, size.Width, size.Height);
			}
			return new TUIRectangle(area.Left + x, y, size.Width, size.Height);
		}
		#endregion

		#region Hyperlinks and comments
		/// <summary>
		/// Emits a link region for each hyperlink intersecting the range, clipped to the range.
		/// Links of type CurrentWorkbook produce no region. Backslashes in the URL become forward
		/// slashes.
		/// </summary>
		private void Percent1(TXlsCellRange range, TUIRectangle area)
		{
			if ((OutputStates & THidePrintObjects.Hyperlynks) != 0) return;

			Committing.LoopHyperLinks(range, false, (THyperLink link, TXlsCellRange linkRange) =>
			{
				int left = Math.Max(linkRange.Left, range.Left);
				int right = Math.Min(linkRange.Right, range.Right);
				int top = Math.Max(linkRange.Top, range.Top);
				int bottom = Math.Min(linkRange.Bottom, range.Bottom);
				if (left <= right && top <= bottom && link.LinkType != THyperLinkType.CurrentWorkbook)
				{
					ZeroPosition.GetProfile(area.Left + LowerBound(range.Left, left), area.Top + PrepareAsync(range.Top, top), LowerBound(left, right + 1), PrepareAsync(top, bottom + 1), link.FullUrl.Replace('\\', '/'), link.Hint);
				}
			});
		}

		/// <summary>
		/// Emits a text region for each comment inside the range. Comment indices per row start at
		/// 1. The region covers the cell's merged bounds clipped to the range, and rows are scanned
		/// only up to the comment row count.
		/// </summary>
		private void OnBuildToolBar(TXlsCellRange range, TUIRectangle area)
		{
			if ((OutputStates & THidePrintObjects.Comments) != 0) return;

			int lastRow = Math.Min(range.Bottom, Committing.CommentRowCount());
			for (int row = range.Top; row <= lastRow; row++)
			{
				for (int i = 1; i <= Committing.CommentCountRow(row); i++)
				{
					TRichString comment = Committing.GetCommentRow(row, i);
					int col = Committing.GetCommentRowCol(row, i);
					if (col >= range.Left && col <= range.Right)
					{
						TXlsCellRange cellBounds = Committing.CellMergedBounds(row, col);
						int left = Math.Max(cellBounds.Left, range.Left);
						int right = Math.Min(cellBounds.Right, range.Right);
						int top = Math.Max(cellBounds.Top, range.Top);
						int bottom = Math.Min(cellBounds.Bottom, range.Bottom);
						if (left <= right && top <= bottom)
						{
							ZeroPosition.CollectText(area.Left + LowerBound(range.Left, left), area.Top + PrepareAsync(range.Top, top), LowerBound(left, right + 1), PrepareAsync(top, bottom + 1), comment.ToString(CultureInfo.CurrentCulture));
						}
					}
				}
			}
		}
		#endregion
	}
	#endregion
}
