/*
 * Writes the HTML for one exported cell's content and the markup around it. GetColorBgra nests
 * output in a fixed order: named-range id spans, an optional div or span block, sub and sup tags,
 * cell and name anchors, an optional hyperlink, then the content, and it closes these in reverse.
 * The content is an image through TransformLock, formatted text through KeyDown3, or "&nbsp;" when
 * the cell is empty. The ids that GetCellAnchors writes come from CellAnchorId and NameAnchorId,
 * and GetLinkUrl uses the same builders for its "#" fragments, adding a file name from
 * GetLinkFileName when the target sheet is not the active one. ContinueReply renders a data bar as
 * an SVG string, and the remaining helpers work out the dir attribute, the merged range clipped to
 * ExportedRange, and how far a center-across-selection cell extends.
 */
namespace FlexCel.Render
{
    internal partial class THtmlEngine
    {
        /// <summary>
        /// Returns standalone SVG markup for a data bar of width by height. The XML declaration is
        /// written by hand with OmitXmlDeclaration set, because a writer over a StringBuilder would
        /// otherwise declare UTF-16.
        /// </summary>
        private string ContinueReply(double barValue, bool isNegative, double width, double height, FlexCel.Core.TDrawingConditionalFormatDataBar dataBar)
        {
            System.Text.StringBuilder svgText = new System.Text.StringBuilder();
            
            System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
            settings.Encoding = System.Text.Encoding.UTF8; 

            settings.OmitXmlDeclaration = true;
            using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(svgText, settings))
            {
                string encodingName = "utf-8";
                // The declaration always names utf-8, whatever the Encoding setting holds.
                writer.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"" + encodingName + "\" standalone = \"no\"");

                TSVGGraphics svg = new TSVGGraphics(writer, "cfdatabar", false);
                // CreateSFormat is paired with DestroySFormat in the finally block, so it is
                // undone even when painting throws.
                svg.CreateSFormat();
                try
                {
                    svg.CreateIfNeeded("", "A conditional format databar", new FlexCel.Core.TUISize(width, height), null);
                    ClientStrings painter = new ClientStrings(svg, 1d);
                    // The bar rectangle is inset by half a unit on each side; width 100 and height
                    // 20 give (0.5, 0.5, 99, 19).
                    painter.FlushTests(barValue, isNegative, new FlexCel.Core.TUIRectangle(0.5, 0.5, width - 1d, height - 1d), dataBar);
                    // Runs after painting and before WriteEndDocument, which closes any elements
                    // still open.
                    svg.FindOneByIdAs();
                }
                finally
                {
                    svg.DestroySFormat();
                }
                writer.WriteEndDocument();
            }
            return svgText.ToString();
        }


        /// <summary>
        /// Adds ";" only when the trimmed style lacks one, and null passes through unchanged. For
        /// example "color:red " becomes "color:red ;", keeping the trailing space.
        /// </summary>
        private string EndWithSemicolon(string style)
        {
            if (style != null && !style.Trim().EndsWith(";", System.StringComparison.InvariantCulture)) return style+";";
            return style;
        }

        /// <summary>
        /// Each opening tag written here has a matching close later in the method, tested by the
        /// same condition, so the nesting stays balanced.
        /// </summary>
        private void GetColorBgra(FlexCel.Core.ExcelFile xls, THtmlOutput html, int row, int rowHeight, double drawScale, bool inlineCell, int col, THtmlExportState exportState, string imageFileName, bool embedImage, FlexCel.Core.TFlxFormat cellFormat, FlexCel.Core.TFlxFormat displayFormat, FlexCel.Core.TXlsCellRange cellRange, FlexCel.Core.TUIColor fontColor, FlexCel.Core.TTextAndUnicodeInfo textInfo, TAlignSide cellSlot, double contentWidth, double columnWidth, FlexCel.Core.TUISize textSize, double fontScale, double indent, bool suppressSpan, bool asImage, string extraAttributes, string linkClass, bool isEmpty)
        {
            // Opens one span per non-empty id. The loop at the end closes the same count using the
            // same emptiness test.
            string[] nameIds = GetNameIds(row, col, exportState, xls);
            if (nameIds != null)
            {
                for (int l = 0; l < nameIds.Length; l = checked(l + 1))
                {
                    if (!string.IsNullOrEmpty(nameIds[l]))
                    {
                        WriteNewEpoch(html, "<span id='" + System.Net.WebUtility.HtmlEncode(nameIds[l]) + "'>");
                    }
                }
            }
            // True when the merged or center-across range covers more than one cell.
            bool spansRange = cellRange.RowCount > 1 || cellRange.ColCount>1;
            // With rowHeight 300 the limit is 15, so text 16 high forces a wrapper block even when
            // it fits the column width.
            bool wrapInBlock = textSize.Width >= columnWidth || textSize.Height >= (rowHeight / 20.0);
            // HTML 3.2 output never gets the wrapper block.
            if (this.b82f26fa09fd54808823af4956713508a == FlexCel.Core.THtmlVersion.Html_32) wrapInBlock = false;

            // A div is used only for non-inline cells whose text height reaches the limit;
            // otherwise a span is used.
            string blockTag = !inlineCell && textSize.Height >= rowHeight / 20.0 ? "div" : "span";
            // suppressSpan drops the wrapper only for inline cells that are a single cell.
            if (suppressSpan && inlineCell && !spansRange) wrapInBlock = false;
            if (wrapInBlock)
            {
                // The attributes come from AtomCount, followed by extraAttributes appended as
                // given.
                WriteNewEpoch(html, "<" + blockTag + " " + AtomCount(xls, displayFormat, cellSlot, indent, textInfo.Text) + extraAttributes + ">");
            }
            // Sub and sup tags are skipped when HasMixedScripts returns true for this font and text.
            bool useSubSup = !HasMixedScripts(xls, displayFormat.Font, textInfo.Text);

            if (useSubSup)
            {
                // Sub is opened before sup, and the close block writes them in reverse order.
                if ((displayFormat.Font.Style & FlexCel.Core.TFlxFontStyles.Subscript) != FlexCel.Core.TFlxFontStyles.None)
                {
                    WriteNewEpoch(html, "<sub>");
                }
                if ((displayFormat.Font.Style & FlexCel.Core.TFlxFontStyles.Superscript) != FlexCel.Core.TFlxFontStyles.None)
                {
                    WriteNewEpoch(html, "<sup>");
                }
            }
            // Anchors are written before the hyperlink opens, so they are not inside the link.
            WriteCellAnchors(xls, html, row, col, exportState);

            FlexCel.Core.THyperLink link = null;
            bool hasLink = false;
            int linkIndex;

            // Only cells whose key is found in Addend get a hyperlink. The value found there is
            // the index passed to GetHyperLink.
            if (exportState.Addend.TryGetValue(FlexCel.Core.IdMap0.SetSnapshot(row, col), out linkIndex))
            {
                link = xls.GetHyperLink(linkIndex);
                hasLink = HasLink(link);
                if (hasLink)
                {
                    // NewParameter decides whether links open in a new window.
                    string target = NewParameter ? " target=\"_blank\"" : "";

                    string url = this.GetLinkUrl(link, xls, row, col, exportState);
                    WriteNewEpoch(html, Escape1("<a href=\"{0}\"{1} {2}{3}>", EncodeUrl(html, url), TitleAttribute(link.Hint, html), this.a4408699d05834596acc93b325a45a0d9, target));

                    // HTML 3.2 output gets no inner styled span. The closing code below repeats
                    // this same test so that the tags match.
                    if (this.b82f26fa09fd54808823af4956713508a != FlexCel.Core.THtmlVersion.Html_32)
                    {
                        WriteNewEpoch(html, "<span class='" + linkClass + "' style='" + DefaultFor(xls, displayFormat.Font, null) + "'>");
                    }
                }
            }
            if (!isEmpty)
            {
                if (asImage)
                {
                    checked
                    {
                        // The bottom-right cell is computed in a checked context; a cell at row 5
                        // spanning 3 rows gives a last row of 7, and overflow throws instead of
                        // wrapping.
                        TransformLock(xls, html, imageFileName, row, col, row + cellRange.RowCount - 1, col + cellRange.ColCount - 1, drawScale, contentWidth, textInfo.Text, exportState, embedImage);
                    }
                }
                else
                {
                    this.KeyDown3(xls, html, exportState, cellFormat, displayFormat, fontColor, textInfo, fontScale);
                }
            }
            else
            {
                // An empty cell still writes a non-breaking space inside any link and wrapper
                // tags.
                WriteNewEpoch(html, "&nbsp;");
            }

            if (hasLink)
            {
                if (this.b82f26fa09fd54808823af4956713508a != FlexCel.Core.THtmlVersion.Html_32)
                {
                    WriteNewEpoch(html, "</span></a>");
                }
                else
                {
                    WriteNewEpoch(html, "</a>");
                }
            }
            // Closes sup before sub, mirroring the opening order.
            if (useSubSup)
            {
                if ((displayFormat.Font.Style & FlexCel.Core.TFlxFontStyles.Superscript) != FlexCel.Core.TFlxFontStyles.None)
                {
                    WriteNewEpoch(html, "</sup>");
                }
                if ((displayFormat.Font.Style & FlexCel.Core.TFlxFontStyles.Subscript) != FlexCel.Core.TFlxFontStyles.None)
                {
                    WriteNewEpoch(html, "</sub>");
                }
            }
            if (wrapInBlock)
            {
                WriteNewEpoch(html, Escape1("</{0}>", blockTag));
            }
            if (nameIds != null)
            {
                // Closes one span for each non-empty id, matching the opening loop.
                for (int r = 0; r < nameIds.Length; r = checked(r + 1))
                {
                    if (!string.IsNullOrEmpty(nameIds[r]))
                    {
                        WriteNewEpoch(html, "</span>");
                    }
                }
            }
        }
        /// <summary>
        /// In HTML 3.2 output, font tags are built from both cellFormat and displayFormat. In other
        /// versions they are built only when fontScale is not 1, and then displayFormat is passed
        /// twice.
        /// </summary>
        private void KeyDown3(FlexCel.Core.ExcelFile xls, THtmlOutput html, THtmlExportState exportState, FlexCel.Core.TFlxFormat cellFormat, FlexCel.Core.TFlxFormat displayFormat, FlexCel.Core.TUIColor fontColor, FlexCel.Core.TTextAndUnicodeInfo textInfo, double fontScale)
        {
            string closingTags = string.Empty;
            if (this.b82f26fa09fd54808823af4956713508a == FlexCel.Core.THtmlVersion.Html_32)
            {
                string openTags = string.Empty;
                CtorNullMember(xls, displayFormat, cellFormat, exportState, out openTags, out closingTags, 1d, fontScale);
                WriteNewEpoch(html, openTags);
            }
            else if (fontScale != 1d)
            {
                string scaledTags = string.Empty;
                CtorNullMember(xls, displayFormat, displayFormat, exportState, out scaledTags, out closingTags, 1d, fontScale);
                WriteNewEpoch(html, scaledTags);
            }
            // The color tags surround the text and the font tags whenever a font color is set.
            if (!fontColor.IsEmpty)
            {
                WriteNewEpoch(html, FlexCel.Core.THtmlTagCreator.StartFontColor(fontColor, this.z16c5d4c1ae06494abc9948f2b59057d7));
            }
            FlexCel.Core.TEnterStyle enterStyle = FlexCel.Core.TEnterStyle.Br;
            // Line breaks become Br tags only for wrapped text; otherwise breaks are ignored but
            // spaces are kept.
            if (!displayFormat.WrapText)
            {
                enterStyle = FlexCel.Core.TEnterStyle.IgnoreBreaksButKeepSpaces;
            }
            WriteNewEpoch(html, textInfo.Text.IsSymbolFont(xls, displayFormat.Font, this.b82f26fa09fd54808823af4956713508a, this.z16c5d4c1ae06494abc9948f2b59057d7, html.Encoding, exportState.ProtectedField, false, enterStyle, fontScale, new System.Text.StringBuilder()));
            if (!string.IsNullOrEmpty(closingTags))
            {
                WriteNewEpoch(html, closingTags);
            }
            if (!fontColor.IsEmpty)
            {
                WriteNewEpoch(html, FlexCel.Core.THtmlTagCreator.EndFontColor(this.z16c5d4c1ae06494abc9948f2b59057d7));
            }
        }

        /// <summary>
        /// A Context reading order is resolved from the text: right-to-left text gives rtl, and
        /// anything else gives ltr. A dir attribute is returned only when the order differs from
        /// the sheet direction, so rtl text on a left-to-right sheet gives " dir = \"rtl\"", while
        /// the same text on a right-to-left sheet gives "".
        /// </summary>
        private string DirAttribute(FlexCel.Core.ExcelFile xls, FlexCel.Core.TTextAndUnicodeInfo textInfo, FlexCel.Core.TFlxReadingOrder readingOrder)
        {
            FlexCel.Core.TFlxReadingOrder order = readingOrder;
            if (readingOrder == FlexCel.Core.TFlxReadingOrder.Context)
            {
                if (textInfo.DefinedReadingOrder() == FlexCel.Core.TFlxReadingOrder.RightToLeft)
                {
                    order = FlexCel.Core.TFlxReadingOrder.RightToLeft;
                }
                else
                {
                    order = FlexCel.Core.TFlxReadingOrder.LeftToRight;
                }
            }
            switch (order)
            {
                case FlexCel.Core.TFlxReadingOrder.LeftToRight:
                    if (xls.SheetIsRightToLeft) return " dir = \"ltr\"";
                    return "";

                case FlexCel.Core.TFlxReadingOrder.RightToLeft:
                    if (xls.SheetIsRightToLeft) return "";
                    return " dir = \"rtl\"";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Only range.Right changes. It grows from col through each following cell that continues
        /// the selection, up to maxCol. For example, with col 2, where columns 3 and 4 are empty
        /// center-across cells and column 5 has a value, Right becomes 4.
        /// </summary>
        private void ExtendCenterAcrossSelection(FlexCel.Core.ExcelFile xls, THtmlExportState exportState, int maxCol, int row, int col, FlexCel.Core.TFlxFormat format, ref FlexCel.Core.TXlsCellRange range)
        {
            
            if (format.HAlignment != FlexCel.Core.THFlxAlignment.center_across_selection) return;
            
            int lastCol = col;
            for (; lastCol < maxCol; lastCol = checked(lastCol + 1))
            {
                
                if (!ContinuesCenterAcrossSelection(xls, exportState, row, checked(lastCol + 1))) break;
            }
            range.Right = lastCol;
        }

        /// <summary>
        /// A cell continues the selection only when it holds no value, its format index is within
        /// range, and its alignment is center across selection.
        /// </summary>
        private bool ContinuesCenterAcrossSelection(FlexCel.Core.ExcelFile xls, THtmlExportState exportState, int row, int col)
        {
            int xf = -1;
			if (xls.GetCellValue(row, col, ref xf) != null) return false;

            if (xf < 0 || xf > xls.FormatCount) return false;
           
            return xls.MakeUsingScope(row, col) == FlexCel.Core.THFlxAlignment.center_across_selection;
        }
        
        private void WriteCellAnchors(FlexCel.Core.ExcelFile xls, THtmlOutput html, int row, int col, THtmlExportState exportState)
        {
            string anchors = this.GetCellAnchors(xls, row, col, exportState);
            if (!string.IsNullOrEmpty(anchors))
            {
                WriteNewEpoch(html, anchors);
            }
        }

        /// <summary>
        /// A cell anchor is added when Addend matches the upper-cased sheet name and the cell. A
        /// name anchor is added for each name whose SheetIndex lies within 1 to SheetCount and for
        /// which Disabled returns true; the range check comes first, so GetSheetName is only called
        /// on valid indexes.
        /// </summary>
        private string GetCellAnchors(FlexCel.Core.ExcelFile xls, int row, int col, THtmlExportState exportState)
        {
            string anchors = "";
            if (exportState.Addend.GetSourceFile(new FlexCel.Core.TCellAddress(xls.SheetName.ToUpperInvariant(), row, col, false, false)))
            {
                anchors = anchors + "<a id=\"" + System.Net.WebUtility.HtmlEncode(CellAnchorId(xls.SheetName, row, col)) + "\"></a>";
            }
            if (exportState.ExchangeItem != null)
            {
                FlexCel.Core.TXlsNamedRange[] names;
                if (exportState.ExchangeItem.TryGetValue(new FlexCel.Core.WorkAddress(xls.ActiveSheet, row, col), out names))
                {
                    for (int i = 0; i < names.Length; i = checked(i + 1))
                    {
                        // The range check on SheetIndex runs first because of short-circuit
                        // evaluation.
                        if (names[i].SheetIndex > 0 && names[i].SheetIndex <= xls.SheetCount && exportState.Addend.Disabled(xls.GetSheetName(names[i].SheetIndex), names[i].Name))
                        {
                            anchors = anchors + "<a id=\"" + System.Net.WebUtility.HtmlEncode(this.NameAnchorId(ArrayNode.WithinPolygon(xls.SheetName, names[i].Name))) + "\"></a>";
                        }
                    }
                }
            }
            return anchors;
        }
        /// <summary>
        /// Ids are upper-cased, so links built through GetLinkUrl match anchors regardless of
        /// case.
        /// </summary>
        private string CellAnchorId(string sheetName, int row, int col)
        {
            return "FLXCELL_" + ArrayNode.AddCompilation(sheetName, row, col).ToUpperInvariant();
        }

        /// <summary>
        /// Ids are upper-cased, so name links built by GetLinkUrl match regardless of the case of
        /// the name.
        /// </summary>
        private string NameAnchorId(string name)
        {
            return "FLXNAME_" + name.ToUpperInvariant();
        }

        private string GetLinkUrl(FlexCel.Core.THyperLink link, FlexCel.Core.ExcelFile xls, int row, int col, THtmlExportState exportState)
        {
            switch (link.LinkType)
            {
                case FlexCel.Core.THyperLinkType.LocalFile:
                case FlexCel.Core.THyperLinkType.UNC:
                    return "file://" + BuildNotQuery(link.FullUrl);
                case FlexCel.Core.THyperLinkType.CurrentWorkbook:
                    FlexCel.Core.TCellAddress cellAddress = new FlexCel.Core.TCellAddress();
                    string teamName1;
                    // For example, a TextMark of "Sheet2!B3" gives the file name for Sheet2
                    // followed by "#" and the cell anchor id for row and col of B3.
                    if (cellAddress.TrySetCellRef(link.TextMark))
                    {
                        // A reference without a sheet points into the sheet of the link.
                        string targetSheet = string.IsNullOrEmpty(cellAddress.Sheet) ? xls.SheetName : cellAddress.Sheet;
                        teamName1 = GetLinkFileName(xls, exportState, targetSheet);
                        return teamName1 + "#" + CellAnchorId(targetSheet, cellAddress.Row, cellAddress.Col);
                    }
                    
                    string name;
                    string sheetName;
                    if (exportState.Addend.PrivateList(xls, link.TextMark, out name, out sheetName))
                    {
                        teamName1 = GetLinkFileName(xls, exportState, sheetName);
                        return teamName1 + "#" + NameAnchorId(name);
                    }
                    return "";

                case FlexCel.Core.THyperLinkType.URL:
                default:
                    return BuildNotQuery(link.FullUrl);
            }
        }
        /// <summary>
        /// Returns "" when there is no YyTable, no Links, or the target is the active sheet, which
        /// leaves a bare "#id" pointing into the same page.
        /// </summary>
        private static string GetLinkFileName(FlexCel.Core.ExcelFile xls, THtmlExportState exportState, string sheetName)
        {
            string fileName = "";
            if (exportState.YyTable != null)
            {
                if (exportState.YyTable.Links != null)
                {
                    int sheetIndex = xls.GetSheetIndex(sheetName, false);
                    int activeSheet = xls.ActiveSheet;
                    if (sheetIndex != activeSheet)
                    {
                        fileName = exportState.YyTable.GetHtmlSheetNameFromExcel(sheetName);
                    }
                }
            }
            return fileName;
        }


        private static bool HasLink(FlexCel.Core.THyperLink link)
        {
            return link != null;
        }

        /// <summary>
        /// Returns null when ErrorResult is false, when there is no ExchangeItem, or when no names
        /// start at this cell. A ChainLinks handler can replace each id, and an id left empty
        /// produces no span in GetColorBgra.
        /// </summary>
        private string[] GetNameIds(int row, int col, THtmlExportState exportState, FlexCel.Core.ExcelFile xls)
        {
            FlexCel.Core.TXlsNamedRange[] names;
            if (!this.ErrorResult || exportState.ExchangeItem == null || !exportState.ExchangeItem.TryGetValue(new FlexCel.Core.WorkAddress(xls.ActiveSheet, row, col), out names))
            {
                return null;
            }
            string[] ids = new string[names.Length];
            for (int i = 0; i < names.Length; i = checked(i + 1))
            {
                string nameId;
                FlexCel.Core.TXlsNamedRange range = names[i];
                nameId = range.Name;
                if (this.ChainLinks != null)
                {
                    NamedRangeExportEventArgs args = new NamedRangeExportEventArgs(xls, xls.ActiveSheet, row, col, range, nameId);
                    this.ChainLinks.OnNamedRangeExport(args);
                    nameId = args.NameId;
                }
                ids[i] = nameId;
            }
            return ids;
        }

        /// <summary>
        /// The merged range is returned unclipped when there is no ExportedRange, when it is a
        /// single cell, or when the cell lies outside the exported range.
        /// </summary>
        private FlexCel.Core.TXlsCellRange GetExportedMergedRange(int row, int col, THtmlExportState exportState)
        {
            FlexCel.Core.TXlsCellRange merged = exportState.OriginalMargin.ZoomToSpan(row, col);
            // A merged range that crosses the range exported is written as its part inside it.
            FlexCel.Core.TXlsCellRange r = ExportedRange;
            if (r == null || merged.IsOneCell || row < r.Top || row > r.Bottom || col < r.Left || col > r.Right) return merged;
            // For example, a merged range of rows 2 to 5 and columns 2 to 5 inside an export of
            // rows 1 to 10 and columns 3 to 4 gives rows 2 to 5 and columns 3 to 4.
            return new FlexCel.Core.TXlsCellRange(System.Math.Max(merged.Top, r.Top), System.Math.Max(merged.Left, r.Left), System.Math.Min(merged.Bottom, r.Bottom), System.Math.Min(merged.Right, r.Right));
        }
    }

}
