/*
 * Turns cells and their pictures into HTML fragments for an export. A cell range can be rendered
 * to one image and written as an img tag, optionally wrapped in a hyperlink anchor. Pictures are
 * placed at offsets built up from the cells before them, with an optional VML shape and an IE
 * 5.5/6 PNG filter span written before each img tag. Cell comments become title attributes, and
 * each cell gets a style body and flags for the borders its neighbours draw. Most markup goes
 * through Escape1, EncodeHtml and the StatusOnColon1/WriteNewEpoch writers, and the output depends
 * on the HTML version and the file format chosen.
 */
using System;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// Allows to export a range of cells or a chart from an Excel file to a set of HTML files.
    /// </summary>
    internal partial class THtmlEngine
    {
        #region Privates
            #region Images =============================
            #region TransformLock
            /// <summary>
            /// Renders the block row1..col2 to an image and writes an img tag for it. The heightPts
            /// and widthPts passed in are overwritten from the rendered size before use. After
            /// that, the image is either saved through the save event (plain HTML) or recorded in
            /// w.GoodUri for output later.
            /// </summary>
            private void TransformLock(ExcelFile xls, THtmlOutput stw, string path, int row1, int col1, int row2, int col2, double heightPts, double widthPts, TRichString text, THtmlExportState w, bool saveImage)
            {
                // The using block disposes the rendered image when this method returns. The entry
                // added to GoodUri gets only strings and the format, never img itself.
                using (TUIImage img = xls.RenderCells(row1, col1, row2, col2, true, ShowHelpJson.Committing.IsHighlighting, ShowHelpJson.Committing.Event3, ShowHelpJson.Committing.AwaitCapable, ShowHelpJson.Committing.WasContentSet, HaveName))
                {
                    string imageFile, imageLink;
                    // The file name comes from the top-left cell, such as "_text_3_2" for row 3,
                    // column 2, and is formatted with the current culture.
                    AddFile(xls, "_text_" + row1.ToString(System.Globalization.CultureInfo.CurrentCulture) + "_" + col1.ToString(System.Globalization.CultureInfo.CurrentCulture), stw, path, 0, REFTYPE, ShowHelpJson.InnerRegister, NonSmoke, false, out imageFile, out imageLink);
                    ImageInformationEventArgs info = new ImageInformationEventArgs(xls, -1, null, null, imageFile, imageLink, text.ToString(), null, null, ShowHelpJson.InnerRegister);
                    // Handlers may change ImageLink, HyperLink, AlternateText or ImageFile, so
                    // every value below is read from info and not from the locals.
                    ChainLinks.OnGetImageInformation(info);

                    string mhtmlId = null;
                    string src = info.ImageLink;
                    // When CreatedTables is set, the source comes from TestLengthOne(img) instead
                    // of the event's link, and the MHTML and escaping steps below are skipped.
                    if (CreatedTables) src = TestLengthOne(img);

                    if (src != null)
                    {
                        if (!CreatedTables)
                        {
                            // For MHTML output with StartNode set, the tag points to a new content
                            // id, and the same id is stored in GoodUri so the image part can be
                            // matched to it.
                            if (REFTYPE == THtmlFileFormat.MHtml && StartNode)
                            {
                                mhtmlId = NewContentId();
                                src = ContentIdUrl(mhtmlId);
                            }
                            else
                            {
                                src = AddBindings(info.ImageLink, info.ImageLinkNeedsEscaping);
                            }
                        }

                        // Pixels are converted to points by dividing by the value passed to
                        // RenderCells after `true` and multiplying by 72. For example, 192 px with
                        // a value of 96 gives 144 pt.
                        widthPts = img.Width / ShowHelpJson.Committing.IsHighlighting * 72d;
                        heightPts = img.Height / ShowHelpJson.Committing.IsHighlighting * 72d;

                        // WriteImageLinkStart and WriteImageLinkEnd use the same condition, so the anchor
                        // opening and closing tags are always written in pairs around the image.
                        WriteImageLinkStart(stw, info.HyperLink, info.HyperLinkTitle);
                        if (b82f26fa09fd54808823af4956713508a == THtmlVersion.Html_32)
                        {
                            StatusOnColon1(stw, Escape1("  <img src='{0}' width='{1}' height='{2}' alt='{3}' border='0' {4}", src, img.Width, img.Height, EncodeHtml(stw, info.AlternateText, TEnterStyle.Char10), w1bcfb2b3f8f04f98a63e5d017094f482));
                        }
                        else
                        {
                            StatusOnColon1(stw, Escape1("  <img src='{0}' width='{1}' height='{2}' alt=\"{3}\" style='display: block; border:none; width:{4:0.##}pt;height:{5:0.##}pt;' {6}", src, img.Width, img.Height, EncodeHtml(stw, info.AlternateText, TEnterStyle.Char10), widthPts, heightPts, w1bcfb2b3f8f04f98a63e5d017094f482));
                        }
                        WriteImageLinkEnd(stw, info.HyperLink);
                    }

                    // Only plain HTML saves the image here. Any other format queues it in GoodUri,
                    // even when src was null and no tag was written.
                    if (REFTYPE == THtmlFileFormat.Html)
                    {
                        if (!CreatedTables)
                        {
                            SaveImageEventArgs saveArgs = new SaveImageEventArgs(xls, -1, null, info.ImageFile, info.ImageLink, info.AlternateText, info.SavedImageFormat, img);
                            ChainLinks.OnSaveImage(saveArgs);
                            // A handler that sets Processed takes over saving. Otherwise the image
                            // is written only when saveImage is true.
                            if (!saveArgs.Processed && saveImage)
                            {
                                TestUpdate(img, info.ImageStream, info.ImageFile, info.SavedImageFormat);
                            }
                        }
                    }
                    else
                    {
                        // EndingWith is applied to the event's link, while src holds the link as
                        // it was written into the tag.
                        w.GoodUri.Add(new CallStackPanel(row1, col1, src, EndingWith(info.ImageLink), info.SavedImageFormat, mhtmlId));
                    }
                }
            }
            #endregion

            /// <summary>
            /// Lets anchors around images drop the underline. HTML 3.2 gets no style attribute at
            /// all.
            /// </summary>
            private string ImgHyperLinkDisplay
            {
                get
                {
                    if (b82f26fa09fd54808823af4956713508a == THtmlVersion.Html_32) return "";
                    return"style='text-decoration: none;'";
                }
            }

            #region TitleAttribute
            /// <summary>
            /// Returns a title attribute with a leading space, or an empty string for a null or
            /// empty tooltip, so callers can concatenate it unconditionally.
            /// </summary>
            private string TitleAttribute(string tooltip, THtmlOutput sb)
            {
                if (!string.IsNullOrEmpty(tooltip)) return " title=\"" + EncodeHtml(sb, tooltip, TEnterStyle.Char10) + "\"";
                return "";
            }
            #endregion

            #region WriteImageIniTagHyperlink
            private void WriteImageLinkStart(THtmlOutput stw, string hyperLink, string hyperLinkTip)
            {
                // No anchor is written when hyperlinks are hidden through the Hyperlynks flag,
                // even if a link exists.
                if (hyperLink != null && (OctalInteger & THidePrintObjects.Hyperlynks) == 0)
                    WriteNewEpoch(stw, Escape1("  <a href=\"{0}\"{1} {2}>", EncodeUrl(stw, hyperLink), TitleAttribute(hyperLinkTip, stw), ImgHyperLinkDisplay));
            }
            #endregion

            #region WriteImageEndTagHyperlink
            private void WriteImageLinkEnd(THtmlOutput where, string hyperLink)
            {
                if (hyperLink != null && (OctalInteger & THidePrintObjects.Hyperlynks) == 0)
                    WriteNewEpoch(where, "  </a>");
            }
            #endregion
            #endregion

            #region Annotations ===============

            #region Write RTF 
            /// <summary>
            /// Builds the title attribute that shows a cell's comment, with line breaks encoded by
            /// TEnterStyle.Char10.
            /// </summary>
            private string CommentTitle(THtmlOutput stw, ExcelFile xls, int row, int col)
            {
                // Hidden comments give an empty string, so the cell gets no title at all.
                if ((OctalInteger & THidePrintObjects.Comments) != 0)  return string.Empty;
                TRichString comment = xls.GetComment(row, col);

                // An empty comment also gives no attribute, so the markup never holds title = "".
                if (comment.Value.Length == 0) return string.Empty;

                return Escape1(" title = \"{0}\"", EncodeHtml(stw, comment.Value, TEnterStyle.Char10));
            }
            #endregion

            #region Find
            /// <summary>
            /// Walks a grid of image lists whose cell [i, j] belongs to sheet cell (row + i, col +
            /// j). Each image is given the offset of its cell's top-left corner.
            /// </summary>
            private void FindAllUsers(FlexCel.Core.ExcelFile xls, THtmlOutput stw, int row, int col, THtmlImage[,][] ranges, THtmlExportState wToDisplay)
            {
                if (ranges == null) return;
                
                double y = 0;
                
                // y adds GetLogger for each row already passed, and x restarts at 0 on each row
                // and adds RecognizeAlias for each column. For example, images in [1, 2] get y
                // from row and x from col plus col + 1.
                for (int i = 0; i < ranges.GetLength(0); i ++)
                {
                    double x = 0;
                    for (int j = 0; j < ranges.GetLength(1); j++)
                    {
                        // Cells without images are null, but their column still adds to x so later
                        // cells keep the right offset.
                        if (ranges[i, j] != null)
                            foreach (THtmlImage range in ranges[i, j])
                            {
                                ToEnumerable(xls, stw, y, x, range, wToDisplay);
                            }
                        x += RecognizeAlias(xls, col + j);
                    }
                    y += GetLogger(xls, row + i);
                }
            }
            #endregion

						/// <summary>
						/// Writes one image at the given offsets, inside an anchor when the image's
						/// Filter is non-null. AltText serves as the link title.
						/// </summary>
						private void ToEnumerable(ExcelFile xls, THtmlOutput stw, double top, double left, THtmlImage range, THtmlExportState w)
						{
	            	WriteImageLinkStart(stw, range.Filter, range.AltText);

	            	switch (b82f26fa09fd54808823af4956713508a)
	            	{
	            		case THtmlVersion.Html_32:
	                    // The HTML 3.2 tag has no positioning, so top and left do not show up in
	                    // its markup.
	                    AnalyzeSeq(stw, top, left, range);
	            			break;

	            		default:
	                    WriteImage(xls, stw, top, left, range, w);
	            			break;            	
	            	}

	            	WriteImageLinkEnd(stw, range.Filter);			
						}
						
            #region AnalyzeSeq
            /// <summary>
            /// Writes a bare img tag with pixel sizes from lr.Size and border='0'. The two offsets
            /// are not used in the markup.
            /// </summary>
            private void AnalyzeSeq(THtmlOutput stw, double leftPadPt, double topPadPt, THtmlImage lr)
            {
								StatusOnColon1(stw, Escape1("  <img src='{0}' width='{1}' height='{2}' alt='{3}' border='0' {4}", lr.FileName, lr.Size.Width, lr.Size.Height, EncodeHtml(stw, lr.Alignment, TEnterStyle.Char10), w1bcfb2b3f8f04f98a63e5d017094f482));
            }
            #endregion

            #region WriteImage
            /// <summary>
            /// Writes one positioned image. The order is an optional VML shape, then the IE 5.5/6
            /// PNG span, then the image itself.
            /// </summary>
            private void WriteImage(FlexCel.Core.ExcelFile xls, THtmlOutput stw, double topPage, double leftPage, THtmlImage lr, THtmlExportState w)
            {
                string outlook2007Decl = string.Empty;
                // The VML shape is written only for real images. When PictureFile is set, FileName is
                // written out as raw markup, and the img tag gets no v:shapes reference.
                if (Undefined.Outlook2007CssSupport && !lr.PictureFile)
                {
                	System.Guid gNewID = Guid.NewGuid();
                	string guid = gNewID.ToString("N", System.Globalization.CultureInfo.InvariantCulture);
                	// The Guid makes the shape id unique across calls, even when GroupIndex
                	// repeats. The same id is put into v:shapes on the img tag so the two refer to
                	// each other.
                	string shapeId = "picture" + guid + lr.GroupIndex.ToString(System.Globalization.CultureInfo.InvariantCulture);
                	
                    // Here the sixth to ninth values are the crop size, the z-index and the shape
                    // id. Row1 and Col1 go on to TestOr inside WriteVmlShape.
                    WriteVmlShape(xls, stw, lr.FileName, EncodeHtml(stw, lr.Alignment, TEnterStyle.Char10), lr.Location.X, lr.Location.Y, lr.Crop.Width, lr.Crop.Height, lr.SubImageIndex, shapeId, lr.Row1, lr.Col1, w);                    
                	outlook2007Decl = Escape1("v:shapes='{0}'", shapeId);
                }

                // The span is written before the img tag and uses the same top, left, z-index and
                // crop size, so both sit in the same place.
                WriteIE6PngSpan(xls, stw, topPage, leftPage, lr, w);
                if (Undefined.Outlook2007CssSupport) JobsPaused(stw);

                // When PictureFile is set, FileName already holds the markup and is written
                // without escaping.
                if (lr.PictureFile)
                {
                    StatusOnColon1(stw, lr.FileName);
                }
                else
                {
                    // The pixel width and height come from Size, while the CSS size in points
                    // comes from Crop. The digit passed to AddSuffix matches the position of the
                    // TestOr value in the argument list, as with "1" and "2" in the span and VML
                    // calls, so both must change together.
                    StatusOnColon1(stw, Escape1("  <img src='{0}' width='{1}' height='{2}' alt=\"{3}\" class = 'imagediv' style='margin-top: {4:0.##}pt; " + AddSuffix(xls, "5") + "; z-index:{8};width:{9:0.##}pt;height:{10:0.##}pt;' {11} {12}", lr.FileName, lr.Size.Width, lr.Size.Height, EncodeHtml(stw, lr.Alignment, TEnterStyle.Char10), lr.Location.Y + topPage, TestOr(xls, lr.Location.X + leftPage, lr.Row1, lr.Col1, w), lr.Crop.Width, lr.Crop.Height, lr.SubImageIndex, lr.Crop.Width, lr.Crop.Height, outlook2007Decl, w1bcfb2b3f8f04f98a63e5d017094f482));
                }

                if (Undefined.Outlook2007CssSupport) DeleteArea(stw);
            }
            #endregion

            #region Delim

            #region WriteIE6PngSpan
            private void WriteIE6PngSpan(FlexCel.Core.ExcelFile xls, THtmlOutput stw, double topPagePts, double leftPagePts, THtmlImage lr, THtmlExportState w)
            {
                // For IE 5.5 and 6 only, PNGs are drawn a second time as a span with the
                // AlphaImageLoader filter. This block is written before the img tag in WriteImage.
                if (Undefined.IE6TransparentPngSupport && lr.ImageFormat == THtmlImageFormat.Png)
                {
                    StatusOnColon1(stw, "<!--[if gte IE 5.5]>");
                    StatusOnColon1(stw, "<![if lt IE 7]>");
                    // Top adds the page offset to the image's own Y. Left goes through TestOr with
                    // the image's Row1 and Col1, as the img tag does.
                    WriteNewEpoch(stw, Escape1("  <span style='margin-top: {0:0.##}pt; " + AddSuffix(xls, "1") + "; z-index:{2};", lr.Location.Y + topPagePts, TestOr(xls, lr.Location.X + leftPagePts, lr.Row1, lr.Col1, w), lr.SubImageIndex));
                    WriteNewEpoch(stw, "{filter:progid:DXImageTransform.Microsoft.AlphaImageLoader(src=");
                    // FileName is placed in the filter unquoted and unescaped.
                    WriteNewEpoch(stw, lr.FileName + ",sizingMethod=scale");
                    WriteNewEpoch(stw, ")};");
                    StatusOnColon1(stw, Escape1("width:{0:0.##}pt;height:{1:0.##}pt;position:absolute;'></span>", lr.Crop.Width, lr.Crop.Height));
                    StatusOnColon1(stw, "<![endif]>");
                    StatusOnColon1(stw, "<![endif]-->");
                }
            }
            #endregion

            /// <summary>
            /// Returns an empty string unless PNG support for IE 6 is on and the format is PNG. The
            /// output must be followed by IE6PngFixEnd with the same format.
            /// </summary>
            private string IE6PngFixStart(double heightPts, double widthPts, string scrPath, THtmlImageFormat imageFormat)
            {
                StringBuilder sb = new StringBuilder();
                if (Undefined.IE6TransparentPngSupport && imageFormat == THtmlImageFormat.Png)
                {
                    sb.Append("<!--[if gte IE 5.5]>");
                    sb.Append("<![if lt IE 7]>");
                    sb.Append("<span style='display:inline-block;{filter:progid:DXImageTransform.Microsoft.AlphaImageLoader(src=");
                    sb.Append(scrPath);
                    sb.Append(")};");
                    // Width is written before height, although the parameters come in the opposite
                    // order.
                    sb.Append(Escape1("width:{0:0.##}pt;height:{1:0.##}pt'>", widthPts, heightPts));
                    sb.Append("<![endif]>");
                    sb.Append("<![endif]-->");
                    // This opens a conditional comment that browsers from IE 7 on, and non-IE
                    // browsers, read as ordinary markup. It must be closed by the
                    // "<!--><![endif]-->" that IE6PngFixEnd writes, so the two are only useful as a
                    // pair for the same imageFormat.
                    sb.Append("<!--[if gte IE 7]><!-->");
                }
                // When the condition fails, both this method and IE6PngFixEnd return empty
                // strings, so the pair stays balanced.
                return sb.ToString();
            }

            /// <summary>
            /// Ends the markup opened by IE6PngFixStart and returns an empty string under the same
            /// condition as Start.
            /// </summary>
            private string IE6PngFixEnd(THtmlImageFormat imageFormat)
            {
                StringBuilder sb = new StringBuilder();
                if (Undefined.IE6TransparentPngSupport && imageFormat == THtmlImageFormat.Png)
                {
                    // This closes the block opened at the end of IE6PngFixStart and then closes
                    // the span opened there, but only for IE 5.5 and 6.
                    sb.Append("<!--><![endif]-->");
                    sb.Append("<!--[if gte IE 5.5]>");
                    sb.Append("<![if lt IE 7]>");
                    sb.Append("</span>");
                    sb.Append("<![endif]>");
                    sb.Append("<![endif]-->");
                }
                return sb.ToString();
            }
            #endregion

            #region WriteShapeHTML
            
            /// <summary>
            /// In the call from WriteImage, left carries the z-index, a carries the shape id, and
            /// imageId and z carry the row and column for TestOr. dxPad and dyPad are the image's
            /// own location, with no page offsets added.
            /// </summary>
            private void WriteVmlShape(FlexCel.Core.ExcelFile xls, THtmlOutput stw, string png, string title, double dxPad, double dyPad, double widthPts, double heightPts, double left, string a, int imageId, int z, THtmlExportState w)
            {
                // Index {2} is produced by AddSuffix with the TestOr result as argument 2, and {6}
                // is the shape id that the img tag references.
                StatusOnColon1(stw, Escape1("  <!--[if gte vml 1]><v:shape id=\"{6}\" type=\"#_x0000_t75\" alt=\"{0}\" style='position:absolute;margin-top: {1:0.##}pt; " + AddSuffix(xls, "2") + ";width: {3:0.##}pt; height: {4:0.##}pt; z-index:{5};mso-wrap-style:square;mso-position-horizontal:absolute;mso-position-horizontal-relative:text;mso-position-vertical:absolute;mso-position-vertical-relative:text'>", title, dyPad, TestOr(xls, dxPad, imageId, z, w), widthPts, heightPts, left, a));
                StatusOnColon1(stw, Escape1("<v:imagedata src=\"{0}\" />", png));
                // No arguments are passed, so the text goes through Escape1 unchanged.
                StatusOnColon1(stw, Escape1("</v:shape><![endif]-->", Array.Empty<object>()));
            }

            private void JobsPaused(THtmlOutput stw)
            {
            }

            private void DeleteArea(THtmlOutput stw)
            {
            }
            #endregion
            #endregion

            #region Methods
            #region GetObjectData
            /// <summary>
            /// Produces the cell's image markup and its style body. hlink is built in two steps: a
            /// CSS rule or an empty string, then the DoBulkInsert text appended.
            /// </summary>
            private void GetObjectData(THtmlOutput stw, ExcelFile xls, int row, int col, THtmlExportState wToDisplay, int expand, TXlsCellRange ctr, out string hlink, out string images)
            {
                TFlxFormat fmt = wToDisplay.DispatchFn.IsUnicode(xls, row, col, false);

                // The CSS rule is added below only when this result is exactly String.Empty.
                images = MethodCallTest(xls, fmt, wToDisplay, true);

                // When the cell has image markup, the rule body is skipped and hlink starts empty.
                if (images == String.Empty) hlink = TCssRule.GetRuleBody(xls, fmt, fmt.Font.Name, ErrorCallback, HaveName, true); else hlink = string.Empty;

                // CreateSet is given the column, and when it returns true, star becomes the
                // RecognizeAlias value for that column, otherwise 0.
                bool hasCond = CreateSet(stw, wToDisplay, col, expand);
                double star = hasCond ? RecognizeAlias(xls, col) : 0;
                TFlxApplyBorders apply = OnInsert(xls, row, col, wToDisplay, ctr, fmt);

                // The neighbour border flags from OnInsert are passed along so DoBulkInsert can
                // take them into account.
                hlink += DoBulkInsert(xls, fmt, fmt, true, TAlignSide.EndPoints, hasCond, star, 1, false, 0, 1, false, null, apply);
                
            }
            #endregion

			#region BuildStyles
			/// <summary>
			/// Without a workbook, the fallback is the named color "silver", which is the same
			/// 0xC0C0C0 used as the default below.
			/// </summary>
			private static String GetGridLinesColor(FlexCel.Core.ExcelFile xls)
            {
				if (xls != null)
					return GetHtmlColor(xls, xls.GridLinesColor, TUIColor.FromArgb(0xC0, 0xC0, 0xC0));

				return "silver";
            }
            #endregion
            #region OnInsert
            /// <summary>
            /// Sets a flag for each side whose neighbour inside ctr draws a border on the shared
            /// edge. If QueryableGroup fails, all flags stay false.
            /// </summary>
            private TFlxApplyBorders OnInsert(ExcelFile xls, int row, int col, THtmlExportState w, TXlsCellRange ctr, TFlxFormat format)
            {
                TFlxApplyBorders apply = new TFlxApplyBorders();
                if (!QueryableGroup(xls)) return apply;

                // In a left-to-right sheet, the left neighbour of column 5 is column 4. In a
                // right-to-left sheet it is column 6, and its right border sets apply.Left.
                int direction = xls.SheetIsRightToLeft ? -1 : 1; //If RTL we should reverse left and right
                
                // Neighbours outside ctr are never checked. For example, with col equal to
                // ctr.Left in a left-to-right sheet, apply.Left stays false.
                if (col - direction >= ctr.Left && col - direction <= ctr.Right)
                {
                    TFlxFormat otherFormat = w.DispatchFn.IsUnicode(xls, row, col - direction, false);
                    // If the neighbouring cell has no such border, the column format of that
                    // column is checked instead.
                    if (otherFormat.Borders.Right.Style == TFlxBorderStyle.None) otherFormat = xls.GetFormat(xls.GetColFormat(col - direction));
                    if (otherFormat.Borders.Right.Style != TFlxBorderStyle.None) apply.Left = true;
                }

                if (col + direction <= ctr.Right && col + direction >= ctr.Left)
                {
                    TFlxFormat otherFormat = w.DispatchFn.IsUnicode(xls, row, col + direction, false);
                    if (otherFormat.Borders.Left.Style == TFlxBorderStyle.None) otherFormat = xls.GetFormat(xls.GetColFormat(col + direction));
                    if (otherFormat.Borders.Left.Style != TFlxBorderStyle.None) apply.Right = true;
                }

                // Top and bottom neighbours are checked only through the cell format, with no
                // column-format fallback.
                if (row - 1 >= ctr.Top && w.DispatchFn.IsUnicode(xls, row - 1, col, false).Borders.Bottom.Style != TFlxBorderStyle.None)
                    apply.Top = true;

                if (row + 1 <= ctr.Bottom && w.DispatchFn.IsUnicode(xls, row + 1, col, false).Borders.Top.Style != TFlxBorderStyle.None)
                    apply.Bottom = true;

                return apply;
            }
            #endregion

            #region CreateSet
            /// <summary>
            /// Returns true unless the writer has no FragmentPositions or ConditionalAnd.ReadNode
            /// accepts this column and expand. x is the column index.
            /// </summary>
            private bool CreateSet(THtmlOutput stw, THtmlExportState w, int x, int expand)
            {
                // Without FragmentPositions on the writer, there is never anything to apply.
                if (stw.FragmentPositions == null) return false;

                // A true result from ReadNode means there is nothing to apply, so the caller
                // passes 0 for star.
                if (w.ConditionalAnd.ReadNode(x, expand)) return false;

                return true;
            }
            #endregion
            #endregion
        #endregion
    }
}
