/*
 * Draws a sheet's gridlines and cell borders, fills cell backgrounds, and renders page headers and
 * footers from '&' code strings. DrawGridLines walks one vertical line position at a time down the
 * rows, joining rows with the same color and style into one DocumentBody call. Headers and footers
 * go DrawHeadersAndFooters → DrawHeaderOrFooter → DrawHeaderOrFooterSection, which runs twice per
 * section: first to measure each line into width and height arrays, then to draw using those
 * arrays for alignment. DrawBackground asks GetFillBlock and GetFillRange for rectangles of equal
 * fill, and a shared FakePolicy2 records each finished block so later rows skip cells it covers.
 */
using System;
using System.IO;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal partial class PasteAction: PinnedType
	{
		#region Methods
		/// <summary>
		/// Walks every vertical line position x and, for each, every row; rows in a row with the
		/// same color, style and AddPlugin result become one segment, drawn when it ends. On return
		/// currentY and x0 hold the last row and column positions reached. lastMerged and lastTop
		/// live outside the column loop, so each column sees what the column before it stored for
		/// the same row.
		/// </summary>
		private void DrawGridLines(TXlsCellRange range, TUIRectangle area, double y0, TUIPen gridPen, 
			TcpStats skipCells, bool includeLastColumn, out double currentY, out double x0)
		{
			int x = range.Left;
			int y = 0;

			x0 = area.Left; 
			currentY = area.Top; 
			// lastTop is indexed by y - range.Top + 1, and lIndex - 1 is the row above; slot 0 is
			// never written in the row loop, so the first row pairs with a default entry.
			bool[] lastMerged = new bool[range.RowCount + 1];
			OAuthToken[] lastTop = new OAuthToken[range.RowCount + 1];
 
			// Goes up to range.Right + 1 so the right edge of the last column also gets its line.
			for (; x <= range.Right + 1; x++) 
			{
				y = range.Top;
				currentY = area.Top;
				double lineStartY = currentY;

				int lineStartRow = y;
				bool startFlag = false;
				TUIColor lastColor = Colors.White;
				TFlxBorderStyle lastStyle = TFlxBorderStyle.None;
				bool paintedLine = false;
				// The row loop runs one step past lastY; in that step paintLine is false, which
				// flushes any segment still open.
				int lastY = Math.Min(range.Bottom, FlxConsts.Max_Rows + 1);
				bool prevFlag = false;
				for (; y <= lastY + 1; y++)
				{
					TXlsCellRange mr = null;
					bool paintTopLine;
					// Outside the sheet limits Test2x2x0 is not called and mr stays null.
					if (x <= FlxConsts.Max_Columns + 1 && y <= FlxConsts.Max_Rows + 1) 
					{
						mr = Test2x2x0(y, x, out paintTopLine);
					}
					// Defaults for a row with no left border: CopyFailed color and Hair style,
					// used when only a gridline is painted.
					TUIColor newColor = CopyFailed;
					TFlxBorderStyle newStyle = TFlxBorderStyle.Hair;
					bool paintLine = false;
					bool borderChanged = false;
					bool endFlag = false;

					TFlxBorders borders = null;
					OAuthToken lastXlsTop = default(OAuthToken);
					if (y <= lastY) 
					{
						bool isUpper;
						borders = CommuteRoot(y, x, true, range, out isUpper);
						int lIndex = y - range.Top + 1;
						// Reads what the previous column stored for this row before this column's
						// left and top styles replace it.
						lastXlsTop = lastTop[lIndex];
						lastTop[lIndex].DownFilename = borders.Left.Style;
						lastTop[lIndex].FauxPassword = borders.Top.Style;

						borderChanged = AddPlugin(borders, ref lastTop[lIndex-1], ref lastXlsTop, true, ref prevFlag, out endFlag);

						bool drawTop = OnNext && !SdkVersion.TextChanged(Surname, y, x-1); 
						// No gridline when this cell or the same row in the previous column
						// reported isUpper; lastMerged is then updated for the next column.
						if (isUpper || lastMerged[y-range.Top]) drawTop = false; 
						lastMerged[y-range.Top] = isUpper;
						int maxX = includeLastColumn ? range.Right + 1: range.Right;
						// Gridlines only for x > range.Left and x <= maxX; with includeLastColumn
						// false the edge at Right + 1 gets no gridline, but a real border still
						// paints because a non-None left style forces paintLine to true.
						paintLine = drawTop && (x > range.Left) && !(x > maxX) ;
						newStyle = borders.Left.Style;

						if (newStyle != TFlxBorderStyle.None) 
						{
							newColor = AddAfter(borders.Left.Color);
							paintLine = true;
						}
						// A cell to the left of the line listed in skipCells suppresses the line,
						// border included.
						if (x > 1 && paintLine && skipCells.ContainsKey(EqualityUtil.FormatInteger(y, x-1)))
						{
							paintLine = false;
						}
					}
					else
					{
						paintLine = false;
					}
					// A merged range starting left of x means this line lies inside the merge, so
					// nothing is drawn.
					if (mr != null && mr.Left < x)
					{
						paintLine = false;
					}

					// For example, rows 3 to 5 with a thin black left border and row 6 with none
					// give one call covering rows 3 to 5, made when y is 6.
					bool paintLineChanged = newColor != lastColor || newStyle != lastStyle || borderChanged;
					if (paintedLine && (!paintLine || paintLineChanged))
					{
						// Closes the open segment from lineStartRow to y - 1, with endFlag taken
						// from this row's AddPlugin call.
						DocumentBody(lineStartRow, x, y-1, x, -1, range, CtorReader.BuiltInOrdinal, gridPen, lastColor, lastStyle, x0, lineStartY, x0, currentY, false, startFlag, endFlag, area.Left + area.Right);
					}
					if (paintLine && (!paintedLine || paintLineChanged))
					{
						lineStartY = currentY;
						lineStartRow = y;
						bool drop = false;
						// The index equals lIndex - 1, the row above; the AddPlugin call here only
						// supplies startFlag, and drop takes its flag output.
						if (borders!= null) AddPlugin(borders, ref lastTop[y-range.Top+1-1], ref lastXlsTop, false, ref drop, out startFlag);
					}
					paintedLine = paintLine;
					lastColor = newColor;
					lastStyle = newStyle;
					// Stops once past the visible area; currentY grows only for rows inside range.
					if (currentY > area.Bottom) break;
					if (y <= range.Bottom) currentY += TryAction(y);
				}
				if (x0 > area.Right) break;
				// x0 advances by the column width only for columns inside range, so the extra
				// Right + 1 pass keeps the right edge position.
				if (x <= range.Right) x0 += Capitalize(x);

			}
		}

        /// <summary>
        /// Draws a header or footer image and updates the layout values the caller keeps. As
        /// DrawHeaderOrFooterSection calls it, headerWidth is the section's x origin, headerHeight
        /// the width already laid out on the line, footerWidth the line's baseline and footerHeight
        /// the tallest item so far. The image is placed after the text already laid out, with its
        /// bottom on that baseline. headerHeight then grows by the image width and footerHeight
        /// rises to its height, so the measuring pass counts the image too. It is only drawn when
        /// drawImage is true.
        /// </summary>
        public static void DeviceCodeADAL(ExcelFile xls, IFlxGraphics g, THeaderAndFooterKind headersOrFooter, THeaderAndFooterPos hfPos, 
			bool drawImage, double headerWidth, double footerWidth, ref double headerHeight, ref double footerHeight, double scale)
		{
			try
			{
				THeaderOrFooterImageProperties hp = xls.GetHeaderOrFooterImageProperties(headersOrFooter, hfPos); 

				// No image for this section: nothing drawn and the sizes stay unchanged.
				if (hp == null || hp.Anchor == null) return;

				double iw = (hp.Anchor.Width / 96.0) * TheEncoding * scale; 
				double ih =  (hp.Anchor.Height / 96.0) * TheEncoding * scale; 
				TUIRectangle r = new TUIRectangle(headerWidth + headerHeight, footerWidth - ih, iw, ih);

				headerHeight += iw;
				if (ih > footerHeight) footerHeight = ih;

				TXlsImgType imgType = TXlsImgType.Unknown;
				using(MemoryStream headerStream = new MemoryStream())
				{
					xls.GetHeaderOrFooterImage(headersOrFooter, hfPos, ref imgType, headerStream);
					if (headerStream != null && drawImage)
					{
						VNodeFSM.GetGuidValue(g, hp.CropArea, hp.TransparentColor, hp.Brightness, hp.Contrast, hp.Gamma,
							TUIColor.Empty, hp.BiLevel, xls.PrintBlackAndWhite || hp.Grayscale, r, headerStream, null, false, false);
					}
				}
			}
			catch(FileNotFoundException ex)
			{
				// Only FileNotFoundException is caught, and it is only reported when trace
				// listeners exist; other exceptions propagate.
				if (FlexCelTrace.HasListeners)
				{
					FlexCelTrace.Write(new TRenderErrorDrawingImageError(ex.Message));
				}
			}
		}

		/// <summary>
		/// Parses one section string, outputting each text run between codes and applying the code
		/// after each '&amp;' to the running font state. With draw false it reallocates the arrays
		/// and records per line the width, the tallest run height and the text height. With draw
		/// true it reuses those arrays: right alignment starts at h minus the line width, center at
		/// h minus half of it.
		/// </summary>
		private void DrawHeaderOrFooterSection(THeaderAndFooterKind hfKind, THeaderAndFooterPos hfPoint, int pageNo, int total, string s, bool draw, double h, double maxHeight, 
            ref double[] sectionWidth, ref double[] sectionHeight, ref double[] sectionMaxHeight, THFlxAlignment align, double zoom)
		{
			DateTime now = DateTime.Now;
            TFlxFont f = ParamCount.GetDefaultFont;
            string defaultFontName = f.Name;
			TUITextDecoration decoration = ExcelFont.ConvertTextDecoration(f);
			TUIFont uiFont = InitialStart.GetOrDefault(f, zoom);
			TUIColor lastColor = Colors.Black;

			// The added '&' ends the last text run; reaching it leaves lastIndex at s.Length,
			// which returns below.
			s = s + '&';
			// page holds substituted text (sheet name, date, page number) put in front of the next
			// run, then cleared.
			string page = string.Empty; 

			int lastIndex = 0;
			int index = 0;
			// skip makes "&&" literal. For "A&&B", s is "A&&B&": the first run is "A", the code at
			// index 2 is '&' so skip becomes 1, the next search starts at 3 and finds index 4, and
			// the run is s.Substring(2, 2), "&B".
			int skip = 0;
			
			bool subs = false;
			bool sups = false;
			bool underline = false;
			bool eunderline = false;
			bool bold = false;
			bool italic = false;
			bool strikeout = false;

			if (!draw)
			{
				// Fresh arrays of 10 lines each time the section is measured; they grow by 10 when
				// a section has more lines.
				sectionWidth = new double[10];
				sectionHeight = new double[10];
				sectionMaxHeight = new double[10];
			}

			double yoff = 0;
			double xw = 0;
			double prevsh = 0;

			int n = 0;
			do
			{
				double x = h;
				// On the measuring pass the widths are still zero, so every alignment gives x = h.
				if (align == THFlxAlignment.right) x = h - sectionWidth[n];
				else if (align == THFlxAlignment.center) x = h - sectionWidth[n] / 2.0;

				index = s.IndexOfAny(new char[]{'&', '\n'}, lastIndex + skip);
				if (index < 0) return; 

				skip = 0;

				TTextAndUnicodeInfo ti = new TTextAndUnicodeInfo (new TRichString(page + s.Substring(lastIndex, index - lastIndex), PersonalInfo.ToHttpCall<TRTFRun>(), ParamCount), TFlxReadingOrder.Context);
				double textHeight = 0;
				TUIFont currentFont = uiFont;

				// Sub- and superscript runs use the font size divided by 1.5, for example Size20
				// 220 becomes 147.
				if (subs || sups)
				{
					TFlxFont sf = (TFlxFont)f.Clone();
					sf.Size20 = (int)Math.Round(sf.Size20 / 1.5);
					currentFont = InitialStart.GetOrDefault(sf, zoom);
				}

				TUISize sz = IsStoreToArray(currentFont, ti, out textHeight);
				if (sectionMaxHeight[n] < textHeight) sectionMaxHeight[n] = textHeight;

				if (draw)
				{
					double bw = 0;
					// Subscript moves down by the height measured for TTextAndUnicodeInfo.Mg over
					// 2.5; superscript moves up by that height over 1.5.
					if (subs)
					{
						TUISize isz = Checkpointer.MeasureString(TTextAndUnicodeInfo.Mg, currentFont, null);
						bw = isz.Height / 2.5;
					}

					if (sups)
					{
						bw = -Checkpointer.MeasureString(TTextAndUnicodeInfo.Mg, currentFont, null).Height / 1.5;
					}

					// The line's tallest text height comes from the measuring pass, so runs of
					// different sizes on one line share a common line.
					double yAdjust = sectionMaxHeight[n] - textHeight;
					double xOff = x + Checkpointer.IncX(xw, ti.DefinedReadingOrder());
                    ArrayAccess.GetDefaultWeb(ParamCount, Checkpointer, InitialStart, zoom, currentFont, decoration, lastColor, xOff, sectionWidth[n], maxHeight + yoff - yAdjust, bw, ArrayAccess.ListOneTime(ti, ModeKind, Surname, currentFont, decoration, lastColor, 1/zoom), 0, 0, null, 1);

				}
				page = string.Empty;
				xw += sz.Width;

				if (!draw) 
				{
					sectionWidth[n] = xw;
				}

				if (sz.Height > prevsh) prevsh = sz.Height;
				if (!draw) 
					sectionHeight[n] = prevsh;

				lastIndex = index + 1;
				// On the drawing pass yoff grows by the next line's measured height times
				// Linespacing; on the measuring pass those heights are still zero.
				if (s[lastIndex - 1] == '\n')
				{
					if (n + 1 < sectionHeight.Length)
					{
						yoff += sectionHeight[n + 1] * Surname.Linespacing;
					}
					xw = 0;
					prevsh = 0;
					n ++;

					if (n >= sectionWidth.Length)
					{
						double[] tmp = new double[sectionWidth.Length + 10];
						Array.Copy(sectionWidth, 0, tmp, 0, sectionWidth.Length);
						sectionWidth = tmp;

						tmp = new double[sectionHeight.Length + 10];
						Array.Copy(sectionHeight, 0, tmp, 0, sectionHeight.Length);
						sectionHeight = tmp;
						
						tmp = new double[sectionMaxHeight.Length + 10];
						Array.Copy(sectionMaxHeight, 0, tmp, 0, sectionMaxHeight.Length);
						sectionMaxHeight = tmp;
					}
					continue;
				}
				else if (lastIndex >= s.Length) 
				{
					return;
				}

				// Codes change f, decoration and uiFont, and the changes last for all later runs
				// of this section.
				switch (s[lastIndex])
				{
					case 'U':  //Underline
					{
						// &U toggles single underline and clears the accounting underline flag.
						if (underline) 
						{
							f.Underline = TFlxUnderline.None;
							decoration = decoration.WithUnderline(TUIUnderline.None);
						}
						else 
						{
							f.Underline = TFlxUnderline.Single;
							decoration = decoration.WithUnderline(TUIUnderline.Single);
						}
						eunderline = false;
						underline =  !underline;
						lastIndex++;
						break;
					}
					case 'E':  //Underline (Accounting)
					{
						// &E turns underline off only when accounting underline is on and single
						// is off; otherwise it sets double underline.
						if (eunderline && !underline) 
						{
							f.Underline = TFlxUnderline.None;
							decoration = decoration.WithUnderline(TUIUnderline.None);
						}
						else 
						{
							f.Underline = TFlxUnderline.Double;
							decoration = decoration.WithUnderline(TUIUnderline.Double);
						}
						underline = false;
						eunderline =  !eunderline;
						lastIndex ++;
						break;
					}
					case 'S': //Strikethrough
					{
						if (strikeout)
						{
							f.Style &= ~TFlxFontStyles.StrikeOut;
							decoration = decoration.WithStrikeout(TUIStrikeout.None);
						}
						else
						{
							f.Style |= TFlxFontStyles.StrikeOut;
							decoration = decoration.WithStrikeout(TUIStrikeout.Single);
						}
						strikeout = !strikeout;
						lastIndex ++;
						break;
					}
					case 'B':
					case 'b': //Bold 
					{
						if (bold) 
						{
							f.Style &= ~TFlxFontStyles.Bold;
						}
						else
							f.Style |= TFlxFontStyles.Bold;

						// Bold and italic rebuild uiFont; underline and strikeout only change
						// decoration.
						uiFont = InitialStart.GetOrDefault(f, zoom);
						bold = !bold;
						lastIndex ++;
						break;
					}
					case 'I':
					case 'i': //Italic
					{
						if (italic) 
						{
							f.Style &= ~TFlxFontStyles.Italic;
						}
						else
							f.Style |= TFlxFontStyles.Italic;

						uiFont = InitialStart.GetOrDefault(f, zoom);
						italic = !italic;
						lastIndex ++;
						break;
					}
					case 'X': //Superscript
					{
						sups = !sups;
						subs = false;
						lastIndex++;
						break;
					}
					case 'Y': //Subscript
					{
						subs = !subs;
						sups = false;
						lastIndex++;
						break;
					}
					case 'G': //Image
					{
						DeviceCodeADAL(ParamCount, Checkpointer, hfKind, hfPoint, draw, x, maxHeight + yoff, ref xw, ref prevsh, zoom);
						if (!draw) 
						{
							sectionWidth[n] = xw;
							sectionHeight[n] = prevsh;
						}
						lastIndex++;
						break;
					}
					case '"': //Font Declaration
					{
						// &"name,style": text before the comma is the font name, with "-" keeping
						// the default name; the rest is checked for "Bold" and "Italic". Without a
						// comma the whole text is the name and both styles are cleared. Without a
						// closing quote nothing changes.
						lastIndex++;
						index = s.IndexOf('"', lastIndex);
						if (index >= 0) 
						{
							string newDefaultFont = string.Empty;
							string endfont = string.Empty;

							int k = s.IndexOf(',', lastIndex, index - lastIndex);
							if (k >= 0)
							{
								newDefaultFont = s.Substring(lastIndex, k - lastIndex);
								endfont = s.Substring(k + 1, index - k - 1);
								if (newDefaultFont != null && newDefaultFont.Trim() == "-") newDefaultFont = defaultFontName;
							}
							else
							{
								newDefaultFont = s.Substring(lastIndex, index - lastIndex);
							}

							if (endfont.IndexOf("Bold", StringComparison.Ordinal) >= 0) 
							{ 
								bold = true;
								f.Style |= TFlxFontStyles.Bold;
							}
							else
							{ 
								f.Style &= ~TFlxFontStyles.Bold;
								bold = false;
							}

							if (endfont.IndexOf("Italic", StringComparison.Ordinal) >= 0) 
							{ 
								f.Style |= TFlxFontStyles.Italic;
								italic = true;
							}
							else
							{ 
								f.Style &= ~TFlxFontStyles.Italic;
								italic = false;
							}

							f.Name = newDefaultFont;

							uiFont = InitialStart.GetOrDefault(f, zoom);
							lastIndex = index + 1;
						}
						break;
					}
					case '0':
					case '1':
					case '2':
					case '3':
					case '4':
					case '5':
					case '6':
					case '7':
					case '8':
					case '9': //Size
					{
						int size = 0;
						do 
						{
							// Digits after '&' are a size in points, stored as Size20 times 20;
							// "&14" gives 280.
							size = size * 10 + s[lastIndex] - '0'; 
							lastIndex++;
						}
						while (lastIndex < s.Length && s[lastIndex] >= '0' && s[lastIndex] <= '9');

						f.Size20 = size * 20; 

						uiFont = InitialStart.GetOrDefault(f, zoom);
						break;
					}
					case 'K': //Font color
					{
						// TestStringCtor reads the color and moves lastIndex itself; the drawn
						// color only changes when Automatic is false.
						f.Color = THtmlColors.TestStringCtor(s, ref lastIndex);
						if (!Automatic) lastColor = f.Color.ToColor(Surname);

						break;
					}
					case '&': //&
					{
						skip = 1;
						break;
					}
					case 'A': //Sheet name
					{
						lastIndex++;
						page = Surname.SheetName; 
						break;
					}
					case 'D': //Date
					{
						lastIndex++;
						page = now.Date.ToShortDateString();
						break;
					}
					case 'T':
					{
						lastIndex++;
						page = now.ToShortTimeString();
						break;
					}
					case 'P': //page number
					{
						lastIndex++;
						// The number is offset by PrintFirstPageNumber - 1: first page 5 and
						// pageNo 1 give 5.
						page = ((ParamCount.PrintFirstPageNumber.HasValue ? ParamCount.PrintFirstPageNumber.Value - 1: 0) + pageNo).ToString(CultureInfo.CurrentCulture);
						break;
					}
					case 'N': //page count
					{
						lastIndex++;
						page = total.ToString(CultureInfo.CurrentCulture);
						break;
					}
					case 'F': //file name
					{
						lastIndex++;
						page = Path.GetFileName(ParamCount.ActiveFileName);
						break;
					}
					case 'Z': //path
					{
						lastIndex++;
						// Directory of the full path with a trailing separator, or empty when
						// there is no file name.
						page = string.IsNullOrEmpty(ParamCount.ActiveFileName) ? string.Empty : Path.GetDirectoryName(Path.GetFullPath(ParamCount.ActiveFileName)) + Path.DirectorySeparatorChar;
						break;
					}


					default:
						// Unknown codes skip only the code character; the text after it starts the
						// next run.
						lastIndex++;
						break;
				}
			} while (lastIndex < s.Length);
		}

		/// <summary>
		/// Vertical offset for a section's lines: for a header the first line's height, for a
		/// footer minus the sum of all other lines so extra lines grow upward. Heights {12, 10, 10}
		/// give 12 for a header and -20 for a footer.
		/// </summary>
		private static double GetLinesOffset(double[] heights, bool inv)
		{
			if (heights == null || heights.Length == 0) return 0;
			if (inv)
			{
				double m = 0;
				for (int i = 1; i < heights.Length; i++)
					m += heights[i];
				return -m;
			}
			else
			{
				return heights[0];
			}
		}

		/// <summary>
		/// Splits the text into left, center and right parts and measures then draws each;
		/// positions firstPos, firstPos + 1 and firstPos + 2 are cast to THeaderAndFooterPos, and
		/// callers pass 0 for headers and 3 for footers. lw, lh and lmh are shared, so each
		/// measuring call must come just before its drawing call.
		/// </summary>
		protected void DrawHeaderOrFooter(THeaderAndFooterKind hfKind, int firstPos, TUIRectangle area, double headerWidth, string s,
			int pageNo, int total, double maxHeight, bool isFooter, double zoom, double extra)
		{
			string lf = string.Empty;
			string cnt = string.Empty;
			string rt = string.Empty;
			ParamCount.FillPageHeaderOrFooter(s, ref lf, ref cnt, ref rt); 

			// The left part starts extra in from the area's left edge, the center part at its
			// midpoint and the right part extra in from its right edge, each shifted by
			// headerWidth.
			double leftOff = area.Left + extra - headerWidth;

			double[] lw = null;
			double[] lh = null; 
			double[] lmh = null; 
			DrawHeaderOrFooterSection(hfKind, (THeaderAndFooterPos)firstPos, pageNo, total, lf, false, 0, 0, ref lw, ref lh, ref lmh, THFlxAlignment.left, zoom);
			double maxLengthL = GetLinesOffset(lh, isFooter);
			DrawHeaderOrFooterSection(hfKind, (THeaderAndFooterPos)firstPos, pageNo, total, lf, true, leftOff, maxHeight + maxLengthL, ref lw, ref lh, ref lmh, THFlxAlignment.left, zoom);

			DrawHeaderOrFooterSection(hfKind, (THeaderAndFooterPos)firstPos + 1, pageNo, total, cnt, false, 0, 0, ref lw, ref lh, ref lmh, THFlxAlignment.center, zoom);
			double maxLengthC = GetLinesOffset(lh, isFooter);
			DrawHeaderOrFooterSection(hfKind, (THeaderAndFooterPos)firstPos + 1, pageNo, total, cnt, true, (area.Right + area.Left) / 2.0 - headerWidth, maxHeight + maxLengthC, ref lw, ref lh, ref lmh, THFlxAlignment.center, zoom);

			DrawHeaderOrFooterSection(hfKind, (THeaderAndFooterPos)firstPos + 2, pageNo, total, rt, false, 0, 0, ref lw, ref lh, ref lmh, THFlxAlignment.right, zoom);
			double maxLengthR = GetLinesOffset(lh, isFooter);
			DrawHeaderOrFooterSection(hfKind, (THeaderAndFooterPos)firstPos + 2, pageNo, total, rt, true, area.Right - extra - headerWidth, maxHeight + maxLengthR, ref lw, ref lh, ref lmh, THFlxAlignment.right, zoom);
		}

		/// <summary>
		/// Draws the header and footer for one page while clipped to r2; the finally block puts
		/// clip back even on an exception, and also after the early return, which happens before r2
		/// is set.
		/// </summary>
		private void DrawHeadersAndFooters(TUIRectangle pa, int pageIndex, int pageCount, TUIRectangle clip, TUIRectangle r2)
		{
			try
			{
				THeaderAndFooter hf = ParamCount.GetPageHeaderAndFooter();

				string header = hf.GetHeader(pageIndex);
				string footer = hf.GetFooter(pageIndex);

				THeaderAndFooterKind hfKind = hf.GetHeaderAndFooterKind(pageIndex);
				if (footer.Length == 0 && header.Length == 0) return;
				Checkpointer.SetClipReplace(r2);
				// Both offsets come from ModifyRoutes as percentages times TheEncoding;
				// headerWidth shifts every section left and footerWidth raises both baselines.
				double headerWidth = ModifyRoutes.Left > 0? ModifyRoutes.Left / 100.0 * TheEncoding: 0;
				double footerWidth = ModifyRoutes.Top > 0 ? ModifyRoutes.Top / 100.0 * TheEncoding: 0;
			
				TUIRectangle hr = pa;
				// With AlignMargins the text spans the clip's horizontal extent and extra is 0.
				if (hf.AlignMargins)
				{
					hr.X = clip.X;
					hr.Width = clip.Width;
				}

				double zoom = hf.ScaleWithDoc ? ActionType : 1.0;
				double extra = hf.AlignMargins ? 0 : 54;

				// Each part is skipped when its flag is set in ReferenceId.
				if ((ReferenceId & THidePrintObjects.Headers) == 0)
				{
					Checkpointer.TagContentBegin(CustomFrame.DeviceName, null);
					DrawHeaderOrFooter(hfKind, 0, hr, headerWidth, header, pageIndex, pageCount, pa.Top + FireInstanceId.Header * TheEncoding - footerWidth, false, zoom, extra);
					Checkpointer.TagContentEnd();
				}
				if ((ReferenceId & THidePrintObjects.Footers) == 0)
				{
					Checkpointer.TagContentBegin(CustomFrame.Softness, null);
					// The footer's base is measured from the page bottom, and GetLinesOffset then
					// moves multi-line footers up.
					DrawHeaderOrFooter(hfKind, 3, hr, headerWidth, footer, pageIndex, pageCount, pa.Top + pa.Height - FireInstanceId.Footer * TheEncoding - footerWidth, true, zoom, extra);
					Checkpointer.TagContentEnd();
				}
			}
			finally 
			{
				Checkpointer.SetClipReplace(clip);
			}
		}

		/// <summary>
		/// Gradient fills only match cells inside the same table as the main cell and with an equal
		/// gradient; other fills match on pattern, background and foreground colors.
		/// </summary>
		private bool SameFill(int mainRow, int mainCol, int row, int col, TFlxFormat mainFormat, TFlxFormat format)
		{
			if (mainFormat.FillPattern.Pattern == TFlxPatternStyle.Gradient)
			{
				TTableDefinition t = Surname.GetTableAtCell(Surname.ActiveSheet, mainRow, mainCol);
				return t != null && t.Range.Contains(row, col) && mainFormat.FillPattern.Pattern == format.FillPattern.Pattern && mainFormat.FillPattern.Gradient.Equals(format.FillPattern.Gradient);

			}
			else 
				return (mainFormat.FillPattern.Pattern == format.FillPattern.Pattern &&
					mainFormat.FillPattern.BgColor == format.FillPattern.BgColor &&
					mainFormat.FillPattern.FgColor == format.FillPattern.FgColor);
		}

		/// <summary>
		/// Extends a run of equal fill rightward along one row from col and returns in col the
		/// first column after it, clamped to lastColumn + 1. It stops at cells where
		/// stat.EndGetMessages is true, at gradient blocks or at a different fill. A gradient block
		/// at the start ends the run at once, right after its merged range.
		/// </summary>
		private void GetFillRange(FakePolicy2 stat, int lastColumn, int row, ref int col, out TFlxFormat mainFormat, out TXlsCellRange pr, out TXlsCellRange mr)
		{
			bool mergedParent;
            pr = Test2x2x0(row, col, out mergedParent);
			mr = pr;
			// The format comes from the top-left cell of the merged range.
			mainFormat = RemoveSection(pr.Top, pr.Left, mergedParent);
			
			bool merged = IsGradientBlock(mainFormat, pr);
			col = pr.Right + 1;
			bool goOn = !merged;
			while (col <= lastColumn && goOn)
			{
				if (stat.EndGetMessages(row, col)) break;

				pr = Test2x2x0(row, col, out mergedParent);
				TFlxFormat otherFormat = RemoveSection(pr.Top, pr.Left, mergedParent);

				if (IsGradientBlock(otherFormat, pr))
				{
					goOn = false;
				}
				else if (SameFill(mr.Top, mr.Left, pr.Top, pr.Left, mainFormat, otherFormat)) 
				{
					col = pr.Right + 1;
				}
				else 
				{
					goOn = false;
				}
			}
			if (col > lastColumn + 1) col = lastColumn + 1;

		}

		/// <summary>
		/// True only for a range wider or taller than one cell with a gradient fill.
		/// </summary>
		private static bool IsGradientBlock(TFlxFormat format, TXlsCellRange range)
		{
			return (range.ColCount > 1 || range.RowCount > 1) && format.FillPattern.Pattern == TFlxPatternStyle.Gradient;
		}

		/// <summary>
		/// Grows a fill rectangle down from row while each next row gives an equal fill spanning
		/// exactly the same columns, then records it in stat with exclusive ends. If rows 2 and 3
		/// both have an equal fill in columns 3 to 5, then lastCol is 6, currentRow is 4 and
		/// colCount is 3.
		/// </summary>
		private void GetFillBlock(FakePolicy2 stat, TUIRectangle area, TXlsCellRange range, int row, int col, out TFlxFormat mainFormat, out TUISize size, out int colCount)
		{
			double height = TryAction(row);
			int lastCol = col;
			
			GetFillRange(stat, range.Right, row, ref lastCol, out mainFormat, out TXlsCellRange pr, out TXlsCellRange mr);	
			
			int currentRow;
			// A gradient block is exactly its merged range, with height spanning all its rows.
			if (IsGradientBlock(mainFormat, mr))
			{
				lastCol = mr.Right + 1;
				currentRow = mr.Bottom + 1;
				height = EndpointForNew(row, currentRow);
			}
			else
			{
				currentRow = row + 1;
				while (currentRow <= range.Bottom)
				{
					int nextCol = col;
					// Searching only up to lastCol - 1 keeps nextCol at most lastCol, so equality
					// means the row covers the same span.
					GetFillRange(stat, lastCol - 1, currentRow, ref nextCol, out TFlxFormat fs, out pr, out TXlsCellRange pr2);
					if (!SameFill(mr.Top, mr.Left, pr2.Top, pr2.Left, mainFormat, fs) || nextCol != lastCol) break;

					currentRow++;
					// Growth stops once the height exceeds the area, bounding work for tall
					// ranges.
					if (height > area.Height) break;
					height += TryAction(currentRow - 1);
				}
			}
			
			double width = Intern(col, lastCol);
			stat.OnPointPicked(row, col, currentRow, lastCol);
			colCount = lastCol - col;

			size = new TUISize(width, height);
		}

		/// <summary>
		/// Fills backgrounds row by row; in each row, cells that an earlier block already recorded
		/// in stat are skipped by their width, and other cells start a new block that is filled
		/// when its pattern is not None.
		/// </summary>
		private void DrawBackground(TXlsCellRange clipRange, TUIRectangle ar)
		{
			int row = clipRange.Top;
			double top = ar.Top;
			FakePolicy2 stat = new FakePolicy2();
			// Caches the last table gradient rectangle, so all blocks in one table share one
			// gradient.
			Log4NetLogger mr = null; 
		
			while (row <= clipRange.Bottom)
			{
                int col = clipRange.Left;
				double left = 0;
				while (col <= clipRange.Right)
				{
					TFlxFormat mainFormat;
					
					if (stat.GetPrefixes(row, col, out int id))
					{
						TXlsCellRange r = stat[id];
						if (left > ar.Width) break;
						left += Intern(col, r.Right + 1);
						col = r.Right + 1;
					}
					else
					{
						GetFillBlock(stat, ar, clipRange, row, col, out mainFormat, out TUISize sz, out int colCount);
						
						if (mainFormat.FillPattern.Pattern != TFlxPatternStyle.None)
						{
							TExcelColor bgcolor = mainFormat.FillPattern.BgColor;
							TExcelColor fgcolor = mainFormat.FillPattern.FgColor;

							// With Automatic set, solid fills use white and other patterns black,
							// on a white background; otherwise those are the defaults for
							// resolving the colors.
							TUIColor whiteColor = Colors.Black;
							if (mainFormat.FillPattern.Pattern == TFlxPatternStyle.Solid) whiteColor = Colors.White;
							TUIColor depColor = Automatic ? whiteColor: fgcolor.ToColor(Surname, whiteColor);
							TUIColor mostDepColor = Automatic ? Colors.White : bgcolor.ToColor(Surname, Colors.White);
							TUIRectangle r = GetCellRect(ref ar, top, left, sz);

							TUIRectangle r2 = r;
							
							if (mainFormat.FillPattern.Pattern == TFlxPatternStyle.Gradient)
							{
								GetGradientRect(row, col, colCount, ref r2, ref mr);
							}

							// The brush spans r2, the whole table for gradients, but only r is
							// filled, so neighboring blocks continue one gradient.
							using (TUIBrush br = ScriptConsole.DoVisiting(mainFormat.FillPattern.Pattern, depColor, mostDepColor, mainFormat.FillPattern.Gradient, r2, Surname, Surname.PrintBlackAndWhite))
								Checkpointer.FillRectangle(br, r);

						}
						col = col + colCount;
						if (left > ar.Width) break;
						left += sz.Width;
					}
				}
				if (top > ar.Bottom) break;
				top += TryAction(row);
                row++;
                // stat.AddTest is called with the row about to be processed.
                stat.AddTest(row);
            }
		}

		/// <summary>
		/// Reuses the cached rectangle when the cell is in its range; otherwise finds the table at
		/// the cell and builds a rectangle covering the whole table relative to this block's
		/// rectangle, then caches it. Cells outside any table keep ar.
		/// </summary>
		private void GetGradientRect(int row, int col, int colCount, ref TUIRectangle ar, ref Log4NetLogger mr)
		{
			if (mr != null && mr.Lengths.Contains(row, col))
			{
				ar = mr.Authorizor;
				return;
			}
			TTableDefinition t = Surname.GetTableAtCell(Surname.ActiveSheet, row, col);
			if (t != null)
			{
				// When InputVariables is set the offset is measured from the right as in
				// GetCellRect; otherwise from the table's left column to this block.
				double ta = InputVariables ? ar.Left + Intern(t.Range.Right + 1, col + colCount) : ar.Left + Intern(col, t.Range.Left);
				ar = new TUIRectangle(ta, 
					ar.Top + EndpointForNew(row, t.Range.Top), 
					Intern(t.Range.Left, t.Range.Right + 1), 
					EndpointForNew(t.Range.Top, t.Range.Bottom + 1));

				mr = new Log4NetLogger(t.Range, ar);
			}
		}

		/// <summary>
		/// With InputVariables set, left counts from the clip's right edge, so blocks are laid out
		/// right to left.
		/// </summary>
		private TUIRectangle GetCellRect(ref TUIRectangle clipRect, double top, double left, TUISize sz)
		{
			if (InputVariables)
			{
				return new TUIRectangle(clipRect.Right - left - sz.Width, top, sz.Width, sz.Height);
			}
			else
			{
				return new TUIRectangle(clipRect.Left + left, top, sz.Width, sz.Height);	
			}
		}
		#endregion
	}
}
