/*
 * Renders the printed decorations of a worksheet page: header and footer text with Excel's
 * ampersand formatting codes and images, cell background fills, hyperlink areas and comment areas.
 * ToChar draws a page's header and footer and hands each one to TestRename. TestRename splits the
 * text into left, center and right sections and runs MergeTypes twice per section: once to measure
 * line widths, heights and offsets, then again to draw with those measurements. ParseNumber paints
 * fills by grouping neighbouring cells with matching fill into blocks (GetLastLine1, RemoveRight,
 * CreateWikiPage), recording each block in a shared Country instance so covered cells are skipped
 * in later rows. Unnormalize and BuildResult clip hyperlink and comment ranges to the printed
 * range and turn them into rectangles using the IsXmlType column measure and the UnBind row
 * measure.
 */
using FlexCel.Core;
using System;
using System.Globalization;
using System.IO;

namespace FlexCel.Render
{
	internal partial class JTokenType: BranchingType
	{

        #region static members

        /// <summary>
        /// Places one header or footer image at imageX + offsetX with its bottom edge on
        /// imageBottom, then advances offsetX by the image width and raises maxHeight if the image
        /// is taller. Both refs change even when doDraw is false, so the measuring pass of
        /// MergeTypes reserves space for images. The image is only painted when doDraw is true. A
        /// FileNotFoundException is reported to FlexCelTrace listeners instead of propagating; no
        /// other exception type is caught here.
        /// </summary>
        public static void EndOpWithCatch(ExcelFile workbook, IFlxGraphics canvas, THeaderAndFooterKind kind, THeaderAndFooterPos section, bool doDraw, double imageX, double imageBottom, ref double offsetX, ref double maxHeight, double zoom)
        {
            try
            {
                THeaderOrFooterImageProperties imgProps = workbook.GetHeaderOrFooterImageProperties(kind, section);
                // Without properties or an anchor there is no image for this kind and section, so
                // offsetX and maxHeight stay unchanged.
                if (imgProps == null || imgProps.Anchor == null) return;

                // Anchor sizes are treated as 96-per-inch pixels and scaled by Finder and zoom;
                // for example, a 96-pixel anchor at zoom 1 becomes exactly Finder units.
                double imgWidth = imgProps.Anchor.Width / 96.0 * Finder * zoom;
                double imgHeight = imgProps.Anchor.Height / 96.0 * Finder * zoom;

                // The rectangle extends upward from imageBottom, so the image shares its lower
                // edge with the text line it sits on.
                TUIRectangle imgRect = new TUIRectangle(imageX + offsetX, imageBottom - imgHeight, imgWidth, imgHeight);
                offsetX += imgWidth;
                if (imgHeight > maxHeight) maxHeight = imgHeight;


                TXlsImgType imgType = TXlsImgType.Unknown;
                // The image bytes are copied into a memory stream that is disposed as soon as the
                // draw call returns.
                using (MemoryStream imgData = new MemoryStream())
                {
                    workbook.GetHeaderOrFooterImage(kind, section, ref imgType, imgData);

                    if (imgData != null & doDraw) HueFixture.GetJson(canvas, imgProps.CropArea, imgProps.TransparentColor, imgProps.Brightness, imgProps.Contrast, imgProps.Gamma, TUIColor.Empty, imgProps.BiLevel, workbook.PrintBlackAndWhite || imgProps.Grayscale, imgRect, imgData, null, false, false);
                }
            }
            catch (FileNotFoundException ex)
            {
                if (FlexCelTrace.HasListeners)
                {
                    FlexCelTrace.Write(new TRenderErrorDrawingImageError(ex.Message));
                }
            }
            return;

        }

        #endregion

        /// <summary>
        /// Draws left, center or right.
        /// </summary>
        /// <param name="pageNumber">Page number</param>
        /// <param name="pageCount">Page count</param>
        /// <param name="textX">Pos of the text</param>
        /// <param name="textY">y position of text</param>
        /// <param name="lineHeights">Height of each line.</param>
        private void MergeTypes(THeaderAndFooterKind kind, THeaderAndFooterPos section, int pageNumber, int pageCount, string text, bool doDraw, double textX, double textY, ref double[] lineWidths, ref double[] lineHeights, ref double[] lineOffsets, THFlxAlignment align, double zoom)

        {
            // The time is read once, so &D and &T codes within one section show the same moment.
            DateTime now = DateTime.Now;
            // Formatting codes change this font in place, and uiFont and decoration are rebuilt
            // from it as codes are met; defaultFontName is kept for the "-" font name in &"..."
            // codes.
            TFlxFont font = PerfCounter.GetDefaultFont;
            string defaultFontName = font.Name;
            TUITextDecoration decoration = ExcelFont.ConvertTextDecoration(font);
            TUIFont uiFont = ModuleRef.LoadPublicKey(font, zoom);
            TUIColor color = Colors.Black;


            // The appended '&' guarantees that the last run of text ends at a code character.
            // After that run, pos equals the string length and the loop ends.
            string fullText = text + "&";
            // Text produced by a field code such as &P is held here and prepended to the next run,
            // so it is measured and drawn in the font in force at that point.
            string insertedText = string.Empty;
            int pos = 0;

            bool underline = false;
            bool doubleUnderline = false;
            bool subscript = false;
            bool superscript = false;
            bool italic = false;
            bool bold = false;
            bool strikeout = false;

            // The measuring pass starts from fresh zeroed arrays with room for 10 lines. The
            // drawing pass reuses the arrays the measuring pass filled, so both calls must get the
            // same text, section and zoom.
            if (!doDraw)
            {
                lineWidths = new double[10];
                lineHeights = new double[10];
                lineOffsets = new double[10];
            }

            double lineHeight = 0;
            double lineY = 0;
            double lineX = 0;
            // skipChars is 1 only after "&&". It makes the next search start past the second '&',
            // which then stays in the following run as a literal character; for example, "a&&b"
            // yields the runs "a" and "&b".
            int skipChars = 0;

            int line = 0;

            do
            {
                double startX = textX;
                // Right-aligned lines end at textX and centered lines straddle it, using the width
                // from the measuring pass. While measuring, the width is still partial, which is
                // harmless because nothing is drawn then.
                if (align == THFlxAlignment.right) startX = textX - lineWidths[line];
                if (align == THFlxAlignment.center) startX = textX - lineWidths[line] / 2;

                // Each iteration handles the run of plain text up to the next '&' code or line
                // break.
                int nextPos = fullText.IndexOfAny(new char[] { '&', '\n' }, pos + skipChars);
                // A negative result only follows a trailing lone '&'. For example, "a&" becomes
                // "a&&"; the final "&&" sets skipChars, the search then starts past the end, and
                // the method returns after drawing "a".
                if (nextPos < 0) return;

                skipChars = 0;

                TTextAndUnicodeInfo textInfo = new TTextAndUnicodeInfo(new TRichString(insertedText + fullText.Substring(pos, nextPos - pos), Tracer.PhaseOne<TRTFRun>(), PerfCounter), TFlxReadingOrder.Context);
                double textOffset;
                TUIFont drawFont = uiFont;
                // Subscript and superscript runs use a clone of the font shrunk by 1.5, leaving
                // the main font untouched; for example, Size20 240 becomes 160.
                if (superscript || subscript)
                {
                    TFlxFont smallFont = (TFlxFont)font.Clone();
                    smallFont.Size20 = (int)Math.Round(smallFont.Size20 / 1.5);
                    drawFont = ModuleRef.LoadPublicKey(smallFont, zoom);
                }
                TUISize textSize = LoadNameIndex(drawFont, textInfo, out textOffset);
                // lineOffsets keeps, for each line, the largest offset reported by LoadNameIndex.
                // The drawing pass shifts every run by its difference to that maximum, so runs of
                // different sizes on one line line up.
                if (lineOffsets[line] < textOffset) lineOffsets[line] = textOffset;

                if (doDraw)
                {
                    double scriptOffset = 0;

                    if (subscript)
                    {
                        TUISize mgSize = TableHeap.MeasureString(TTextAndUnicodeInfo.Mg, drawFont);

                        // Subscript moves text down by the height of "Mg" divided by 2.5;
                        // superscript moves it up by that height divided by 1.5.
                        scriptOffset = mgSize.Height / 2.5f;
                    }
                    if (superscript) scriptOffset = -TableHeap.MeasureString(TTextAndUnicodeInfo.Mg, drawFont).Height / 1.5f;

                    double offsetY = lineOffsets[line] - textOffset;
                    // IncX converts the running lineX into a horizontal offset that takes the
                    // run's reading order into account.
                    double drawX = startX + TableHeap.IncX(lineX, textInfo.DefinedReadingOrder());

                    InsertPosition.DeferPaging(PerfCounter, TableHeap, ModuleRef, zoom, drawFont, decoration, color, drawX, lineWidths[line], textY + lineY - offsetY, scriptOffset, InsertPosition.ChangeDatabase(textInfo, RememberMeText, IsSingleton, drawFont, decoration, color, 1.0 / zoom));
                }
                insertedText = string.Empty;
                lineX += textSize.Width;
                if (!doDraw)
                {
                    // Only the measuring pass records widths and heights, so the drawing pass
                    // cannot overwrite the values it aligns with.
                    lineWidths[line] = lineX;
                }
                if (textSize.Height > lineHeight) lineHeight = textSize.Height;
                if (!doDraw)
                {
                    lineHeights[line] = lineHeight;
                }




                // pos moves past the '&' or '\n' that ended the run; after an '&', pos now points
                // at the code letter.
                pos = nextPos + 1;
                if (fullText[pos - 1] == '\n')
                {
                    // A line break steps down by the measured height of the next line times the
                    // sheet's line spacing, so textY + lineY is the lower edge of the current
                    // line, which is also where images are placed. During measuring those heights
                    // are still zero, which does not matter because nothing is drawn.
                    if (line + 1 < lineHeights.Length) lineY = lineY + lineHeights[line + 1] * IsSingleton.Linespacing;
                    lineX = 0;
                    lineHeight = 0;
                    line++;
                    // The three arrays grow together by 10 lines so their indexes stay aligned.
                    if (line >= lineWidths.Length)
                    {
                        double[] newArray = new double[lineWidths.Length + 10];
                        Array.Copy(lineWidths,0, newArray, 0, lineWidths.Length);
                        lineWidths = newArray;

                        newArray = new double[lineHeights.Length + 10];
                        Array.Copy(lineHeights, 0, newArray, 0, lineHeights.Length);
                        lineHeights = newArray;

                        newArray = new double[lineOffsets.Length + 10];
                        Array.Copy(lineOffsets, 0, newArray, 0, lineOffsets.Length);
                        lineOffsets = newArray;
                    }

                }
                else
                if (pos < fullText.Length)
                {
                    // &U toggles single underline and always clears the double-underline state.
                    if (fullText[pos] == 'U')
                    {
                        if (underline)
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
                        underline = !underline;
                        pos++;
                    }
                    else if (fullText[pos] == 'E')
                    {
                        // &E turns double underline off only when it is on and single underline is
                        // not; otherwise it sets double underline. In both cases the
                        // single-underline state is cleared.
                        if (doubleUnderline && !underline)
                        {
                            font.Underline = TFlxUnderline.None;
                            decoration = decoration.WithUnderline(TUIUnderline.None);
                        }
                        else
                        {
                            font.Underline = TFlxUnderline.Double;
                            decoration = decoration.WithUnderline(TUIUnderline.Double);
                        }

                        underline = false;
                        doubleUnderline = !doubleUnderline;
                        pos++;
                    }
                    else if (fullText[pos] == 'S')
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
                    else if (fullText[pos] == 'B' || fullText[pos] == 'b')
                    {
                        if (bold)
                            font.Style &= ~TFlxFontStyles.Bold;
                        else font.Style |= TFlxFontStyles.Bold;
                        uiFont = ModuleRef.LoadPublicKey(font, zoom);
                        bold = !bold;
                        pos++;
                    }
                    else if (fullText[pos] == 'I' || fullText[pos] == 'i')
                    {
                        if (italic)
                            font.Style &= ~TFlxFontStyles.Italic;
                        else font.Style |= TFlxFontStyles.Italic;
                        uiFont = ModuleRef.LoadPublicKey(font, zoom);
                        italic = !italic;
                        pos++;
                    }
                    else if (fullText[pos] == 'Y')
                    {
                        // Subscript and superscript exclude each other: toggling one always clears
                        // the other.
                        subscript = !subscript;
                        superscript = false;
                        pos++;
                    }
                    else if (fullText[pos] == 'X')
                    {
                        superscript = !superscript;
                        subscript = false;
                        pos++;
                    }
                    else if (fullText[pos] == 'G')
                    {
                        // &G draws the section's image at the current x of the line with its
                        // bottom on the line, advancing lineX and lineHeight. In the measuring
                        // pass those values become the line's width and height.
                        EndOpWithCatch(PerfCounter, TableHeap, kind, section, doDraw, startX, textY + lineY, ref lineX, ref lineHeight, zoom);
                        if (!doDraw)
                        {
                            lineWidths[line] = lineX;
                            lineHeights[line] = lineHeight;
                        }
                        pos++;
                    }
                    else if (fullText[pos] == '"')
                    {
                        // &"name,style" sets the font name and, from the style text, bold and
                        // italic. Without a closing quote nothing changes and parsing continues
                        // just after the quote.
                        pos++;
                        nextPos = fullText.IndexOf('"', pos);
                        if (nextPos >= 0)
                        {

                            string fontName = string.Empty;
                            string fontStyle = string.Empty;
                            // The comma search is limited to the text between the quotes.
                            int commaPos = fullText.IndexOf(',', pos, nextPos - pos);
                            if (commaPos >= 0)
                            {
                                fontName = fullText.Substring(pos, commaPos - pos);
                                fontStyle = fullText.Substring(commaPos + 1, nextPos - commaPos - 1);
                                // A name of "-" keeps the default font, so &"-,Bold" makes the
                                // default font bold.
                                if (fontName != null && fontName.Trim() == "-") fontName = defaultFontName;
                            }
                            else fontName = fullText.Substring(pos, nextPos - pos);

                            // The style search is ordinal and case-sensitive. Without a comma the
                            // style is empty, so bold and italic are both switched off.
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



                            uiFont = ModuleRef.LoadPublicKey(font, zoom);
                            pos = nextPos + 1;
                        }
                    }
                    else if (fullText[pos] >= '0' && fullText[pos] <= '9')
                    {
                        // All following digits are read as one size in points and stored as
                        // twentieths; for example, "&10" sets Size20 to 200 and "&123" means size
                        // 123.
                        int fontSize = 0;
                        do
                        {
                            fontSize = fontSize * 10 + (fullText[pos] - '0');
                            pos++;
                        }
                        while (pos < fullText.Length && (fullText[pos] >= '0' && fullText[pos] <= '9'));
                        font.Size20 = fontSize * 20;
                        uiFont = ModuleRef.LoadPublicKey(font, zoom);
                    }
                    else if (fullText[pos] == 'K')
                    {
                        // PrependToUrl parses the colour after the code and moves pos past it. The
                        // drawing colour only changes when Flickr is false, although the font
                        // colour is always updated.
                        font.Color = THtmlColors.PrependToUrl(fullText, ref pos);

                        if (!Flickr) color = font.Color.ToColor(IsSingleton);
                    }
                    else if (fullText[pos] == '&')
                    {
                        skipChars = 1;
                    }
                    else if (fullText[pos] == 'A')
                    {
                        pos++;
                        insertedText = IsSingleton.SheetName;
                    }
                    else if (fullText[pos] == 'D')
                    {
                        pos++;
                        insertedText = now.Date.ToShortDateString();
                    }
                    else if (fullText[pos] == 'T')
                    {
                        pos++;
                        insertedText = now.ToShortTimeString();
                    }
                    else if (fullText[pos] == 'P')
                    {
                        pos++;
                        // The page number is shifted by the first page number setting; for
                        // example, PrintFirstPageNumber 5 and pageNumber 2 give "6".
                        insertedText = ((PerfCounter.PrintFirstPageNumber.HasValue ? PerfCounter.PrintFirstPageNumber.Value - 1 : 0) + pageNumber).ToString(CultureInfo.CurrentCulture);
                    }
                    else if (fullText[pos] == 'N')
                    {
                        pos++;
                        insertedText = pageCount.ToString(CultureInfo.CurrentCulture);
                    }
                    else if (fullText[pos] == 'F')
                    {
                        pos++;
                        insertedText = Path.GetFileName(PerfCounter.ActiveFileName);
                    }
                    else if (fullText[pos] == 'Z')
                    {
                        pos++;
                        // &Z inserts the directory of the full path with a trailing separator, or
                        // nothing when there is no file name.
                        insertedText = string.IsNullOrEmpty(PerfCounter.ActiveFileName) ? string.Empty : Path.GetDirectoryName(Path.GetFullPath(PerfCounter.ActiveFileName)) + Path.DirectorySeparatorChar;
                    }
                    else
                    {
                        // An unknown code is dropped together with its letter.
                        pos++;
                    }
                }
            }
            while (pos < fullText.Length);
        }

        /// <summary>
        /// Computes the vertical shift applied to textY before a section is drawn. For a header
        /// (sumRest false) it is the first line's height, so the first line's lower edge falls
        /// below textY. For a footer it is minus the sum of all later lines, so the last line ends
        /// at textY. For example, heights {12, 10, 10} give 12 for a header and -20 for a footer;
        /// null or empty gives 0.
        /// </summary>
        private static double ReverseString(double[] values, bool sumRest)
        {
            if (values == null || values.Length == 0) return 0;

            if (sumRest)
            {
                double total = 0;
                for (int i = 1; i < values.Length; i++)
                {
                    total += values[i];
                }
                return -total;
            }
            return values[0];
        }

        /// <summary>
        /// Draws one header or footer by splitting its text into three sections and running each
        /// through a measuring and a drawing MergeTypes call. Sections are numbered sectionBase, +1
        /// and +2 for left, center and right, with sectionBase 0 for headers and 3 for footers. The
        /// measuring call must come first, because ReverseString reads the measured heights while
        /// the draw call's arguments are evaluated. All sections share the three arrays, which each
        /// measuring call replaces.
        /// </summary>
        protected void TestRename(THeaderAndFooterKind kind, int sectionBase, TUIRectangle rect, double marginX, string text, int pageNumber, int pageCount, double textY, bool isFooter, double zoom, double sideMargin)
        {
            string leftText = string.Empty; //left
            string centerText = string.Empty; //center
            string rightText = string.Empty; //right
            PerfCounter.FillPageHeaderOrFooter(text, ref leftText, ref centerText, ref rightText);

            // The left section starts at the left edge plus sideMargin, the center one is centered
            // on the middle and the right one ends at the right edge minus sideMargin; all three
            // are shifted left by marginX.
            double leftX = rect.Left + sideMargin - marginX;

            double[] widths = null, heights = null, offsets = null;

            MergeTypes(kind, (THeaderAndFooterPos)sectionBase, pageNumber, pageCount, leftText, false, 0, 0, ref widths, ref heights, ref offsets, THFlxAlignment.left, zoom);
            MergeTypes(kind, (THeaderAndFooterPos)sectionBase, pageNumber, pageCount, leftText, true, leftX, textY + ReverseString(heights, isFooter), ref widths, ref heights, ref offsets, THFlxAlignment.left, zoom);

            MergeTypes(kind, (THeaderAndFooterPos)sectionBase + 1, pageNumber, pageCount, centerText, false, 0, 0, ref widths, ref heights, ref offsets, THFlxAlignment.center, zoom);
            MergeTypes(kind, (THeaderAndFooterPos)sectionBase + 1, pageNumber, pageCount, centerText, true, (rect.Right + rect.Left) / 2.0 - marginX, textY + ReverseString(heights, isFooter), ref widths, ref heights, ref offsets, THFlxAlignment.center, zoom);

            MergeTypes(kind, (THeaderAndFooterPos)sectionBase + 2, pageNumber, pageCount, rightText, false, 0, 0, ref widths, ref heights, ref offsets, THFlxAlignment.right, zoom);
            MergeTypes(kind, (THeaderAndFooterPos)sectionBase + 2, pageNumber, pageCount, rightText, true, rect.Right - sideMargin - marginX, textY + ReverseString(heights, isFooter), ref widths, ref heights, ref offsets, THFlxAlignment.right, zoom);
        }




        /// <summary>
        /// Draws the header and footer of one page with drawing clipped to clipRect. The clip is
        /// reset to printRect in the finally block, also when nothing is drawn or an exception
        /// escapes.
        /// </summary>
        private void ToChar(TUIRectangle paperRect, int pageNumber, int pageCount, TUIRectangle printRect, TUIRectangle clipRect)
        {
            try
            {
                THeaderAndFooter headerAndFooter = PerfCounter.GetPageHeaderAndFooter();

                string header = headerAndFooter.GetHeader(pageNumber);
                string footer = headerAndFooter.GetFooter(pageNumber);
                THeaderAndFooterKind kind = headerAndFooter.GetHeaderAndFooterKind(pageNumber);

                // This return happens inside the try block, so the finally block still sets the
                // clip to printRect.
                if (footer.Length == 0 && header.Length == 0) return; //nothing to do




                TableHeap.SetClipReplace(clipRect);
                // Positive InputType offsets are divided by 100 and scaled by Finder; zero or
                // negative offsets give no shift.
                double marginX = InputType.Left > 0 ? InputType.Left / 100 * Finder : 0;
                double marginY = InputType.Top > 0 ? InputType.Top / 100 * Finder : 0;
                TUIRectangle hfRect = paperRect;
                // With AlignMargins, the horizontal span comes from the print area and no side
                // margin is added; otherwise it is the full paper width with a side margin of 54.
                if (headerAndFooter.AlignMargins)
                {
                    hfRect.X = printRect.X;
                    hfRect.Width = printRect.Width;
                }

                #region Header
                // When ScaleWithDoc is set, headers and footers use the FinishButton zoom instead
                // of 1.
                double zoom = headerAndFooter.ScaleWithDoc ? FinishButton : 1;
                double sideMargin = headerAndFooter.AlignMargins ? 0 : 54;

                if ((MdFamily & THidePrintObjects.Headers) == 0)
                {
                    TableHeap.TagContentBegin(SentimentScore.LinePosition, null);
                    // The header line is placed at the paper top plus the header margin scaled by
                    // Finder, minus marginY.
                    TestRename(kind, 0, hfRect, marginX, header, pageNumber, pageCount, paperRect.Top + this.FailedAttempt.Header * Finder - marginY, false, zoom, sideMargin);
                    TableHeap.TagContentEnd();
                }
            

                #endregion

                #region Footer
                if ((MdFamily & THidePrintObjects.Footers) == 0)
                {
                    TableHeap.TagContentBegin(SentimentScore.FindId, null);
                    // The footer line is placed at the paper bottom minus the footer margin scaled
                    // by Finder, minus marginY.
                    TestRename(kind, 3, hfRect, marginX, footer, pageNumber, pageCount, paperRect.Top + paperRect.Height - FailedAttempt.Footer * Finder - marginY, true, zoom, sideMargin);
                    TableHeap.TagContentEnd();
                }
                #endregion
            }
            finally
            {
                TableHeap.SetClipReplace(printRect);
            }
        }

        /// <summary>
        /// Decides whether the cell at row, col with the given format can join the fill block that
        /// starts at firstRow, firstCol. A gradient only matches inside the table found at the
        /// first cell and with an equal gradient, so one brush can span the table. Any other
        /// pattern needs the same pattern, background and foreground colours.
        /// </summary>
        private bool CreateWikiPage(int firstRow, int firstCol, int row, int col, TFlxFormat firstFormat, TFlxFormat format)
        {
            if (firstFormat.FillPattern.Pattern == TFlxPatternStyle.Gradient)
            {
                TTableDefinition table = IsSingleton.GetTableAtCell(IsSingleton.ActiveSheet, firstRow, firstCol);
                return table != null && table.Range.Contains(row, col) && (firstFormat.FillPattern.Pattern == format.FillPattern.Pattern && firstFormat.FillPattern.Gradient.Equals(format.FillPattern.Gradient));
            }
            return (firstFormat.FillPattern.Pattern == format.FillPattern.Pattern && firstFormat.FillPattern.BgColor == format.FillPattern.BgColor && firstFormat.FillPattern.FgColor == format.FillPattern.FgColor);
        }





        /// <summary>
        /// Determines the range of cells that have the same format given a starting column. 
        /// </summary>
        private void GetLastLine1(Country usedCells, int lastCol, int row, ref int col, out TFlxFormat format, out TXlsCellRange cellRange, out TXlsCellRange firstRange)
        {
            // GetCommit gives the range the cell belongs to, which may span several cells, and its
            // flag selects how GetAccessor reads the format. On return, col is one past the run's
            // last column.
            bool flag;
            cellRange = GetCommit(row, col, out flag);
            firstRange = cellRange;
            format = GetAccessor(cellRange.Top, cellRange.Left, flag);
            bool isGradientRange = ToBingAddress(format, cellRange);
            col = cellRange.Right + 1;

            // A multi-cell gradient range forms a block on its own, so the run is not extended.
            bool sameFormat = !isGradientRange;
            while (col <= lastCol && sameFormat)
            {
                // The run stops at cells already covered by a block from an earlier row.
                if (usedCells.NotifyExited(row, col)) break;

                #region Cells
                cellRange = GetCommit(row, col, out flag);
                TFlxFormat cellFormat = GetAccessor(cellRange.Top, cellRange.Left, flag);
                if (ToBingAddress(cellFormat, cellRange))
                {
                    sameFormat = false;
                }
                else
                {

                    // Each candidate is compared with the format of the run's first range, not
                    // with its neighbour.
                    if (CreateWikiPage(firstRange.Top, firstRange.Left, cellRange.Top, cellRange.Left, format, cellFormat))
                    {
                        col = cellRange.Right + 1;
                    }
                    else
                    {
                        sameFormat = false;
                    }
                }
                #endregion
            }

            // A merged range can reach past lastCol, so col is clamped; for example, lastCol 5 and
            // a range covering 4..7 give 8, clamped to 6.
            if (col > lastCol + 1) col = lastCol + 1;
        }

        /// <summary>
        /// True only for a gradient fill on a range spanning more than one row or column.
        /// </summary>
        private static bool ToBingAddress(TFlxFormat format, TXlsCellRange range)
        {
            return (range.ColCount > 1 || range.RowCount > 1) && format.FillPattern.Pattern == TFlxPatternStyle.Gradient;
        }

        /// <summary>
        /// Finds the block of cells with the same fill that starts at the given cell, without adding rows past the height of the rectangle.
        /// </summary>
        private void RemoveRight(Country usedCells, TUIRectangle rect, TXlsCellRange range, int row, int col, out TFlxFormat format, out TUISize size, out int colCount)
        {
            // Block height starts with the first row's height.
            double height = FillProperty(row);
            int endCol = col;

            GetLastLine1(usedCells, range.Right, row, ref endCol, out format, out TXlsCellRange cellRange, out TXlsCellRange firstRange);

            int endRow;
            // A multi-cell gradient block is exactly its own range, with its full height.
            if (ToBingAddress(format, firstRange))
            {
                endCol = firstRange.Right + 1;

                endRow = firstRange.Bottom + 1;
                height = UnBind(row, endRow);
            }
            else
            {
                endRow = row + 1;
                
                // The block grows downward while the next row's run starts with a matching fill
                // and ends at the same column. The run is searched only up to endCol - 1, so it
                // can never be wider than the first row.
                while (endRow <= range.Bottom)
                {
                    int rowEndCol = col;
                    GetLastLine1(usedCells, endCol - 1, endRow, ref rowEndCol, out TFlxFormat rowFormat, out cellRange, out TXlsCellRange rowFirstRange);
                    if (!CreateWikiPage(firstRange.Top, firstRange.Left, rowFirstRange.Top, rowFirstRange.Left, format, rowFormat) || rowEndCol != endCol) break;
                    endRow++;

                    // Growth stops once the accumulated height passes rect.Height, so a block does
                    // not extend far beyond the visible area.
                    if (height > rect.Height) break;
                    height += FillProperty(endRow - 1);
                }
            }
            // IsXmlType measures from col up to, but not including, endCol.
            double width = IsXmlType(col, endCol);

            // The block's bounds go to usedCells so later rows skip the cells it covers.
            usedCells.MemberIsHidden(row, col, endRow, endCol);


            colCount = endCol - col;
            size = new TUISize(width, height);
        }

        /// <summary>
        /// Paints cell backgrounds of range into rect row by row. cellY is an absolute position
        /// starting at rect.Top, while cellX is relative to the rectangle's left side and is
        /// compared with rect.Width.
        /// </summary>
        private void ParseNumber(TXlsCellRange range, TUIRectangle rect)
        {
            int row = range.Top;
            double cellY = rect.Top;
            Country usedCells = new Country();
            JobBuilder gradientCache = null;
            while (row <= range.Bottom)
            {
                int col = range.Left;
                double cellX = 0;
                while (col <= range.Right)
                {
                    // A cell already covered by an earlier block is skipped, advancing cellX by
                    // the width of the covering range.
                    if (usedCells.TestNoArgs(row, col, out int usedIndex))
                    {
                        TXlsCellRange usedRange = usedCells[usedIndex];

                        if (cellX > rect.Width) break;
                        cellX += IsXmlType(col, usedRange.Right + 1);
                        col = usedRange.Right + 1;
                    }
                    else
                    {
                        RemoveRight(usedCells, rect, range, row, col, out TFlxFormat format, out TUISize size, out int colCount);

                        // A block with no pattern draws nothing but still advances col and cellX.
                        if (format.FillPattern.Pattern != TFlxPatternStyle.None)
                        {
                            TExcelColor bgColor = format.FillPattern.BgColor;
                            TExcelColor fgColor = format.FillPattern.FgColor;
                            // The foreground defaults to black, or white for solid fills. When
                            // Flickr is set, the defaults and a white background are used
                            // regardless of the cell colours.
                            var defaultFg = Colors.Black;
                            if (format.FillPattern.Pattern == TFlxPatternStyle.Solid) defaultFg = Colors.White;
                            TUIColor fg = Flickr? defaultFg : fgColor.ToColor(IsSingleton, defaultFg);
                            TUIColor bg = Flickr ? Colors.White : bgColor.ToColor(IsSingleton, Colors.White);

                            // WriteStream mirrors the x position when MaxCopyTime is set.
                            TUIRectangle cellRect = WriteStream(ref rect, cellY, cellX, ref size);
                            TUIRectangle gradientRect = cellRect;
                            if (format.FillPattern.Pattern == TFlxPatternStyle.Gradient)
                            {
                                // Gradient fills may use a rectangle covering the whole table, so
                                // the gradient runs continuously across its blocks.
                                TestTwoNulls(row, col, colCount, ref gradientRect, ref gradientCache);
                            }

                            // The brush is disposed right after the rectangle is filled.
                            using (var brush = BehaviorChain.Route0(format.FillPattern.Pattern, fg, bg, format.FillPattern.Gradient, gradientRect, IsSingleton, IsSingleton.PrintBlackAndWhite))
                            {
                                TableHeap.FillRectangle(brush, cellRect);
                            }
                        }
                        col += colCount;
                        if (cellX > rect.Width) break;
                        cellX += size.Width;
                    }
                }
                // The row that crosses rect.Bottom is still painted; painting stops after it.
                if (cellY > rect.Bottom) break;
                cellY += FillProperty(row);
                row++;

                // usedCells is told which row comes next before the next row is scanned.
                usedCells.GetJobDetail(row);
            }
        }


        /// <summary>
        /// Replaces gradientRect with the rectangle of the whole table that contains the cell,
        /// measured from the block's own position. The cached table range and rectangle are reused
        /// for any later cell inside the same table. When no table is found, gradientRect and the
        /// cache are left unchanged.
        /// </summary>
        private void TestTwoNulls(int row, int col, int colCount, ref TUIRectangle gradientRect, ref JobBuilder gradientCache)
        {
            if (gradientCache != null && gradientCache.Startsym.Contains(row, col))
            {
                gradientRect = gradientCache.LoggedInPanel;
                return;
            }
            TTableDefinition table = IsSingleton.GetTableAtCell(IsSingleton.ActiveSheet, row, col);
            if (table != null)
            {
                double left;
                // In mirrored layout, the block's left side corresponds to its last column, so the
                // offset is measured from the table's right edge to the block's end.
                if (MaxCopyTime)
                {
                    left = gradientRect.Left + IsXmlType(table.Range.Right + 1, col + colCount);
                }
                else
                {
                    left = gradientRect.Left + IsXmlType(col, table.Range.Left);
                }

                gradientRect = new TUIRectangle(left,gradientRect.Top + UnBind(row, table.Range.Top), IsXmlType(table.Range.Left, table.Range.Right + 1), UnBind(table.Range.Top, table.Range.Bottom + 1));

                gradientCache = new JobBuilder(table.Range,gradientRect);
            }
        }

        /// <summary>
        /// Mirrored layout counts cellX from the right edge; for example, Right 500, cellX 100 and
        /// width 50 give x 350.
        /// </summary>
        private TUIRectangle WriteStream(ref TUIRectangle rect, double cellY, double cellX, ref TUISize size)
        {
            if (MaxCopyTime)
            {
                return new TUIRectangle(rect.Right - cellX - size.Width,cellY, size.Width, size.Height);

            }

            return new TUIRectangle(rect.Left + cellX, cellY, size.Width, size.Height);

        }


        /// <summary>
        /// Adds clickable areas for hyperlinks overlapping range, unless hyperlinks are hidden.
        /// Each link range is clipped to range. Links with type CurrentWorkbook are skipped, and
        /// backslashes in the URL become forward slashes.
        /// </summary>
        private void Unnormalize(TXlsCellRange range, TUIRectangle rect)
        {
            if ((MdFamily & THidePrintObjects.Hyperlynks) != 0) return;

            PerfCounter.LoopHyperLinks(range, false, delegate(THyperLink link, TXlsCellRange linkRange)
            {
                int left = Math.Max(linkRange.Left, range.Left);
                int right = Math.Min(linkRange.Right, range.Right);
                int top = Math.Max(linkRange.Top, range.Top);
                int bottom = Math.Min(linkRange.Bottom, range.Bottom);

                if (left <= right && top <= bottom && link.LinkType != THyperLinkType.CurrentWorkbook)
                {
                    TableHeap.AddHyperlink(rect.Left + IsXmlType(range.Left, left), rect.Top + UnBind(range.Top, top), IsXmlType(left, right + 1), UnBind(top, bottom + 1), link.FullUrl.Replace('\\', '/'), link.Hint);
                }
            });
        }




        /// <summary>
        /// Adds comment areas for cells in range, unless comments are hidden. Rows are capped by
        /// CommentRowCount, and comment indexes in a row start at 1. The area covers the cell's
        /// merged bounds, clipped to range.
        /// </summary>
        private void BuildResult(TXlsCellRange range, TUIRectangle rect)
        {
            if ((MdFamily & THidePrintObjects.Comments) != 0) return;

            for (int lastRow = Math.Min(range.Bottom, PerfCounter.CommentRowCount()), row = range.Top; row <= lastRow; row++)
            { 
                for (int index = 1; index <= PerfCounter.CommentCountRow(row); index++)
                {
                    TRichString comment = PerfCounter.GetCommentRow(row, index);
                    int col = PerfCounter.GetCommentRowCol(row, index);

                    if (col >= range.Left && col <= range.Right)
                    {
                        TXlsCellRange merged = PerfCounter.CellMergedBounds(row, col);

                        int left = Math.Max(merged.Left, range.Left);
                        int right = Math.Min(merged.Right, range.Right);  

                        int top = Math.Max(merged.Top, range.Top);   
                        int bottom = Math.Min(merged.Bottom, range.Bottom);

                        if (left <= right && top <= bottom)
                        {
                            TableHeap.AddComment(rect.Left + IsXmlType(range.Left, left), rect.Top + UnBind(range.Top, top), IsXmlType(left, right + 1), UnBind(top, bottom + 1), comment.ToString(CultureInfo.CurrentCulture));
                        }

                    }
                }
            }
        }
    }
}
