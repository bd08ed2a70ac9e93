/*
 * Turns a sheet's drawing objects, or a whole chart sheet, into images for HTML export. Images go
 * out in three forms: raster files written through a save-image event, inline data URIs, or inline
 * SVG markup. Inline results are stored as THtmlImage entries in the export state, keyed by anchor
 * row and column. Chart sheets render their whole page, while other sheets render one object by
 * cell index. For MHTML output, SetupMessaging later re-renders each stored object, cell-range and
 * header/footer image and writes it as a base64 MIME part. Those three kinds of image are written
 * in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FlexCel.Core;
using System.Drawing;
using System.IO;


namespace FlexCel.Render
{
	 partial class THtmlEngine
	 {

  #region PrintImages
  /// <summary>
  /// Renders the object and fires OnSaveImage so a handler can take the image. The built-in save
  /// runs only when no handler set Processed and exportImages is true. The ref sizes are
  /// overwritten by MediaFeatures, so the caller gets the rendered crop, offset and size even when
  /// the handler processes the image.
  /// </summary>
  private void ParseAndRun(ExcelFile xls0, bool exportImages, int fcellIndex,  TShapeProperties props, ref TUIRectangle cropRect, ref TPointF pointOffset, ref TUISize imageSize, ImageInformationEventArgs iInfo )
		{				
                using(TUIImage img = MediaFeatures(xls0, true, fcellIndex, props, out cropRect, out pointOffset, out imageSize))
				{
					if (img != null)
					{
						
						SaveImageEventArgs ea = new SaveImageEventArgs(xls0, fcellIndex, props, iInfo.ImageFile, iInfo.ImageLink, iInfo.AlternateText, iInfo.SavedImageFormat, img);
						ChainLinks.OnSaveImage(ea);
						if (!ea.Processed && exportImages)
						{                 
                            TestUpdate(img, iInfo.ImageStream, iInfo.ImageFile, iInfo.SavedImageFormat);
                        }
                    }
				}
		
		}
        


        /// <summary>
        /// Same event flow as ParseAndRun, but no bitmap is rendered first: the event gets a null
        /// image and the default path hands the work to AnyCpuModule.
        /// </summary>
        private void RemoveCalendar(ExcelFile  xls2, bool exportImages, int   iCellIndex,  TShapeProperties  objProps, ref TUIRectangle cropRect, ref TPointF pointOffset, ref TUISize imageSize, ImageInformationEventArgs iInfo)
        {
            SaveImageEventArgs ea = new SaveImageEventArgs(xls2, iCellIndex, objProps, iInfo.ImageFile, iInfo.ImageLink, iInfo.AlternateText, iInfo.SavedImageFormat, null);
            ChainLinks.OnSaveImage(ea);
            if (!ea.Processed && exportImages)
            {
                this.AnyCpuModule(xls2, objProps, iInfo.ImageStream, iInfo.ImageFile, iCellIndex, iInfo);
            }
        }


  #endregion
	

  #region HTML
		/// <summary>
		/// Renders the object and stores it inline as a data URI, keyed by its top-left anchor
		/// cell. Nothing is stored when rendering yields no image.
		/// </summary>
		private void NameToCode(ExcelFile xls, THtmlExportState sectionA, int cellIndex,  TShapeProperties objProps, TClientAnchor anchor, ImageInformationEventArgs iInfo)
		{			
            TUIRectangle cropRect;
            TPointF pointOffset;
            TUISize imageSize;

               using(TUIImage img = MediaFeatures(xls, true, cellIndex, objProps, out cropRect, out pointOffset, out imageSize))
				{
					if (img != null)
					{
                        // The size is rescaled from the render resolution to 96 dpi CSS pixels,
                        // for example 400 px at 192 dpi becomes 200. The checked block makes an
                        // out-of-range size throw instead of wrapping.
                        sectionA.MemStream.WriteUInt32(anchor.Row1, anchor.Col1,  new THtmlImage(anchor.Row1, anchor.Col1, anchor.Row2, anchor.Col2,  TestLengthOne(img), EndingWith(iInfo.ImageLink), false, cellIndex,  checked(new TUISize((int)Math.Round(imageSize.Width * 96.0 / ShowHelpJson.Committing.IsHighlighting), (int)Math.Round(imageSize.Height * 96.0 / ShowHelpJson.Committing.IsHighlighting))), pointOffset, cropRect, iInfo.AlternateText, iInfo.HyperLink, iInfo.HyperLinkTitle, cellIndex, iInfo.SavedImageFormat, null));
                   }               
                }
			

        }

        /// <summary>
        /// Stores the object as inline SVG text rather than a bitmap. Its position is the image
        /// offset plus the offset of the anchor inside the exported merged range.
        /// </summary>
        private void LoadCodeFor(ExcelFile xls, THtmlExportState sType, int cellIndex,  TShapeProperties props, TClientAnchor anchor, ImageInformationEventArgs iInfo, TUIRectangle cropRect, TPointF imagePos, TUISize imageSize)
        {
            TPointF pointOffsetSVG = CreateEventB(xls, sType, anchor);

            string s = Clear1(xls, TSVGExportType.NoXmlDeclaration, true, cellIndex, props, iInfo, imagePos.X + pointOffsetSVG.X, imagePos.Y + pointOffsetSVG.Y, anchor.Row1, anchor.Col1, sType);

            if (s != null)
            {
                sType.MemStream.WriteUInt32(anchor.Row1, anchor.Col1, new THtmlImage(anchor.Row1, anchor.Col1, anchor.Row2, anchor.Col2, 
                    s,  true, true, cellIndex,   checked(new TUISize((int)Math.Round(imageSize.Width * 96.0 / ShowHelpJson.Committing.IsHighlighting), (int)Math.Round(imageSize.Height * 96.0 / ShowHelpJson.Committing.IsHighlighting))), imagePos,
                     cropRect, iInfo.AlternateText, iInfo.HyperLink, iInfo.HyperLinkTitle, cellIndex, iInfo.SavedImageFormat , null));
            }
        }		



        /// <summary>
        /// X is the distance from the merged range's left column to the anchor column, and Y is the
        /// same from the range's top row to the anchor row. The extra out value from UseAlias is
        /// ignored.
        /// </summary>
        private TPointF CreateEventB(ExcelFile excelFile, THtmlExportState sType, TClientAnchor anchor)
        {
            TXlsCellRange range = GetExportedMergedRange(anchor.Row1, anchor.Col1, sType);

            int topHelp;
            return new TPointF(TestHelp(excelFile, range.Left, anchor.Col1), UseAlias(excelFile, range.Top, anchor.Row1, out topHelp));
        }

        #endregion

        #region Image Preview

  /// <summary>
  /// Builds a data URI: JPEG sources are re-encoded as JPEG and every other format as PNG, so the
  /// MIME type always matches the bytes written.
  /// </summary>
  private String TestLengthOne(TUIImage image)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				if (image.RawFormat == TXlsImgType.Jpeg) 
				{
					image.Save(ms, TXlsImgType.Jpeg);
					return THtmlDataUri.GetUriBase64("image/jpeg", ms.ToArray());
				}
				else
				{
					image.Save(ms, TXlsImgType.Png);
					return THtmlDataUri.GetUriBase64("image/png", ms.ToArray());
				}
			}
		}

		
		/// <summary>
		/// Renders either a whole chart sheet or a single object at the shared resolution. With
		/// doRender false it still fills in crop, offset and size but returns null. The caller owns
		/// and must dispose the returned image.
		/// </summary>
		private TUIImage MediaFeatures(ExcelFile xls, bool doRender, int cellIndex, TShapeProperties props, out TUIRectangle cropRect, out TPointF pointOffset, out TUISize imageSize)
		{	
			if (xls.SheetType == TSheetType.Chart)
			{
				using (FlexCelImgExport ie = new FlexCelImgExport(xls, false))
				{                    
                    ie.HidePrintObjects = OctalInteger;
                    ie.Resolution =ShowHelpJson.Committing.IsHighlighting;
					pointOffset = new TPointF(0, 0);
                    // Page dimensions are treated as hundredths of an inch. The crop rectangle is
                    // converted to points (÷100×72) and the pixel size to pixels at the
                    // resolution, plus one. For example, 850 at 96 dpi gives ceil(816)+1 = 817 px.
                    TPaperDimensions pd = ie.GetRealPageSize();
                    cropRect = new TUIRectangle(0, 0, pd.Width /100.0 * 72.0, pd.Height/100.0*72.0);
                    int w = checked((int)Math.Ceiling(pd.Width * ShowHelpJson.Committing.IsHighlighting /100.0) + 1);
					int h = checked((int)Math.Ceiling(pd.Height * ShowHelpJson.Committing.IsHighlighting /100.0) + 1);
                    imageSize = new TUISize(w, h);
					if (!doRender) return null;

                    // An empty configured background color falls back to white for chart pages.
                    TUIColor bkColor = ShowHelpJson.Committing.EmptyIndexMap.IsEmpty? Colors.White: ShowHelpJson.Committing.EmptyIndexMap;
                    using (TUIGraphicsCreator tc = TUIGraphicsCreator.Create(ShowHelpJson.Committing.IsHighlighting, ShowHelpJson.Committing.Event3, ShowHelpJson.Committing.WasContentSet, ShowHelpJson.Committing.AwaitCapable, bkColor, w, h))
					{
						TImgExportInfo iei = null;
						// Only the first page is drawn, since ExportNext is called once with a
						// fresh state.
						ie.ExportNext(tc.GetGraphics(), ref iei);
						return tc.UnlockImage();
					}
				}
			}
            else return xls.RenderObject(cellIndex, ShowHelpJson.Committing.IsHighlighting, 
                props, ShowHelpJson.Committing.Event3, ShowHelpJson.Committing.AwaitCapable, ShowHelpJson.Committing.WasContentSet, doRender, ShowHelpJson.Committing.EmptyIndexMap, HaveName, out pointOffset, out cropRect, out imageSize);
		}



        #endregion
    
    #region SVG

        /// <summary>
        /// Every read returns a new prefix made of "svg" plus 32 hex digits, so ids inside
        /// separately embedded SVGs differ from one another. Read it once per image, because each
        /// read gives a different value.
        /// </summary>
        private string MasterPass
        {
            get
            {
                return "svg" + Guid.NewGuid().ToString("N");
            }
        }


		/// <summary>
		/// Returns SVG markup as a string. A chart sheet is exported whole into memory and decoded
		/// as UTF-8. Any other sheet renders the single object, adding the class and positioning
		/// style attributes from PostDefault.
		/// </summary>
		private String Clear1(ExcelFile xls, TSVGExportType ExportType, bool WrapInTag, int cellIndex,  TShapeProperties props, ImageInformationEventArgs iInfo, double headerA, double topB, int row, int colA, THtmlExportState sectionA)
		{
            TUIRectangle cropRect;
            TPointF pointOffset;
			String image;

			if (xls.SheetType == TSheetType.Chart)
			{
				using (MemoryStream ms = new MemoryStream())
				{                    
                    TestAuthSource(xls, ms, ExportType, MasterPass);
					image = Encoding.UTF8.GetString(ms.ToArray(), 0, checked((int)ms.Length));
				}                
			}
            else return xls.RenderObjectAsSVG(cellIndex, HaveName, props, TUIColor.Empty, ExportType, MasterPass, iInfo.AlternateText, "", PostDefault(xls, headerA, topB, cellIndex, colA, row, sectionA), null, ShowHelpJson.Committing.CoClass, out pointOffset, out cropRect);
            return image;
		}




        /// <summary>
        /// Produces the class and style attributes for the SVG root. The style fills format slot 4
        /// with the top margin, slot 5 with the horizontal margin and slot 8 with the row, which is
        /// used as z-index.
        /// </summary>
        private IEnumerable<TSVGAttribute> PostDefault(ExcelFile xls, double headerA, double topB, int cellIndex, int colA, int row, THtmlExportState sectionA)
        {
            TSVGAttribute[] attrs = new TSVGAttribute[2];

            attrs[0] = new TSVGAttribute("class", "imagediv");

            attrs[1] = new TSVGAttribute("style", Escape1("margin-top: {4:0.##}pt; " + AddSuffix(xls, "5") + "; z-index:{8};", 0, 0, 0, 0, topB, TestOr(xls, headerA,  row, colA,   sectionA), 0, 0, row)); 

            return attrs;
        }

        /// <summary>
        /// Picks margin-right on right-to-left sheets, so the offset counts from the right edge.
        /// The rest of the format placeholder comes from Indigo.
        /// </summary>
        private String AddSuffix(ExcelFile xls, string number)
        {
            if (xls.SheetIsRightToLeft)
                return "margin-right: {" + number+Indigo;
	
            return "margin-left: {" + number + Indigo;			
        }

        /// <summary>
        /// On right-to-left sheets the offset is turned around. The width of the merged range that
        /// holds the cell, measured from its left column to one past its right column, is
        /// subtracted from the left-based offset. Despite their names, the two int parameters are
        /// passed the row and the column.
        /// </summary>
        private double TestOr(ExcelFile xls, double headerA,   int cellLeft, int cellRight, THtmlExportState secM )
        {
            if (xls.SheetIsRightToLeft)
            {
                TXlsCellRange range = GetExportedMergedRange(cellLeft, cellRight, secM);
                return headerA - TestHelp(xls,range.Left, checked(range.Right + 1));
            }

            return headerA;
        }

        /// <summary>
        /// Writes SVG straight to a stream instead of a string. No id prefix is used, and a chart
        /// sheet is exported as a whole page.
        /// </summary>
        private void OnSyntaxError(ExcelFile xls, Stream imageStream, int cellIndex, TShapeProperties props, ImageInformationEventArgs iInfo, TSVGExportType exportType)
		{
            if (xls.SheetType == TSheetType.Chart)
            {
                TestAuthSource(xls, imageStream, exportType, null);
                return;
            }
            
            TUIRectangle cropRect;
            TPointF pointOffsetSVG;
            xls.RenderObjectAsSVG(imageStream, cellIndex, HaveName, props, TUIColor.Empty, exportType, null, iInfo.AlternateText, "", null, null, ShowHelpJson.Committing.CoClass, out pointOffsetSVG, out cropRect);
		}

        /// <summary>
        /// Shared chart-sheet SVG export: the sheet background image is left out, and the output
        /// goes to the caller's stream through the SaveAsImage callback.
        /// </summary>
        private void TestAuthSource(ExcelFile xls, Stream imageStream, TSVGExportType exportType, string masterPass)
        {
            using (FlexCelSVGExport sie = new FlexCelSVGExport(xls, false))
            {                
                sie.HidePrintObjects = OctalInteger;
                sie.ExportSheetBackgroundImages = false;
                sie.ExportType = exportType;
                sie.IdPrefix = masterPass;
                sie.SaveAsImage(pc => pc.FileStream = imageStream);
            }
        }
    #endregion

    #region MHTML

        

		/// <summary>
		/// Writes every embedded image as a MIME part: stored object images first, then cell-range
		/// images, then header/footer images.
		/// </summary>
		public void SetupMessaging(ExcelFile xls, TextWriter textW, THtmlExportState sectionA, TMimeWriter mimeW)
		{
            LogProc(xls, textW, sectionA, mimeW);
            IsRelativeUrl(xls, textW, sectionA, mimeW);
            WriteElements(xls, textW, sectionA, mimeW);
            
		}



        /// <summary>
        /// Re-renders each stored object, because only positions and metadata were kept. Hidden or
        /// non-printable objects are skipped, and comments are skipped unless they are printed as
        /// displayed. Chart sheets have no objects, so default properties are used.
        /// </summary>
        private void LogProc(ExcelFile xls, TextWriter textW, THtmlExportState sectionA, TMimeWriter mimeW)
        {
  	 	    
 		   foreach (THtmlImage[] list in sectionA.MemStream.Values)
            {
               
                foreach (THtmlImage c in list)
                {

                  TShapeProperties props  = xls.SheetType == TSheetType.Chart ? new TShapeProperties() : xls.GetObjectProperties(c.GroupIndex, true);

                    if (props.IsPrintable && props.Visible)
                    {
                        if (props.ObjectType != TObjectType.Comment || xls.PrintComments == TPrintComments.AsDisplayed)
                        {
                            if (!c.Hyperlink)
                            {
                                TUIRectangle cropRect;
                                TPointF pointOffset;
                                TUISize imageSize;

                                using (TUIImage img = MediaFeatures(xls, true, c.GroupIndex, props, out cropRect, out pointOffset, out imageSize))
                                {
                                    // A Content-Location is set only when there is no description,
                                    // which is passed as the part's other identifier.
                                    Uri loc = c.Description == null ? Dereference(c.FileName) : null;
                                    mimeW.AddPartHeader(textW, GetImageMimeType(c.ImageFormat), TContentTransferEncoding.Base64, loc, c.Description, null);

                                    using (MemoryStream ms = new MemoryStream())
                                    {
                                        // The image is converted to the stored format before
                                        // saving, so the bytes match the MIME type in the header.
                                        using (SeatDifference bilimg = CompareAlias(img, c.ImageFormat))
                                        {
                                            bilimg.KeywordList.Save(ms, GetImageType(c.ImageFormat));
                                        }
                                        TMimeWriter.WriteBase64(textW, ms.ToArray());
                                    }

                                    mimeW.EndPart(textW);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Renders each recorded cell range whose SizeArguments flag is false as a bitmap, then
        /// writes it as a MIME part.
        /// </summary>
        private void IsRelativeUrl(ExcelFile xls, TextWriter textW, THtmlExportState sectionA, TMimeWriter mimeW)
		{
			foreach (CallStackPanel b in sectionA.GoodUri)
            {
                if (!b.SizeArguments)
                {
                    using (TUIImage img = xls.RenderCells(b.StateData, b.DeprecatedSize, b.StateData, b.DeprecatedSize, true, ShowHelpJson.Committing.IsHighlighting, ShowHelpJson.Committing.Event3, ShowHelpJson.Committing.AwaitCapable, ShowHelpJson.Committing.WasContentSet, HaveName))
                    {
                        Uri loc = b.PositiveLimit == null ? Dereference(b.MaxYear) : null;
                        mimeW.AddPartHeader(textW, GetImageMimeType(b.Enterprise), TContentTransferEncoding.Base64, loc, b.PositiveLimit, null);

                        using (MemoryStream ms = new MemoryStream())
                        {
                            using (SeatDifference bilimg = CompareAlias(img, b.Enterprise))
                            {
                                bilimg.KeywordList.Save(ms, GetImageType(b.Enterprise));
                            }
                            TMimeWriter.WriteBase64(textW, ms.ToArray());
                        }

                        mimeW.EndPart(textW);
                    }
                }
			}
		}


        /// <summary>
        /// Renders header and footer images whose IsLocalTarget flag is false and writes them as
        /// MIME parts, in the same way.
        /// </summary>
        private void WriteElements(ExcelFile xls, TextWriter textW, THtmlExportState sectionA, TMimeWriter mimeW)
        {

            foreach (HtmlTagOutput svgE in sectionA.PendingEvents)
            {
                if (!svgE.IsLocalTarget)
                {
                    using (TUIImage img = ChainSpec(xls, THeaderAndFooterKind.Default, svgE.FlagAbstract))
                    {
                        Uri loc = svgE.TypeToLog == null ? Dereference(svgE.FailureMode) : null;
                        mimeW.AddPartHeader(textW, GetImageMimeType(svgE.RxNumber), TContentTransferEncoding.Base64, loc, svgE.TypeToLog, null);

                        using (MemoryStream ms = new MemoryStream())
                        {
                            using (SeatDifference bilimg = CompareAlias(img, svgE.RxNumber))
                            {
                                bilimg.KeywordList.Save(ms, GetImageType(svgE.RxNumber));
                            }
                            TMimeWriter.WriteBase64(textW, ms.ToArray());
                        }

                        mimeW.EndPart(textW);
                    }
                }
            }
        }

    #endregion

    #region Shared
        internal static Uri Dereference(string loc)
		{			
			return new Uri("file:///C:/" + loc);
		}

		/// <summary>
		/// If location is true, replace backslash (\) with slash (/) and escape each path segment.
		/// Invalid characters will be encoded. (ex: space is encoded to %20)
		/// </summary>
        internal static String AddBindings(String path, Boolean location)
		{
			if (!location) return path;
			return GetRequest(path.Replace('\\', '/'));
		}

        /// <summary>
        /// Escapes only spaces, for example "a b" becomes "a%20b". Null or empty input is returned
        /// unchanged.
        /// </summary>
        private static String BuildNotQuery(String path)
        {
            if (String.IsNullOrEmpty(path)) return path;
            return path.Replace(" ", "%20");
        }       

        /// <summary>
        /// Splits the path at '/', ':' and '\' and keeps each separator as it is. Each segment
        /// between separators is escaped with Uri.EscapeDataString, so "my dir/a b.png" becomes
        /// "my%20dir/a%20b.png". The doubled capacity is only an initial guess for the buffer.
        /// </summary>
        private static string GetRequest(string path)
        {
            StringBuilder result = new StringBuilder(checked(path.Length * 2));
            int S = 0;
            for (int i = 0; i < path.Length; i = checked(i + 1)) //Iter cant overflow, because path.Length cant overflow.
            {
                switch (path[i])
                {
                    case '/':
                    case ':':
                    case '\\':
                        ReadEventsTill(path, result, S, i);
                        result.Append(path[i]);
                        S = checked(i + 1);
                        break;                    
                }
            }
            // Flushes the segment after the last separator, or the whole path when it has no
            // separator.
            ReadEventsTill(path, result, S, path.Length);

            return result.ToString();
        }

        /// <summary>
        /// Appends nothing when the segment is empty, as with two separators in a row or one at the
        /// very start.
        /// </summary>
        private static void ReadEventsTill(string path, StringBuilder result, int start, int currIndex)
        {
            if (currIndex > start) result.Append(Uri.EscapeDataString(path.Substring(start, currIndex - start)));
        }
    #endregion
  }
 }
