/*
 * Writes the header or footer of a sheet as an absolutely placed div, with an optional picture.
 * ChainSpec renders the picture for one header or footer position into a bitmap at the engine's
 * image resolution. IListCopyTo measures the div from the print margins and lets the HtmlFont
 * event change its font family. It names the picture through AddFile and the GetImageInformation
 * event, then builds the img tag. In plain HTML it saves the picture unless a SaveImage handler
 * already did. In MHTML it queues the picture in the state's PendingEvents. The header or footer
 * text itself is turned into HTML by the workbook, with the img tag passed along.
 */
using FlexCel.Core;
using System;
using System.IO;
using System.Text;

namespace FlexCel.Render
{
    internal partial class THtmlEngine
    {
        /// <summary>
        /// Returns null when the position has no image properties or no anchor. The caller disposes
        /// the image this returns.
        /// </summary>
        private TUIImage ChainSpec(ExcelFile xls, THeaderAndFooterKind type, THeaderAndFooterPos pos)
        {
            THeaderOrFooterImageProperties p = xls.GetHeaderOrFooterImageProperties(type, pos);
            if (p == null || p.Anchor == null) return null;

            // The anchor is measured in pixels at 96 per inch. Multiplying by 72/96 turns it into
            // points, so 192 px becomes 144 pt.
            double printWidth = p.Anchor.Width / 96.0 * 72.0;
            double printHeight = p.Anchor.Height / 96.0 * 72.0;

            TUIRectangle printArea = new TUIRectangle(0, 0, printWidth, printHeight);

            using (MemoryStream ms = new MemoryStream())
            {
                TXlsImgType type2 = TXlsImgType.Unknown;
                xls.GetHeaderOrFooterImage(type, pos, ref type2, ms);
                if (ms != null)
                {
                    // Bitmap size = ceil(points × resolution / 72) + 1. For example, 144 pt at 96
                    // gives 193. The checked cast throws OverflowException when a size exceeds
                    // int.
                    int w = checked((int)Math.Ceiling(printWidth * ShowHelpJson.Committing.IsHighlighting / 72.0) + 1);
                    int h = checked((int)Math.Ceiling(printHeight * ShowHelpJson.Committing.IsHighlighting / 72.0) + 1);
                    using (TUIGraphicsCreator TmpBitmap = TUIGraphicsCreator.Create(ShowHelpJson.Committing.IsHighlighting, ShowHelpJson.Committing.Event3, ShowHelpJson.Committing.WasContentSet,
                        ShowHelpJson.Committing.AwaitCapable, ShowHelpJson.Committing.EmptyIndexMap, w, h))
                    {
                        TShapeRenderer.GetTypeValue(TmpBitmap.GetCanvas(), p.CropArea, p.TransparentColor, p.Brightness,
                            p.Contrast, p.Gamma, TUIColor.Empty, p.BiLevel, xls.PrintBlackAndWhite || p.Grayscale, printArea, ms,
                            null, false, false);

                        // The image is taken out of the graphics creator before the using block
                        // disposes the creator.
                        return TmpBitmap.UnlockImage();
                    }
                }
            }            
            return null;
        }

        /// <summary>
        /// Does nothing for null or blank header or footer text. Otherwise it writes one div, which
        /// holds the picture only when images are not hidden, objects are shown, and ChainSpec
        /// returns one.
        /// </summary>
        private void IListCopyTo(ExcelFile workbook, THtmlOutput sb, string savedFileName, string alignment,
           string headerFooter, THtmlExportState fileToSave, bool isHeader, string name, bool saveImages, THeaderAndFooterKind type, THeaderAndFooterPos pos)
        {
            if ((headerFooter == null) || headerFooter.Trim().Length == 0) return;
            TXlsMargins margins = workbook.GetPrintMargins();

            string distance = string.Empty;
            // Margins are in inches. A header margin of 0.3 gives "top:21.6pt;", and a footer
            // places the div from the bottom instead.
            if (isHeader) distance = Escape1("top:{0:0.##}pt;", margins.Header * 72);
            else distance = Escape1("bottom:{0:0.##}pt;", margins.Footer * 72);

            string sName = isHeader ? "header" : "footer";

            // The default family is "Arial,sans-serif". The event sender stored in the state can
            // replace it, and FlexCelHtmlExport forwards this to its HtmlFont event.
            HtmlFontEventArgs e = new HtmlFontEventArgs(workbook, new TFlxFont(), "Arial,sans-serif");
            if (fileToSave.ProtectedField != null) fileToSave.ProtectedField.DoHtmlFont(e);

            // Only the left positions get padding, equal to 0.75 in minus the left margin, and
            // never below zero. For example, a 0.5 in margin gives 0.25 in, which is 18 pt, while
            // a 1 in margin gives 0.
            double indent = 0.75 - margins.Left;
            switch (pos)
            {
                case THeaderAndFooterPos.HeaderLeft:
                case THeaderAndFooterPos.FooterLeft:
                    if (indent < 0) indent = 0;
                    break;
                default:
                    indent = 0;
                    break;
            }

            StatusOnColon1(sb, "<div style = 'font-family:" + CommentType.WriteSection(e.FontFamily) + ";font-size:10pt;width:100%;position:absolute;" + distance + "left:0;text-align:" + alignment + ";padding: 0pt " +
                Escape1("{0:0.##}pt;", indent * 72) + "'>");


            string savedImgstr = null;


            if (((OctalInteger & THidePrintObjects.Images) == 0) && ShowsObjects(workbook))
            {
                using (TUIImage bmp = ChainSpec(workbook, type, pos))
                {
                    if (bmp != null)
                    {
                        string imgFile;
                        string imgLink;
                        // The file and link names carry "_header_" or "_footer_" plus name, and
                        // NonSmoke, which the export sets to the sheet number when several sheets
                        // share a page.
                        AddFile(workbook, "_" + sName + "_" + name, sb, savedFileName, 0, REFTYPE,
                            ShowHelpJson.InnerRegister, NonSmoke, false, out imgFile, out imgLink);

                        ImageInformationEventArgs ie = new ImageInformationEventArgs(workbook, -1, null, null, imgFile, imgLink, sName, null, null,
                            ShowHelpJson.InnerRegister);

                        // Handlers may change the file, the link, the alternate text and the
                        // format. Everything below reads them from ie.
                        ChainLinks.OnGetImageInformation(ie);

                        string iLink = ie.ImageLink;
                        // With embedded images, the link is replaced by the encoded bitmap and is
                        // not escaped or turned into a content id. A null link leaves savedImgstr
                        // null, so no img tag is written.
                        if (CreatedTables) iLink = TestLengthOne(bmp);

                        string revsrc = null;

                        if (iLink != null)
                        {
                            if (!CreatedTables)
                            {
                                // An MHTML archive that links images by content id gets a fresh
                                // id, and the link points to it. Other links are escaped from what
                                // the event returned.
                                if (REFTYPE == THtmlFileFormat.MHtml && StartNode)
                                {
                                    revsrc = NewContentId();
                                    iLink = ContentIdUrl(revsrc);
                                }
                                else
                                    iLink = AddBindings(ie.ImageLink, ie.ImageLinkNeedsEscaping);
                            }

                            // Displayed size in points = pixels / resolution × 72. For example,
                            // 193 px at 96 gives 144.75 pt.
                            double printWidth = bmp.Width / ShowHelpJson.Committing.IsHighlighting * 72;
                            double printHeight = bmp.Height / ShowHelpJson.Committing.IsHighlighting * 72;
                            savedImgstr = IE6PngFixStart(printHeight, printWidth, iLink, ie.SavedImageFormat) + Escape1("<img src='{0}' width='{1}' height='{2}' alt=\"{3}\" style='border:none; width:{4:0.##}pt;height:{5:0.##}pt;' {6}", iLink, bmp.Width, bmp.Height,
                                EncodeHtml(sb, ie.AlternateText, TEnterStyle.Char10), printWidth, printHeight, w1bcfb2b3f8f04f98a63e5d017094f482) + IE6PngFixEnd(ie.SavedImageFormat);

                        }

                        // In plain HTML, the picture is written now, unless it is embedded. A
                        // SaveImage handler that sets Processed takes the place of the file save,
                        // and the save also needs saveImages.
                        if (REFTYPE == THtmlFileFormat.Html)
                        {
                            if (!CreatedTables)
                            {
                                SaveImageEventArgs a = new SaveImageEventArgs(workbook, -1, null, ie.ImageFile, ie.ImageLink, ie.AlternateText, ie.SavedImageFormat, bmp);
                                ChainLinks.OnSaveImage(a);
                                if (!a.Processed && saveImages) TestUpdate(bmp, ie.ImageStream, ie.ImageFile, ie.SavedImageFormat);
                            }
                        }
                        else
                        {
                            // In MHTML, the picture is queued with its link, its local flag, its
                            // format and its content id, rather than saved to a file here.
                            fileToSave.PendingEvents.Add(new HtmlTagOutput(pos, iLink, EndingWith(ie.ImageLink), ie.SavedImageFormat, revsrc));
                        }
                    }
                }
            }

            // savedImgstr is null when no picture was made.
            StatusOnColon1(sb, workbook.GetPageHeaderOrFooterAsHtml(headerFooter, savedImgstr, 1, 1, b82f26fa09fd54808823af4956713508a, sb.Encoding, fileToSave.ProtectedField));
            StatusOnColon1(sb, "</div>");
        }
    }
}
