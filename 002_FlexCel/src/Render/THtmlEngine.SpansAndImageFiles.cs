/*
 * Prepares and writes the HTML for a sheet's cells and images. Before a sheet is written,
 * LoadCompleted records its merged ranges in sheetData.OriginalMargin, then (unless images are
 * hidden) walks the printable objects and stores one THtmlImage per object in sheetData.MemStream,
 * keyed by its anchor row and column, while the image files are named, reported through
 * OnGetImageInformation and saved or loaded. For HTML 3.2 the image areas are added to the
 * merged-range store and the images are re-keyed to the top-left cell of the range that holds
 * them. While rows are written, AddBookmark emits the td cells between two columns and writes any
 * stored images inside them. The remaining helpers build width attributes, MIME types, file
 * extensions and image file paths.
 */
using System;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using FlexCel.Core;
using System.IO;
using System.IO.Compression;
using System.Globalization;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;


namespace FlexCel.Render
{
    internal partial class THtmlEngine
	{
		/// <summary>
		/// With HTML 3.2, whether the images of the sheet are laid out as rows of their own instead of inside the cells
		/// they cover. Nothing sets it, so images go inside the cells.
		/// </summary>
		private bool CommentParser;

		#region Styling

        /// <summary>
        /// Builds the width attribute for a column, or for the heading column when col is negative.
        /// Returns an empty string when CreateSet says no width is written.
        /// </summary>
        private string GetMessageById(THtmlOutput outStream, ExcelFile xls, THtmlExportState sheetData, int col, int colCount)
        {
            if (!CreateSet(outStream, sheetData, col, colCount)) return "";

			// A negative column means there is no real column, and the HeadingWidth width is used
			// instead.
			double width = col >=0? RecognizeAlias(xls, col): HeadingWidth; 

			if (b82f26fa09fd54808823af4956713508a == THtmlVersion.Html_32)
			{
				// HTML 3.2 takes pixels: points are scaled by 96/72, so a 54 pt column becomes 72.
				return " width = '" + ((width * 96.0 / 72.0).ToString(BlueChannel, System.Globalization.CultureInfo.InvariantCulture)) + "' ";
			}
			else
			{
				// CSS keeps points, and the 0.## pattern writes at most two decimals, so 12.5
				// gives 12.5pt and 12 gives 12pt.
				return Escape1(" style = 'width:{0:0.##}pt;' ", width);
			}
        }

        #endregion

		#region Html Encode

        /// <summary>
        /// Writes one td through GetRawResponse, with spaces as its colspan, then sets spaces back
        /// to 1. A span of 0 or 1 adds no colspan attribute.
        /// </summary>
        private void PrimType(THtmlOutput outStream, string cellStart, string[] bookmarks, ref int spaces, string content)
        {

            GetRawResponse(outStream, cellStart, spaces, bookmarks, content);

            spaces = 1;
        }

        /// <summary>
        /// A null cellStart writes nothing at all, not even the closing tag. Otherwise the order
        /// is: the opening text, the colspan when it is above 1, '&gt;', then the bookmark spans,
        /// then the content, then "&lt;/td&gt;".
        /// </summary>
        private void GetRawResponse(THtmlOutput outStream, string cellStart, int colSpan, string[] bookmarks, string content)
        {
            if (cellStart == null)
            {
                return;
            }


            TestKeepTemp(outStream, cellStart);

            if (colSpan > 1)
            {
                WriteNewEpoch(outStream, " colspan = '" + colSpan.ToString(System.Globalization.CultureInfo.InvariantCulture) + "'");
            }

            WriteNewEpoch(outStream, ">");
            // HTML 3.2 puts a non-breaking space in each of these cells, so the cell is never
            // empty.
            if (b82f26fa09fd54808823af4956713508a == THtmlVersion.Html_32) WriteNewEpoch(outStream, "&nbsp;");

            if (bookmarks != null)
            {
                // Each non-empty bookmark becomes an empty span carrying that id. Null or empty
                // entries are skipped.
                for (int i = 0; i < bookmarks.Length; i++)
                {
                    if (!string.IsNullOrEmpty(bookmarks[i]))
                        WriteNewEpoch(outStream, Escape1("<span id='{0}'></span>", bookmarks[i]));
                }
            }

            if (!string.IsNullOrEmpty(content))
            {
                WriteNewEpoch(outStream, content);
            }

            StatusOnColon1(outStream, "</td>");
        }



        #endregion

        #region  Methods

        /// <summary>
        /// Writes the td cells for the columns strictly between curcol and nextCol, on the row
        /// passed as col. The col argument is used as the row throughout, for example as
        /// merged.Top. With curcol 3 and nextCol 6, columns 4 and 5 are written; with nextCol 4,
        /// nothing is written.
        /// </summary>
        private void AddBookmark(ExcelFile xls, THtmlOutput _outStream, int col, int curcol, int nextCol, THtmlExportState ErrorSink, TXlsCellRange MergedCell)
		{
			if (nextCol - curcol <= 1) return;

			WriteNewEpoch(_outStream, "  ");
			int spaces = 0;
			for (int i = curcol + 1; i < nextCol; i++)
			{
				// Columns of zero width are hidden and get no td.
				if (RecognizeAlias(xls, i) <= 0) continue; // don't print hidden cells.

				THtmlImage[, ][] ErrStream;
				string classname = string.Empty;
				string cssStyle = string.Empty;
				string style;
				if (b82f26fa09fd54808823af4956713508a == THtmlVersion.Html_32)
				{
					// HTML 3.2 builds the style from the cell format. The width is 0 when
					// CreateSet reports no width for the column.
					bool usesBorders = CreateSet(_outStream, ErrorSink, i, 1);
					double width = usesBorders? RecognizeAlias(xls, i): 0;
					TFlxFormat f = ErrorSink.DispatchFn.IsUnicode(xls, col, i, false);
					style = " " + DoBulkInsert(xls, f, f, true, TAlignSide.EndPoints, usesBorders, width, 1, false, 0, 1, false, null, new TFlxApplyBorders());
				}
				else //CSS
				{
					//bookmarks are added to _outStream below.

					GetObjectData(_outStream, xls, col, i, ErrorSink, 1, MergedCell, out cssStyle, out classname);
					// CSS gets both the inline style and the class name from GetObjectData.
					style = cssStyle.Length == 0 ? "" : " style = '" + cssStyle + "'";

				}

				// The class name is only written when GetObjectData gave one, with
				// ConvertEntity(i, false) appended.
				string clazz = classname.Length == 0 ? string.Empty : " class = '" + classname + ConvertEntity(i, false) + "'";

				TXlsCellRange merged = GetExportedMergedRange(col, i, ErrorSink);
				// Only the top-left cell of a merged range writes a td. The other cells are covered
				// by its colspan and rowspan.
				if (i != merged.Left || col != merged.Top) continue;
				string mergeRange = string.Empty;
				if (!merged.IsOneCell)
				{
					// Spans count only visible rows and columns. A merge over columns 2 to 4 with
					// column 3 hidden, on rows 5 to 6, gives colspan 2 and rowspan 2.
					mergeRange = Escape1(" colspan = '{0}' rowspan ='{1}'", CountVisibleCols(xls, merged.Left, merged.Right), CountVisibleRows(xls, merged.Top, merged.Bottom));
				}

				string[] StaticNames = GetNameIds(col, i, ErrorSink, xls);
				// When MemStream holds images for this cell, an image cell is written and the
				// images are placed inside it. Otherwise a plain cell goes through PrimType.
				if (ErrorSink.MemStream.WriteSymbol(col, i, 1, 1, out ErrStream))
				{
					spaces = 0;
					if (b82f26fa09fd54808823af4956713508a == THtmlVersion.Html_32)
					{
						TestKeepTemp(_outStream, "<td" + style + mergeRange + CommentTitle(_outStream, xls, col, i) + ">");

					}
					else
					{
						if (classname.Length == 0)
						{
							// An image cell with no class of its own gets the imagecell class.
							TestKeepTemp(_outStream, "<td class = 'imagecell'" + mergeRange + CommentTitle(_outStream, xls, col, i) + style + ">");
						}
						else
						{
							// When the cell has a class, its inline style first forces top-left
							// alignment and zero padding, then adds the cell's own CSS.
							TestKeepTemp(_outStream, "<td" + clazz + mergeRange + CommentTitle(_outStream, xls, col, i) + " style = 'vertical-align:top;text-align:left;padding:0;" + cssStyle +"'>");
						}

					}

					// Bookmarks wrap the images as open spans. The loop after FindAllUsers skips
					// the same empty entries, so each span written here gets exactly one
					// "</span>".
					if (StaticNames != null)
					{
						for (int k = 0; k < StaticNames.Length; k++)
						{
							if (!string.IsNullOrEmpty(StaticNames[k]))
								WriteNewEpoch(_outStream, Escape1("<span id='{0}'>", StaticNames[k]));
						}
					}

					FindAllUsers(xls, _outStream, col, i, ErrStream, ErrorSink);
				
					if (StaticNames != null)
					{
						for (int index = 0; index < StaticNames.Length; index++)
						{
							if (!string.IsNullOrEmpty(StaticNames[index]))
								WriteNewEpoch(_outStream, "</span>");
						}
					}

					WriteCellAnchors(xls, _outStream, col, i, ErrorSink);
					StatusOnColon1(_outStream, "</td>");
				}
				else
				{
					// spaces is 0 here, so PrimType writes no colspan. Merged cells take their
					// spans from mergeRange instead.
					PrimType(_outStream, "<td" + clazz + style + mergeRange + CommentTitle(_outStream, xls, col, i), StaticNames, ref spaces, GetCellAnchors(xls, col, i, ErrorSink));
				}
			}
			StatusOnColon1(_outStream, "");
		}

		/// <summary>
		/// Counts the columns from left to right, both ends included, whose width is above zero.
		/// The result is 0 when all of them are hidden.
		/// </summary>
		private int CountVisibleCols(ExcelFile xls, int left, int right)
		{
			int count = 0;
			for (int i = left; i <= right; i++)
			{
				if (xls.GetColWidth(i, true) > 0) count++;
			}

			return count;
		}

		/// <summary>
		/// Counts the rows from top to bottom, both ends included, whose height is above zero.
		/// </summary>
		private int CountVisibleRows(ExcelFile xls, int top, int bottom)
		{
			int count = 0;
			for (int i = top; i <= bottom; i++)
			{
				if (xls.GetRowHeight(i, true) > 0) count++;
			}

			return count;
		}

        internal void WriteHtmlEnd (TextWriter _outStream)
		{
			IsUsingLine(_outStream, "</html>");
        }
        #endregion
        
        /// <summary>
        /// Any format other than Gif, Jpeg or Svg is reported as PNG.
        /// </summary>
        internal static string GetImageMimeType(THtmlImageFormat imageFormat)
        {
            switch (imageFormat)
            {
                case THtmlImageFormat.Gif:
                    return "image/gif";

                case THtmlImageFormat.Jpeg:
                    return "image/jpeg";

                case THtmlImageFormat.Svg:
                    return "image/svg+xml";

                default:
                    return "image/png";
            }
        }

        /// <summary>
        /// isSvg takes priority over the format, so an SVG picture gets .svg even when PNG was
        /// chosen. Formats that are not listed get .png.
        /// </summary>
        private static string GetImageExtension(THtmlImageFormat imageFormat, bool isSvg)
        {
            if (isSvg) return ".svg";
            switch (imageFormat)
            {
                case THtmlImageFormat.Gif:
                    return ".gif";

                case THtmlImageFormat.Jpeg:
                    return ".jpg";

                case THtmlImageFormat.Svg:
                    return ".svg";

                default:
                    return ".png";
            }
        }

        /// <summary>
        /// There is no Svg case, so Svg and all other unlisted formats map to Png.
        /// </summary>
        internal static TXlsImgType GetImageType(THtmlImageFormat imageFormat)
        {
            switch (imageFormat)
            {
                case THtmlImageFormat.Gif:
                    return TXlsImgType.Gif;

                case THtmlImageFormat.Jpeg:
                    return TXlsImgType.Jpeg;

                default:
                    return TXlsImgType.Png;
            }
        }

        /// <summary>
        /// Returns null when the shape has no nested options, no hyperlink, or an empty FullUrl.
        /// The title is set from Hint only when a URL is found, and that URL is passed through
        /// BuildNotQuery.
        /// </summary>
        private static string GetShapeLinkUrl(ExcelFile xls, int objectIndex, TShapeProperties shapeProps, out string hyperLinkTitle)
        {
            hyperLinkTitle = null;
            TShapeOptionList shapeOptions = shapeProps.NestedOptions;
            if (shapeOptions != null)
            {
                THyperLink hl = (THyperLink)shapeOptions.AsHyperLink(xls, TShapeOption.pihlShape, (TDrawingHyperlink)null);
                if (hl == null || string.IsNullOrEmpty(hl.FullUrl)) return null;
                hyperLinkTitle = hl.Hint;
                return BuildNotQuery(hl.FullUrl);
            }
            return null;
        }

        /// <summary>
        /// GUID naming gives 32 hex digits plus the extension, unique on each call. Otherwise the
        /// output file's base name, then "_sheetIndex" (left out for sheet 0), then the suffix, the
        /// object index and the extension. For report.htm, sheet 2, suffix "_image", object 5 and
        /// PNG, the name is report_2_image5.png; on sheet 0 it is report_image5.png.
        /// </summary>
        private void AddFile(ExcelFile xls, string suffix, THtmlOutput outStream, string imagePath, int objectIndex, THtmlFileFormat fileFormat, THtmlImageFormat imageFormat, int sheetIndex, bool isSvg, out string imageFile, out string imageLink)
        {
            string fileName = string.Empty;
            if (ShowHelpJson.Committing.LogimelnoTrale == TImageNaming.Guid)
            {
                fileName = Guid.NewGuid().ToString("N", System.Globalization.CultureInfo.InvariantCulture) + GetImageExtension(imageFormat, isSvg);
            }
            else
            {
                fileName = (sheetIndex == 0 ? string.Empty : string.Format(System.Globalization.CultureInfo.InvariantCulture, "_{0}", sheetIndex)) + suffix + objectIndex.ToString(System.Globalization.CultureInfo.InvariantCulture) + GetImageExtension(imageFormat, isSvg);
                fileName = Path.GetFileNameWithoutExtension(outStream.OriginalFile) + fileName;
            }


            GetImagePaths(outStream, imagePath, fileName, out imageFile, out imageLink);
        }

        /// <summary>
        /// Both outputs stay null when there is no output stream or no OriginalFile. imageLink is
        /// the name, under imageDir when one is given. imageFile is that link combined with the
        /// output file's folder, so "images" and "r_image1.png" give an images subfolder beside the
        /// HTML file. A rooted imageDir makes Path.Combine return the link unchanged.
        /// </summary>
        private static void GetImagePaths(THtmlOutput outStream, string imageDir, string fileName, out string imageFile, out string imageLink)
        {
            imageFile = null;
            imageLink = null;
            if (outStream != null && outStream.OriginalFile != null)
            {
                if (imageDir != null)
                {
                    imageLink = Path.Combine(imageDir, fileName);
                }
                else
                {
                    imageLink = fileName;
                }

                imageFile = Path.Combine(Path.GetDirectoryName(outStream.OriginalFile), imageLink);
            }

        }

        private static string ContentIdUrl(string contentId)
        {
            return "cid:" + contentId;
        }

        /// <summary>
        /// Each call makes a new 32-digit hex id, used as an MHTML content id.
        /// </summary>
        private string NewContentId()
        {
            return Guid.NewGuid().ToString("N", System.Globalization.CultureInfo.InvariantCulture);
        }

        #region PostProcess

        /// <summary>
        /// Replaces OriginalMargin with a new store and fills it from every merged range, until
        /// CellMergedNext returns null. The top and left edges move past hidden rows and columns
        /// but never beyond Bottom or Right. For example, rows 2 to 5 with rows 2 and 3 hidden are
        /// stored from row 4.
        /// </summary>
        private void GetFilenameFor(ExcelFile xls, THtmlExportState sheetData)
        {
            sheetData.OriginalMargin = new NodeEvent();
            TCellMergedState state = TCellMergedState.Init();
            while (true)
            {
                TXlsCellRange merged = xls.CellMergedNext(ref state);
                if (merged == null) break;
                // A merged range whose first rows or columns are hidden is written from its first row and column shown.
                int top = merged.Top, left = merged.Left;
                while (top < merged.Bottom && xls.GetRowHeight(top, true) <= 0) top++;
                while (left < merged.Right && xls.GetColWidth(left, true) <= 0) left++;
                sheetData.OriginalMargin.PageData(top, left, merged.Bottom, merged.Right);
            }
        }

        /// <summary>
        /// Adds each stored image's anchor rectangle, from Row1/Col1 to Row2/Col2, to
        /// OriginalMargin in the same way as a merged range.
        /// </summary>
        private void GetOrdinal(ExcelFile xls, THtmlExportState sheetData)
        {
            foreach (THtmlImage[] set in sheetData.MemStream.Values)
            {
                foreach (THtmlImage set1 in set)
                {
                    sheetData.OriginalMargin.PageData(set1.Row1, set1.Col1, set1.Row2, set1.Col2);
                }
            }

        }

        /// <summary>
        /// FindHomeChain runs first on every path. When images are hidden by the Images flag or
        /// ShowsObjects is false, only the merged ranges are recorded.
        /// </summary>
        public void LoadCompleted(ExcelFile xls, THtmlExportState sheetData, THtmlOutput outStream, string imagePath, bool saveImages)
		{
			FindHomeChain(xls);
			if ((OctalInteger & THidePrintObjects.Images) != 0 || !ShowsObjects(xls))
            {
				GetFilenameFor(xls, sheetData);
				return;
			}

			// CommentParser is never set, so this is always false and saveImages passes through
			// unchanged.
			bool exportColsAsRows = b82f26fa09fd54808823af4956713508a == THtmlVersion.Html_32 && CommentParser;

			// Must run before GetOrdinal, because it replaces OriginalMargin with a new store and
			// would drop the image areas added after it.
			GetFilenameFor(xls, sheetData);

			QueryOnEmit(xls, sheetData,
				outStream, imagePath,
				saveImages && !exportColsAsRows);


			if (b82f26fa09fd54808823af4956713508a == THtmlVersion.Html_32 && sheetData.MemStream != null)
            { 
                GetOrdinal(xls, sheetData);
            }

			if (b82f26fa09fd54808823af4956713508a == THtmlVersion.Html_32)
			{
				if (CommentParser)
				{
					ResetCache(xls, sheetData);
					return;
				}
				// After the image areas join the merged ranges, HTML 3.2 re-keys the images so the
				// td that owns the range writes them.
				ToHtmlString(xls, sheetData);
			}
		}

        private void ResetCache(ExcelFile xls, THtmlExportState sheetData)
        {
        }

        /// <summary>
        /// Builds a new store where each image is keyed by the top-left cell of the range
        /// ZoomToSpan gives for its anchor cell. For example, an image anchored at row 3, column 4,
        /// inside a range starting at row 2, column 3, moves to (2, 3). This matches AddBookmark,
        /// which writes only top-left cells.
        /// </summary>
        private void ToHtmlString(ExcelFile xls, THtmlExportState sheetData)
		{

            ArrayComparer expansionSpan = new ArrayComparer();
            foreach (long key in sheetData.MemStream.Keys)
            {
                int row;
                int col;
                IdMap0.TestOkOne(key, out row, out col);

                TXlsCellRange merged = sheetData.OriginalMargin.ZoomToSpan(row, col);

                foreach (THtmlImage set in sheetData.MemStream[key])
                {
                    expansionSpan.WriteUInt32(merged.Top, merged.Left, set);
                }
            }
            sheetData.MemStream = expansionSpan;
		}

        //ParseImages
        private void QueryOnEmit(ExcelFile xls, THtmlExportState sheetData, THtmlOutput outStream, string imagePath, bool saveImages)
        {
            int partChecksum;

            // A chart sheet is handled as one object, built here with a fixed anchor instead of
            // being read from the file. Other sheets walk objects 1 to ObjectCount.
            bool chart = xls.SheetType == TSheetType.Chart;
            if (chart)
			{
				partChecksum = 1;
			}
			else
			{
				partChecksum = xls.ObjectCount;
			}

            for(int i = 1; i <= partChecksum; i++)
            {
                TShapeProperties shapeProps;
                if (chart)
				{ 
					shapeProps = new TShapeProperties();
                        shapeProps.Anchor = new TClientAnchor(TFlxAnchorType.DontMoveAndDontResize, 1, 0, 1, 0, 1, 0, 1, 0);
                    
                }
                else
                    shapeProps = xls.GetObjectProperties(i, true);

                if (shapeProps.IsPrintable && shapeProps.Visible)
				{
					// Comments are only exported when the file prints comments as displayed.
					if (shapeProps.ObjectType != TObjectType.Comment || xls.PrintComments == TPrintComments.AsDisplayed)
					{
						MakeSafe(xls, sheetData, outStream, imagePath, saveImages, i, shapeProps);
					}
				}

            }
        }

        /// <summary>
        /// Gets the shape's bounds, and skips it when either side is zero. Then it names the image,
        /// lets OnGetImageInformation change the link, format or texts, and either loads the image,
        /// when CreatedTables is set, or records it in MemStream and saves it.
        /// </summary>
        private void MakeSafe(ExcelFile xls, THtmlExportState sheetData, THtmlOutput outStream, string imagePath, bool saveImages, int objectIndex, TShapeProperties shapeProps)
        {
            TUIRectangle Items;
            TPointF origin;

            TUISize imageSize;
            MediaFeatures(xls, false, objectIndex, shapeProps, out Items, out origin, out imageSize);

            if (Items.Width > 0 && Items.Height > 0)
            {
                TClientAnchor anchor = shapeProps.NestedAnchor;
                string e = null;
                string f = null;
                string hyperLinkTitle;

                string hyperLink = GetShapeLinkUrl(xls, objectIndex, shapeProps, out hyperLinkTitle);
                bool shouldAlwaysUpdate = RunAnimateShow(xls, shapeProps);

                // The SVG check is passed as isSvg, so SVG pictures get an .svg file name.
                AddFile(xls, "_image", outStream, imagePath, objectIndex, REFTYPE, ShowHelpJson.InnerRegister, NonSmoke, shouldAlwaysUpdate, out e, out f);

                ImageInformationEventArgs imageInformation = new ImageInformationEventArgs(xls, objectIndex, shapeProps, null, e, f, shapeProps.GetAlternateText(), hyperLink, hyperLinkTitle, ShowHelpJson.InnerRegister);
                ChainLinks.OnGetImageInformation(imageInformation);

                if (CreatedTables)
                {
                    if (saveImages || ChainLinks.HasSaveImageEvent)
                    {
                        if (imageInformation.SavedImageFormat == THtmlImageFormat.Svg || shouldAlwaysUpdate)
                            LoadCodeFor(xls, sheetData, objectIndex, shapeProps, anchor, imageInformation, Items, origin, imageSize);
                        else //load image in memory.
                            NameToCode(xls, sheetData, objectIndex, shapeProps, anchor, imageInformation);
                    }
                }
                else
                {
                    // A null ImageLink records no image, but the saving step below can still run.
                    if (imageInformation.ImageLink != null)
                    {
                        string misc = null;
                        string misc1 = imageInformation.ImageLink;
                        // MHTML with StartNode links to a cid: URL with a fresh id. The id is also
                        // stored in the THtmlImage, so the archive part can match it.
                        if (REFTYPE == THtmlFileFormat.MHtml && StartNode)
                        {
                            misc = NewContentId();
                            misc1 = ContentIdUrl(misc);
                        }
                        else
                        {
                            misc1 = AddBindings(imageInformation.ImageLink, imageInformation.ImageLinkNeedsEscaping);
                        }

                        // The size is scaled by 96 over IsHighlighting and rounded. For example, a
                        // width of 150 with a divisor of 72 gives 200.
                        sheetData.MemStream.WriteUInt32(anchor.Row1, anchor.Col1, new THtmlImage(anchor.Row1, anchor.Col1, anchor.Row2, anchor.Col2, misc1, EndingWith(imageInformation.ImageLink), false, objectIndex, new TUISize((int)Math.Round(imageSize.Width * 96 / ShowHelpJson.Committing.IsHighlighting), (int)Math.Round(imageSize.Height * 96 / ShowHelpJson.Committing.IsHighlighting)), origin, Items, imageInformation.AlternateText, imageInformation.HyperLink, imageInformation.HyperLinkTitle, objectIndex, imageInformation.SavedImageFormat, misc));
                    }

                    if (saveImages || ChainLinks.HasSaveImageEvent)
                    {
                        // As for the other images, only plain HTML saves the file; MHTML writes it inside the archive.
                        bool saveFile = saveImages && REFTYPE == THtmlFileFormat.Html;
                        // SVG images, and pictures found to be SVG, go through RemoveCalendar. All
                        // others go through ParseAndRun.
                        if (imageInformation.SavedImageFormat == THtmlImageFormat.Svg || shouldAlwaysUpdate)
                            RemoveCalendar(xls, saveFile, objectIndex, shapeProps, ref Items, ref origin, ref imageSize, imageInformation);
                        else //load image in memory.
                            ParseAndRun(xls, saveFile, objectIndex, shapeProps, ref Items, ref origin, ref imageSize, imageInformation);
                    }
                }
            }

        }


        /// <summary>
        /// True only when CoClass is off, the object is a picture, and GetImageAlternate reports
        /// its image type as Svg.
        /// </summary>
        private bool RunAnimateShow(ExcelFile xls, TShapeProperties shapeProps)
        {
            if (ShowHelpJson.Committing.CoClass) return false;
            if (shapeProps.ObjectType != TObjectType.Picture) return false;
            TXlsImgType imageType;
            xls.GetImageAlternate(-1, shapeProps.ObjectPathAbsolute, out imageType, null, true);
            return imageType == TXlsImgType.Svg;
        }

        #endregion
    }


}
