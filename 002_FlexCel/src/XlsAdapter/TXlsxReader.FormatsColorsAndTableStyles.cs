/*
 * Reads the styles part of an xlsx workbook into the workbook's style tables. It covers style and
 * cell format records, fonts, fills, borders, number formats, the indexed color palette,
 * differential formats and custom table styles. Every element reader follows the same walk. An
 * empty element is consumed and the method returns early. Otherwise the end tag name is captured
 * and the children are dispatched by name until that end tag comes back. Children that are not
 * recognised are either skipped or kept whole as TKeptXmlElement values, so they survive in the
 * parsed record. All methods share the reader field, and the number format paths also read the xls
 * field's recovery mode and file name.
 */
using C = FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal partial class TXlsxReader : InstanceProxy
    {
        /// <summary>
        /// Builds a named style entry from the current element's attributes before walking its
        /// children. The attributes must be read before the reader moves past the start tag. There
        /// is no recognised child, so each child is kept whole on the entry.
        /// </summary>
        private TextType TheActionName()
        {
            TextType NewSiblings = GetNextToken();
            if (reader.IsEmptyElement) { reader.CreateFrom(); return NewSiblings; }

            string endTag = reader.PopToken();
            if (!reader.CreateFrom()) return NewSiblings;
            while (!reader.UpdateTab(endTag))
            {
                string tagName = reader.OpenIdSelector();
                switch (tagName)
                {
                    default:
                        NewSiblings.LineRight(new TKeptXmlElement(reader));
                        break;
                }
            }
            return NewSiblings;

        }

        /// <summary>
        /// Creates the entry from the name, xfId, builtinId, iLevel, hidden and customBuiltin
        /// attributes. The fallbacks passed are 0 for xfId, -1 for builtinId and iLevel, and false
        /// for both flags.
        /// </summary>
        private TextType GetNextToken()
        {
            return TextType.TestWhereBIsB(
                reader.GetAttribute("name"),
                reader.Remember("xfId", 0),
                reader.Remember("builtinId", -1),
                reader.Remember("iLevel", -1),
                reader.CanHandleType("hidden", false),
                reader.CanHandleType("customBuiltin", false));
        }

        /// <summary>
        /// Fills the workbook's StyleFormats list; passing true marks every record read here as a
        /// style record.
        /// </summary>
        private void ZeroInOneOut(TWorkbookGlobals styles)
        {
            GetTypeInfo(styles.StyleFormats, true);
        }
        /// <summary>
        /// Fills the workbook's CellFormats list; passing false marks every record read here as a
        /// cell format record.
        /// </summary>
        private void MessageTest(TWorkbookGlobals styles)
        {
            GetTypeInfo(styles.CellFormats, false);
        }

        /// <summary>
        /// Each xf child becomes one record appended to the list in document order, so a record's
        /// position in the list matches its position in the file. Other children are passed to
        /// XmlAndJson instead of being stored.
        /// </summary>
        private void GetTypeInfo(TXFRecordList xfList, bool isStyleXf)
        {

            if (reader.IsEmptyElement) { reader.CreateFrom(); return; }

            string endTag = reader.PopToken();
            if (!reader.CreateFrom()) return;
            while (!reader.UpdateTab(endTag))
            {
                string tagName = reader.OpenIdSelector();
                switch (tagName)
                {
                    case "xf":
                        xfList.Teardown(ParseMeasure(isStyleXf));
                        break;

                    default:
                        reader.XmlAndJson();
                        break;
                }
            }
        }

        /// <summary>
        /// The record is built from the xf start tag's attributes first. Its alignment and
        /// protection parts are then overwritten by the matching children, if present. The same
        /// flag is passed both as the style marker and as the default for the apply attributes.
        /// </summary>
        private TXFRecord ParseMeasure(bool isStyleXf)
        {
            TXFRecord NewSiblings = ValidateMinute(isStyleXf, isStyleXf);
            if (reader.IsEmptyElement) { reader.CreateFrom(); return NewSiblings; }

            string endTag = reader.PopToken();
            if (!reader.CreateFrom()) return NewSiblings;
            while (!reader.UpdateTab(endTag))
            {
                string tagName = reader.OpenIdSelector();
                switch (tagName)
                {
                    case "alignment":
                        AddTest(ref NewSiblings.m8a0ec5361e9243a2bfe01a323618abbd);
                        reader.AsJEnumerable();
                        break;

                    case "protection":
                        OnExecuteAsync(ref NewSiblings.rcb9b1b4e8a744ce18c7d45731605bed3);
                        reader.AsJEnumerable();
                        break;

                    // extLst and any unknown child are kept whole on the record so they are not
                    // lost.
                    case "extLst":
                    default:
                        NewSiblings.TryInvoke(new TKeptXmlElement(reader));
                        break;
                }
            }
            return NewSiblings;
        }

        /// <summary>
        /// Each linked flag comes from an apply* attribute through MergeSiblings, so its meaning
        /// depends on defaultApply. Alignment starts as general and bottom, and the reading order
        /// starts as context; an alignment child can replace these later.
        /// </summary>
        private TXFRecord ValidateMinute(bool isStyleXf, bool defaultApply)
        {
            C.TLinkedStyle linkedStyle = new C.TLinkedStyle();
            linkedStyle.LinkedNumericFormat = MergeSiblings("applyNumberFormat", defaultApply);
            linkedStyle.LinkedFont = MergeSiblings("applyFont", defaultApply);
            linkedStyle.LinkedFill = MergeSiblings("applyFill", defaultApply);
            linkedStyle.LinkedBorder = MergeSiblings("applyBorder", defaultApply);
            linkedStyle.LinkedAlignment = MergeSiblings("applyAlignment", defaultApply);
            linkedStyle.LinkedProtection = MergeSiblings("applyProtection", defaultApply);

            // The font index is shifted by TestReIndex before it is stored. numFmtId, fillId,
            // borderId and xfId all fall back to 0.
            return new TXFRecord(TestReIndex(reader.Remember("fontId", 0)),
                reader.Remember("numFmtId", 0)
                , reader.Remember("fillId", 0), reader.Remember("borderId", 0), isStyleXf,
                reader.Remember("xfId", 0),
                C.THFlxAlignment.general,
                C.TVFlxAlignment.bottom,
                true, false, false, false,
                reader.CanHandleType("quotePrefix", false),
                0, C.TFlxReadingOrder.Context, 0,
                reader.CanHandleType("pivotButton", false),
                linkedStyle);
        }

        /// <summary>
        /// When defaultValue is true, this returns the attribute with true as the fallback. When
        /// defaultValue is false, it returns the negation of the attribute read with false as the
        /// fallback. For example, with defaultValue false, a missing attribute gives true and
        /// applyFont="1" gives false. With defaultValue true, a missing attribute gives true and
        /// "0" gives false.
        /// </summary>
        private bool MergeSiblings(string attributeName, bool defaultValue)
        {
            if (defaultValue) return reader.CanHandleType(attributeName, defaultValue);
            return !reader.CanHandleType(attributeName, defaultValue);
        }

        /// <summary>
        /// Indices from 4 upward move up by one, so slot 4 is never referenced. For example, 3
        /// stays 3, 4 becomes 5 and 10 becomes 11. The checked addition throws OverflowException at
        /// int.MaxValue.
        /// </summary>
        private static int TestReIndex(int fontIndex)
        {
            if (fontIndex >= 4)
                return checked(fontIndex + 1);
            return fontIndex;
        }

        /// <summary>
        /// Both switches have no default branch. An unrecognised or missing horizontal or vertical
        /// value leaves the field's current value unchanged.
        /// </summary>
        private void AddTest(ref ArraySeq_short alignment)
        {
            switch (reader.GetAttribute("horizontal"))
            {
                case "left":
                    alignment.InternalSet = C.THFlxAlignment.left;
                    break;
                case "center":
                    alignment.InternalSet = C.THFlxAlignment.center;
                    break;
                case "right":
                    alignment.InternalSet = C.THFlxAlignment.right;
                    break;
                case "fill":
                    alignment.InternalSet = C.THFlxAlignment.fill;
                    break;
                case "justify":
                    alignment.InternalSet = C.THFlxAlignment.justify;
                    break;
                // The value centerContinuous maps to center_across_selection; every other
                // recognised value maps to the member with the same name.
                case "centerContinuous":
                    alignment.InternalSet = C.THFlxAlignment.center_across_selection;
                    break;
                case "distributed":
                    alignment.InternalSet = C.THFlxAlignment.distributed;
                    break;
                case "general":
                    alignment.InternalSet = C.THFlxAlignment.general;
                    break;
            }

            switch (reader.GetAttribute("vertical"))
            {
                case "top":
                    alignment.TagCache = C.TVFlxAlignment.top;
                    break;
                case "center":
                    alignment.TagCache = C.TVFlxAlignment.center;
                    break;
                case "bottom":
                    alignment.TagCache = C.TVFlxAlignment.bottom;
                    break;
                case "justify":
                    alignment.TagCache = C.TVFlxAlignment.justify;
                    break;
                case "distributed":
                    alignment.TagCache = C.TVFlxAlignment.distributed;
                    break;

            }
            // textRotation, indent and readingOrder go through checked byte casts. A value below 0
            // or above 255 throws OverflowException instead of wrapping. Each missing attribute
            // falls back to 0 or false.
            alignment.Lambda = checked((byte)reader.Remember("textRotation", 0));
            alignment.DbMutex = reader.CanHandleType("wrapText", false);
            alignment.TheHash = checked((byte)reader.Remember("indent", 0));
            alignment.Sizeof = reader.CanHandleType("justifyLastLine", false);
            alignment.Baseline = reader.CanHandleType("shrinkToFit", false);
            alignment.HaveEmail = checked((byte)reader.Remember("readingOrder", 0));
            // relativeIndent is kept as a full int without the byte cast.
            alignment.k4fc6c7e1394840e8b5016e1ab67275f7 = reader.Remember("relativeIndent", 0);
        }

        /// <summary>
        /// Records only whether each alignment attribute is present, not its value. The dxf reader
        /// pairs this with AddTest, so a parsed value can be told apart from a fallback.
        /// </summary>
        private void AutoMapClass(ref NewImageDialog alignmentFlags)
        {
            alignmentFlags.ImplFlags = reader.HasAttribute("horizontal");
            alignmentFlags.Volatiles = reader.HasAttribute("vertical");
            alignmentFlags.StateActive = reader.HasAttribute("textRotation");
            alignmentFlags.ReadonlyField = reader.HasAttribute("wrapText");
            alignmentFlags.ToTime = reader.HasAttribute("indent");
            alignmentFlags.WholeLine = reader.HasAttribute("justifyLastLine");
            alignmentFlags.ErrorsField = reader.HasAttribute("shrinkToFit");
            alignmentFlags.XRepeat = reader.HasAttribute("readingOrder");
            alignmentFlags.sd84a8f9968c44adcbeba00a52a21d4cc = reader.HasAttribute("relativeIndent");
        }

        /// <summary>
        /// hidden falls back to false and locked falls back to true when absent.
        /// </summary>
        private void OnExecuteAsync(ref TXFProtection protection)
        {
            protection.v88d6bf9062904755b92b4173691ff823 = reader.CanHandleType("hidden", false);
            protection.LoopLabelVar = reader.CanHandleType("locked", true);
        }

        /// <summary>
        /// Records only the presence of hidden and locked, which is the dxf counterpart to the
        /// values read above.
        /// </summary>
        private void OnKeyUp(ref TXFProtection protectionFlags)
        {
            protectionFlags.v88d6bf9062904755b92b4173691ff823 = reader.HasAttribute("hidden");
            protectionFlags.LoopLabelVar = reader.HasAttribute("locked");
        }

        /// <summary>
        /// indexedColors replaces palette entries. mruColors is not parsed; it is kept whole in a
        /// list on the workbook.
        /// </summary>
        private void IsLower(TWorkbookGlobals styles)
        {
            if (reader.IsEmptyElement) { reader.CreateFrom(); return; }

            string endTag = reader.PopToken();
            if (!reader.CreateFrom()) return;
            while (!reader.UpdateTab(endTag))
            {
                string tagName = reader.OpenIdSelector();
                switch (tagName)
                {
                    case "indexedColors":
                        ConvertCast(styles, reader);
                        break;

                    case "mruColors":
                        TKeptXmlElementList.ForProperty(ref styles.tff86b1cdb8ed4db1a1c60494527ac454, LoadFiles());
                        break;

                    default:
                        reader.XmlAndJson();
                        break;
                }
            }
        }

        /// <summary>
        /// colorIndex counts every rgbColor child. Only positions 8 through 63 are stored, at slot
        /// colorIndex - 8 (0 to 55). For example, the first eight entries are skipped, the ninth
        /// goes to slot 0, and the sixty-fifth and later are ignored. Other children do not advance
        /// the count.
        /// </summary>
        private static void ConvertCast(TWorkbookGlobals styles, TOpenXmlReader reader)
        {
            if (reader.IsEmptyElement) { reader.CreateFrom(); return; }

            string endTag = reader.PopToken();
            if (!reader.CreateFrom()) return;
            int colorIndex = 0;
            while (!reader.UpdateTab(endTag))
            {
                string tagName = reader.OpenIdSelector();
                switch (tagName)
                {
                    case "rgbColor":
                        if (checked(colorIndex - 8 >= 0 && colorIndex - 8 < 56))
                        {
                            // The rgb value is ORed with 0xff000000 to set the top byte before the
                            // cast to int. A missing rgb attribute therefore becomes 0xff000000.
                            long rgb = reader.AddVariable("rgb", 0L);
                            styles.GetBlendOp(colorIndex - 8, C.TUIColor.ToMont((int)(0xff000000L | rgb)));
                        }
                        reader.AsJEnumerable();
                        colorIndex = checked(colorIndex + 1);
                        break;

                    default:
                        reader.XmlAndJson();
                        break;
                }
            }
        }

        /// <summary>
        /// Keeps the current element whole so it can be stored unparsed.
        /// </summary>
        private TKeptXmlElement LoadFiles()
        {
            return new TKeptXmlElement(reader);
        }

        /// <summary>
        /// Each dxf child produces a fresh record, which is parsed in full before it is appended.
        /// List order follows file order, so the differential formats' indices follow file order.
        /// </summary>
        internal override void CopyToEvents(TDxfList dxfList)
        {
            if (reader.IsEmptyElement) { reader.CreateFrom(); return; }

            string endTag = reader.PopToken();
            if (!reader.CreateFrom()) return;
            while (!reader.UpdateTab(endTag))
            {
                string tagName = reader.OpenIdSelector();
                switch (tagName)
                {
                    case "dxf":
                        TDxfRecord dataValidation = new TDxfRecord();
                        DecompileEvent(dataValidation);
                        dxfList.Teardown(dataValidation);
                        break;

                    default:
                        reader.XmlAndJson();
                        break;
                }
            }
        }

        /// <summary>
        /// Unlike the other walks, this one reads child names through DeleteMin. Before that loop
        /// it sets reader.YubicoButton from FixObjectType(). The finally block puts the previous
        /// value back, so the reader leaves in its prior state even if parsing throws.
        /// </summary>
        private void DecompileEvent(TDxfRecord dxf)
        {
            if (reader.IsEmptyElement) { reader.CreateFrom(); return; }

            string endTag = reader.PopToken();
            if (!reader.CreateFrom()) return;
            string preserveSelection = reader.YubicoButton;
            try
            {
                 reader.YubicoButton = reader.FixObjectType();
                while (!reader.UpdateTab(endTag))
                {
                    string tagName = reader.DeleteMin();
                    switch (tagName)
                    {
                        // Before the font is read into the record's own font fields, GetSearchPath
                        // is called on the record.
                        case "font":
                            dxf.GetSearchPath();
                            DataBuffer.TestAsGuid(reader, dxf.SizeOrders, dxf.CacheMRUList);
                            break;

                        // numFmtId falls back to -1 when absent. The workbook's recovery mode and
                        // file name are passed through to the number format record.
                        case "numFmt":
                            dxf.IsConventional(new TNumberFormatRecord(reader.GetAttribute("formatCode"), reader.Remember("numFmtId", -1), xls.RecoveryMode, xls.ActiveFileName));
                            reader.AsJEnumerable();
                            break;

                        // Passing true asks for a differential fill. The out pattern and the fill
                        // are then stored on the record together.
                        case "fill":
                            C.TCondFmtApplyFill fillPattern;
                            C.TFlxFillPattern p1 = TXlsxFill.ReadStringAt(reader, true, out fillPattern);

                            dxf.GetPoints3(p1, fillPattern);
                            break;

                        // Both the alignment values and the presence flags are read from the same
                        // start tag. Later code can then tell which alignment settings the dxf
                        // actually gave.
                        case "alignment":
                            AddTest(ref dxf.JobField);
                            AutoMapClass(ref dxf.LeftWidth);
                            reader.AsJEnumerable();
                            break;
                        // TestTwoEs is called on the record before the border is read. The border
                        // read gets the record's fields, and its result is kept in Widgets.
                        case "border":
                            dxf.TestTwoEs();
                            dxf.Widgets = DisposeHandler.MarkFoldEnd(reader, dxf.CleanList, dxf.q2f994d82bf364ffdbd08fac64517e05b);
                            break;

                        // Protection values and presence flags are read together for the same
                        // reason as alignment.
                        case "protection":
                            OnExecuteAsync(ref dxf.NoAccess);
                            OnKeyUp(ref dxf.RelatedFinder);
                            reader.AsJEnumerable();
                            break;

                        // Any other child is kept whole on the record.
                        default:
                            dxf.CreateWriter(new TKeptXmlElement(reader));
                            break;
                    }
                }
            }
            finally
            {
                reader.YubicoButton = preserveSelection;
            }
        }

        /// <summary>
        /// Each fill child is appended to the workbook's fill list in file order. Passing false
        /// selects the plain fill form, and the out pattern is not used.
        /// </summary>
        private void Substitute10(TWorkbookGlobals styles)
        {
            if (reader.IsEmptyElement) { reader.CreateFrom(); return; }

            string endTag = reader.PopToken();
            if (!reader.CreateFrom()) return;
            while (!reader.UpdateTab(endTag))
            {
                string tagName = reader.OpenIdSelector();
                switch (tagName)
                {
                    case "fill":
                        C.TCondFmtApplyFill fillPattern;
                        styles.Fills.ToUrlPart(TXlsxFill.ReadStringAt(reader, false, out fillPattern));
                        break;

                    default:
                        reader.XmlAndJson();
                        break;
                }
            }
        }

        /// <summary>
        /// Number formats are registered with numFmtId falling back to -1, together with the
        /// workbook's recovery mode and file name.
        /// </summary>
        private void ParseUri(TWorkbookGlobals styles)
        {
            if (reader.IsEmptyElement) { reader.CreateFrom(); return; }

            string endTag = reader.PopToken();
            if (!reader.CreateFrom()) return;
            while (!reader.UpdateTab(endTag))
            {
                string tagName = reader.OpenIdSelector();
                switch (tagName)
                {
                    case "numFmt":
                        styles.Formats.RunInThread(new TNumberFormatRecord(reader.GetAttribute("formatCode"), reader.Remember("numFmtId", -1), xls.RecoveryMode, xls.ActiveFileName));
                        reader.AsJEnumerable();
                        break;

                    default:
                        reader.XmlAndJson();
                        break;
                }
            }
        }

        /// <summary>
        /// The default table and pivot style names are read before the empty-element check. They
        /// are therefore kept even when the element has no children. Each dxfId inside is shifted
        /// by dxfOffset.
        /// </summary>
        internal override void AddPolicies(TCustomTableStyleList tableStyles, int dxfOffset)
        {
            tableStyles.jffb22b14bf10430fa51d564d96ffe3a6 = reader.GetAttribute("defaultTableStyle");
            tableStyles.e766fdf8852d24a25bfa1ad293c03b669 = reader.GetAttribute("defaultPivotStyle");

            if (reader.IsEmptyElement) { reader.CreateFrom(); return; }

            string endTag = reader.PopToken();
            if (!reader.CreateFrom()) return;
            while (!reader.UpdateTab(endTag))
            {
                string tagName = reader.OpenIdSelector();
                switch (tagName)
                {
                    // Each style is added to the list before its elements are parsed, and then
                    // filled in place. pivot and table both fall back to true.
                    case "tableStyle":
                        TCustomTableStyleData tableStyle = new TCustomTableStyleData(reader.GetAttribute("name"), reader.CanHandleType("pivot", true), reader.CanHandleType("table", true));
                        tableStyles.SpecifiedTest(tableStyle);
                        ModifyWith(tableStyle, dxfOffset);
                        break;

                    default:
                        reader.XmlAndJson();
                        break;
                }
            }
        }

        /// <summary>
        /// Each tableStyleElement adds one entry with its mapped type, its size and a shifted dxf
        /// index. The size falls back to 1.
        /// </summary>
        private void ModifyWith(TCustomTableStyleData tableStyle, int dxfOffset)
        {
            if (reader.IsEmptyElement) { reader.CreateFrom(); return; }

            string endTag = reader.PopToken();
            if (!reader.CreateFrom()) return;
            while (!reader.UpdateTab(endTag))
            {
                string tagName = reader.OpenIdSelector();
                switch (tagName)
                {
                    case "tableStyleElement":
                        // The dxfId fallback is -1 - dxfOffset. Adding dxfOffset back gives -1
                        // when the attribute is absent. For example, with offset 10, a missing
                        // dxfId gives -1 and dxfId="3" gives 13. The checked addition throws on
                        // overflow.
                        tableStyle.ParseMain(AddAssembly(reader.GetAttribute("type")), reader.Remember("size", 1), checked(reader.Remember("dxfId", -1 - dxfOffset) + dxfOffset));
                        reader.ClearSelection();
                        break;

                    default:
                        reader.XmlAndJson();
                        break;
                }
            }
        }

        /// <summary>
        /// Maps a table style element type name to its enum value. An unrecognised or missing name
        /// yields the value -1, which matches no named member.
        /// </summary>
        private C.TTableStyleType AddAssembly(string typeName)
        {
            switch (typeName)
            {
                case "wholeTable":
                    return C.TTableStyleType.WholeTable;
                case "headerRow":
                    return C.TTableStyleType.HeaderRow;
                case "totalRow":
                    return C.TTableStyleType.TotalRow;
                case "firstColumn":
                    return C.TTableStyleType.FirstColumn;
                case "lastColumn":
                    return C.TTableStyleType.LastColumn;
                case "firstRowStripe":
                    return C.TTableStyleType.FirstRowStripe;
                case "secondRowStripe":
                    return C.TTableStyleType.SecondRowStripe;
                case "firstColumnStripe":
                    return C.TTableStyleType.FirstColumnStripe;
                case "secondColumnStripe":
                    return C.TTableStyleType.SecondColumnStripe;
                case "firstHeaderCell":
                    return C.TTableStyleType.FirstHeaderCell;
                case "lastHeaderCell":
                    return C.TTableStyleType.LastHeaderCell;
                case "firstTotalCell":
                    return C.TTableStyleType.FirstTotalCell;
                case "lastTotalCell":
                    return C.TTableStyleType.LastTotalCell;
                case "firstSubtotalColumn":
                    return C.TTableStyleType.FirstSubtotalColumn;
                case "secondSubtotalColumn":
                    return C.TTableStyleType.SecondSubtotalColumn;
                case "thirdSubtotalColumn":
                    return C.TTableStyleType.ThirdSubtotalColumn;
                case "firstSubtotalRow":
                    return C.TTableStyleType.FirstSubtotalRow;
                case "secondSubtotalRow":
                    return C.TTableStyleType.SecondSubtotalRow;
                case "thirdSubtotalRow":
                    return C.TTableStyleType.ThirdSubtotalRow;
                case "blankRow":
                    return C.TTableStyleType.BlankRow;
                case "firstColumnSubheading":
                    return C.TTableStyleType.FirstColumnSubheading;
                case "secondColumnSubheading":
                    return C.TTableStyleType.SecondColumnSubheading;
                case "thirdColumnSubheading":
                    return C.TTableStyleType.ThirdColumnSubheading;
                case "firstRowSubheading":
                    return C.TTableStyleType.FirstRowSubheading;
                case "secondRowSubheading":
                    return C.TTableStyleType.SecondRowSubheading;
                case "thirdRowSubheading":
                    return C.TTableStyleType.ThirdRowSubheading;
                case "pageFieldLabels":
                    return C.TTableStyleType.PageFieldLabels;
                case "pageFieldValues":
                    return C.TTableStyleType.PageFieldValues;
                default:
                    return (C.TTableStyleType)(-1);
            }
        }

        /// <summary>
        /// Each font child is read into a new font, wrapped in a font record and appended to the
        /// font list in file order. Null is passed where the dxf path supplies its presence fields.
        /// </summary>
        private void CreateForSpan(TWorkbookGlobals styles)
        {
            if (reader.IsEmptyElement) { reader.CreateFrom(); return; }

            string endTag = reader.PopToken();
            if (!reader.CreateFrom()) return;
            while (!reader.UpdateTab(endTag))
            {
                string tagName = reader.OpenIdSelector();
                switch (tagName)
                {
                    case "font":
                        C.TFlxFont fFont = new C.TFlxFont();
                        DataBuffer.TestAsGuid(reader, fFont, null);
                        styles.FontList.Teardown(new TFontRecord(fFont));
                        break;

                    default:
                        reader.XmlAndJson();
                        break;
                }
            }
        }

        /// <summary>
        /// Each border child is appended to the workbook's border list in file order. Null is
        /// passed for both of the extra arguments that the dxf path fills from its record.
        /// </summary>
        private void ValuesEquals(TWorkbookGlobals styles)
        {
            if (reader.IsEmptyElement) { reader.CreateFrom(); return; }

            string endTag = reader.PopToken();
            if (!reader.CreateFrom()) return;
            while (!reader.UpdateTab(endTag))
            {
                string tagName = reader.OpenIdSelector();
                switch (tagName)
                {
                    case "border":
                        styles.Borders.BoxArgs(DisposeHandler.MarkFoldEnd(reader, null, null));
                        break;

                    default:
                        reader.XmlAndJson();
                        break;
                }
            }
        }
    }
}
