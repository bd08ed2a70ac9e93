/*
 * Writes the workbook's differential formats, custom table styles and color lists, and runs the
 * per-sheet pass that emits each worksheet part and its related parts of an xlsx package. All
 * output goes through fWriter: every Test1747 or FindNextTool call here is matched by a later
 * BothWays call, so the nesting of these calls sets the element tree. Style data comes from
 * Globals and sheets from fWorkbook.Sheets. Expire walks the sheets in order and passes a legacy
 * drawing index, a dxf index and a TXlsxPartCounters value by ref through WriteSheet and
 * WriteSheetParts, so part numbers keep rising across the workbook instead of restarting on each
 * sheet.
 */
namespace FlexCel.XlsAdapter;

using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing.Drawing2D;
using System.Globalization;
using FlexCel.Core;


internal partial class TXlsxWriter
{
    #region Methods

    #region Saving

        /// <summary>
        /// Writes the count attribute and then loops to that same count, and WriteDxf always emits
        /// exactly one dxf element, so the count always matches the number of children written.
        /// </summary>
        private void WriteDxfs()
    {
        fWriter.Test1747("dxfs");
        fWriter.WhatIWantToDo("count", Globals.bbd9ee7515c1646ecb777d518a9f9a49a.h3afd4e0c73584368a0ef42f3ce351f21);
        for (int i = 0; i < Globals.bbd9ee7515c1646ecb777d518a9f9a49a.h3afd4e0c73584368a0ef42f3ce351f21; i++)
        {
            WriteDxf(Globals.bbd9ee7515c1646ecb777d518a9f9a49a[i]);
        }
        fWriter.BothWays();
    }

        /// <summary>
        /// Children are emitted in a fixed order (font, number format, fill, the first Put, border,
        /// the second Put, then the stored data passed to TestCNoId). Moving these calls changes
        /// the element order in the output, and the SpreadsheetML dxf schema expects its children
        /// in a fixed sequence.
        /// </summary>
        private void WriteDxf(TDxfRecord dxf)
    {
        fWriter.FindNextTool("dxf", false);

        // Distribution is cleared for the children and restored in the finally block, so even when
        // a child write throws, the writer keeps the value it had before. The closing BothWays
        // after the finally runs only on success.
        string oldDistribution = fWriter.Distribution;
        try
        {
            fWriter.Distribution = "";
            // The font is written only when SizeOrders is set. When it is null, no font element
            // appears at all, not even an empty one.
            if (dxf.SizeOrders != null)
            {
                fWriter.FindNextTool("font", false);
                DataBuffer.IncludeModule(fXls, fWriter, dxf.SizeOrders, true, dxf.CacheMRUList, fConvertIndexedColorsToRgb);
                fWriter.BothWays();
            }
            if (dxf.WorkWrite != null)
            {
                WriteNumFmt(dxf.WorkWrite);
            }
            // The fill is gated by GetBlogDate() rather than by a null check on its data.
            if (dxf.GetBlogDate())
            {
                fWriter.FindNextTool("fill", false);
                TXlsxFill.MergeTo2(fXls, fWriter, dxf.MvvmCross, true, dxf.JavaLegacy, fConvertIndexedColorsToRgb);
                fWriter.BothWays();
            }
            Put(dxf.JobField, dxf.LeftWidth);
            // The border is written only when both Widgets and CleanList are non-null. If either
            // one is missing, the whole border element is skipped.
            if (dxf.Widgets != null && dxf.CleanList != null)
            {
                fWriter.FindNextTool("border", false);
                DisposeHandler.GetTcpStats(fXls, fWriter, dxf.Widgets, dxf.CleanList, dxf.q2f994d82bf364ffdbd08fac64517e05b, true, fConvertIndexedColorsToRgb, fNamespaces.ReferenceRef);
                fWriter.BothWays();
            }
            Put(dxf.NoAccess, dxf.RelatedFinder);
            fWriter.TestCNoId(dxf.db2820587221749cea35bfdb485ad3155);
        }
        finally
        {
            fWriter.Distribution = oldDistribution;
        }

        fWriter.BothWays();
    }

        private void WriteTableStyles()
    {
        // The element is skipped only when there are no custom styles and both default style names
        // are null or empty. If a default name is set, tableStyles is still written, even with a
        // count of 0.
        if (Globals.fb71d9b9e41a44b248d510b1c378954b2.ga172e205f2a347aca70307a8cab3ecbb == 0  && String.IsNullOrEmpty(Globals.fb71d9b9e41a44b248d510b1c378954b2.jffb22b14bf10430fa51d564d96ffe3a6) && String.IsNullOrEmpty(Globals.fb71d9b9e41a44b248d510b1c378954b2.e766fdf8852d24a25bfa1ad293c03b669)) 
            return;

        fWriter.Test1747("tableStyles");
        fWriter.WhatIWantToDo("count", Globals.fb71d9b9e41a44b248d510b1c378954b2.ga172e205f2a347aca70307a8cab3ecbb);
        fWriter.LoadBindings("defaultTableStyle", Globals.fb71d9b9e41a44b248d510b1c378954b2.jffb22b14bf10430fa51d564d96ffe3a6);
        fWriter.LoadBindings("defaultPivotStyle", Globals.fb71d9b9e41a44b248d510b1c378954b2.e766fdf8852d24a25bfa1ad293c03b669);
        for (int i = 0; i < Globals.fb71d9b9e41a44b248d510b1c378954b2.ga172e205f2a347aca70307a8cab3ecbb; i++)
        {
            WriteTableStyle(Globals.fb71d9b9e41a44b248d510b1c378954b2[i]);
        }
        fWriter.BothWays();
    }

        /// <summary>
        /// Writes one tableStyle with its name, usage flags and count.
        /// </summary>
        private void WriteTableStyle(TCustomTableStyleData tableStyle)
    {
        fWriter.Test1747("tableStyle");
        fWriter.LoadBindings("name", tableStyle.Name);
        fWriter.RemoveByName("pivot", tableStyle.CanBeUsedAsPivotTable, true);
        fWriter.RemoveByName("table", tableStyle.CanBeUsedAsTable, true);
        fWriter.WhatIWantToDo("count", tableStyle.Count);
        if (tableStyle.Count > 0)
        {
            // The loop index is cast straight to TTableStyleType, so iteration i asks
            // TranslateFlag for the element of enum value i. Elements that come back null are
            // dropped by WriteTableStyleElement, so fewer children than OnEndClose() may be
            // written.
            for(int i = 0; i < tableStyle.OnEndClose(); i++)
            {
                WriteTableStyleElement(tableStyle.TranslateFlag((FlexCel.Core.TTableStyleType)i));
            }
        }

        fWriter.BothWays();
    }

        /// <summary>
        /// Writes the type name, size and dxfId of one table style element.
        /// </summary>
        private void WriteTableStyleElement(StatementList element)
    {
        // A null element writes nothing, so no unmatched Test1747/BothWays pair is left behind.
        if (element == null) return;
        fWriter.Test1747("tableStyleElement");
        fWriter.LoadBindings("type", GetTableStyleElementName(element.o1caf79f8fec64856bf364c352776d88f));
        fWriter.FormatList("size", element.yf4ee0e97f73e44d0a0546618f2c54625, 1);
        fWriter.WhatIWantToDo("dxfId", element.m7870121b9e2c4a25a51bf34e0a81d2e8);

        fWriter.BothWays();
    }

        /// <summary>
        /// Maps each of the 28 TTableStyleType values listed here to its camelCase element name,
        /// for example SecondRowStripe to "secondRowStripe".
        /// </summary>
        private string GetTableStyleElementName(FlexCel.Core.TTableStyleType styleType)
    {
        switch (styleType)
        {
            case FlexCel.Core.TTableStyleType.WholeTable:
                return "wholeTable";
            case FlexCel.Core.TTableStyleType.HeaderRow:
                return "headerRow";
            case FlexCel.Core.TTableStyleType.TotalRow:
                return "totalRow";
            case FlexCel.Core.TTableStyleType.FirstColumn:
                return "firstColumn";
            case FlexCel.Core.TTableStyleType.LastColumn:
                return "lastColumn";
            case FlexCel.Core.TTableStyleType.FirstRowStripe:
                return "firstRowStripe";
            case FlexCel.Core.TTableStyleType.SecondRowStripe:
                return "secondRowStripe";
            case FlexCel.Core.TTableStyleType.FirstColumnStripe:
                return "firstColumnStripe";
            case FlexCel.Core.TTableStyleType.SecondColumnStripe:
                return "secondColumnStripe";
            case FlexCel.Core.TTableStyleType.FirstHeaderCell:
                return "firstHeaderCell";
            case FlexCel.Core.TTableStyleType.LastHeaderCell:
                return "lastHeaderCell";
            case FlexCel.Core.TTableStyleType.FirstTotalCell:
                return "firstTotalCell";
            case FlexCel.Core.TTableStyleType.LastTotalCell:
                return "lastTotalCell";
            case FlexCel.Core.TTableStyleType.FirstSubtotalColumn:
                return "firstSubtotalColumn";
            case FlexCel.Core.TTableStyleType.SecondSubtotalColumn:
                return "secondSubtotalColumn";
            case FlexCel.Core.TTableStyleType.ThirdSubtotalColumn:
                return "thirdSubtotalColumn";
            case FlexCel.Core.TTableStyleType.FirstSubtotalRow:
                return "firstSubtotalRow";
            case FlexCel.Core.TTableStyleType.SecondSubtotalRow:
                return "secondSubtotalRow";
            case FlexCel.Core.TTableStyleType.ThirdSubtotalRow:
                return "thirdSubtotalRow";
            case FlexCel.Core.TTableStyleType.BlankRow:
                return "blankRow";
            case FlexCel.Core.TTableStyleType.FirstColumnSubheading:
                return "firstColumnSubheading";
            case FlexCel.Core.TTableStyleType.SecondColumnSubheading:
                return "secondColumnSubheading";
            case FlexCel.Core.TTableStyleType.ThirdColumnSubheading:
                return "thirdColumnSubheading";
            case FlexCel.Core.TTableStyleType.FirstRowSubheading:
                return "firstRowSubheading";
            case FlexCel.Core.TTableStyleType.SecondRowSubheading:
                return "secondRowSubheading";
            case FlexCel.Core.TTableStyleType.ThirdRowSubheading:
                return "thirdRowSubheading";
            case FlexCel.Core.TTableStyleType.PageFieldLabels:
                return "pageFieldLabels";
            case FlexCel.Core.TTableStyleType.PageFieldValues:
                return "pageFieldValues";
            // Any value not listed above reports an internal error through FlxMessages rather than
            // writing an unknown type name.
            default:
                FlxMessages.ThrowException(FlxErr.ErrInternal);
                return "";
        }
    }

        /// <summary>
        /// Indexed colors are written before the MRU colors, which is the order their calls take
        /// inside colors.
        /// </summary>
        private void WriteColors()
    {
        fWriter.Test1747("colors");
        WriteIndexedColors();
        WriteMruColors();

        fWriter.BothWays();
    }

        private void WriteIndexedColors()
    {
        // With no palette, or when DisableLogging() returns true, no indexedColors element is
        // written at all.
        if (Globals.PositionEvent == null) return;
        if (Globals.PositionEvent.DisableLogging()) return;
        fWriter.FindNextTool("indexedColors", false);
        // This loop writes AssertionInfo for indices 0 to 7.
        for (int i = 0; i < 8; i++) WriteRgbColor(Globals.PositionEvent.AssertionInfo(i));
        // This loop starts again at index 0, so with N equal to
        // TPaletteRecord.ccc63149c3ab84095b32dc8f34d1ce77e the element gets 8 + N rgbColor
        // entries, written in that call order.
        for (int i = 0; i < TPaletteRecord.ccc63149c3ab84095b32dc8f34d1ce77e; i++) WriteRgbColor(Globals.PositionEvent.AssertionInfo(i));

        fWriter.BothWays();
    }

        private void WriteRgbColor(FlexCel.Core.TUIColor color)
    {
        fWriter.FindNextTool("rgbColor", false);
        // ToArgb returns a signed int, and the uint cast keeps the same bits without a sign. For
        // example, opaque red is -65536 as an int and becomes 0xFFFF0000.
        fWriter.Whitespace2("rgb", (uint)color.ToArgb(), true);
        fWriter.BothWays();
    }

        /// <summary>
        /// Passes the stored MRU color data to TestCNoId unchanged.
        /// </summary>
        private void WriteMruColors()
    {
        fWriter.TestCNoId(Globals.tff86b1cdb8ed4db1a1c60494527ac454);
    }

        /// <summary>
        /// Passes the stored data held in Globals.j23e99ffd0ef74a61b4e41df1a22e92f8 to TestCNoId
        /// unchanged.
        /// </summary>
        private void WriteStylesFutureStorage()
    {
        fWriter.TestCNoId(Globals.j23e99ffd0ef74a61b4e41df1a22e92f8);
    }

        /// <summary>
        /// Writes every sheet in workbook order. Sheet numbers are 1-based (i + 1), and the shared
        /// counters start fresh only here, once per save.
        /// </summary>
        private void Expire()
    {
        bool[] isDateForm = GetIsDateFormat();
        int legacyDrawingIndex = 1;
        int dxf = 1;
        // Starts at its default value and is then advanced by ref across all sheets. For example,
        // if sheet 1 writes two control property parts, the first one on sheet 2 becomes
        // ctrlProp3.xml.
        TXlsxPartCounters partCounters = default(TXlsxPartCounters);
        for (int i = 0; i < fWorkbook.Sheets.u583d064429a74a0e99d53aa6d21d4912; i++)
        {
            // DrawingWriter.TestBsonNull is called before each sheet, and again before each
            // drawing-related write in WriteSheetParts.
            DrawingWriter.TestBsonNull();
            WriteSheet(fWorkbook.Sheets[i], i+1, ref legacyDrawingIndex, ref dxf, ref partCounters, isDateForm);
        }
    }

        /// <summary>
        /// Returns null unless StrictOpenXml is set, so any caller must accept a null array in the
        /// non-strict case.
        /// </summary>
        private bool[] GetIsDateFormat()
    {
        if (!fXls.StrictOpenXml) return null;

        // One flag per cell format, indexed by cell format position.
        bool[] isDateForm = new bool[Globals.CellFormats.h3afd4e0c73584368a0ef42f3ce351f21];

        for (int i = 0; i < isDateForm.Length; i++)
        {
            // The format string is looked up by the cell format's format id and tested with
            // HasDateOrTime. A format containing date or time codes gives true.
            string s = Globals.Formats.CreateComment(Globals.CellFormats[i].p2de9ba60a6ce4ff79022b368dda508c8);
            isDateForm[i] = TFlxNumberFormat.HasDateOrTime(s);
        }

        return isDateForm;
    }

        private void WriteSheet(TSheet sheet, int sheetNumber, ref int legacyDrawingIndex, ref int dxf, ref TXlsxPartCounters partCounters, bool[] isDateForm)
    {
        // Sheets of type Other produce no part, but their number is still used up. If sheet 2 is
        // skipped, sheet 3 is still written as number 3.
        if (sheet.ybd5d52be74d44e0a9df1657eb8501f85 == FlexCel.Core.TSheetType.Other) return;

        ComponentDTO sheetPart = fWriter.TryMoveToAnyOf(sheet.ybd5d52be74d44e0a9df1657eb8501f85, sheet.z992c6785a2d640728cdcba19920aa799);

        fWriter.ExistsAsync(sheetPart.KnownTypeTable, sheetPart.OneMillis);
        // The relationship id is the prefix field followed by the sheet number, formatted with the
        // invariant culture so the digits do not depend on the current culture.
        fWriter.GdkColorAlpha(TXlsxNamespaces.Group.ToString(), TOpenXmlWriter.GetAssembly(TXlsxNamespaces.Group.ToString(), sheetPart.KnownTypeTable), FlexCel.Core.Person.UriRouter, sheetPart.NoWatiN, ce703cbfe92734a978c045a7c10943471 + sheetNumber.ToString(CultureInfo.InvariantCulture));

        CommentAuthorList sheetData = sheet.PARAMS.FindOneById();
        // Starts empty and can only be filled by WriteWorksheet, since WriteSheetParts later reads
        // it to decide whether control parts are written.
        List<TypeRankPair> controls = new List<TypeRankPair>();
        // Macro sheets open their root element with the "xm" prefix and declare the default and
        // "r" namespaces explicitly. All other sheet types use UnboundType.
        if (sheet.ybd5d52be74d44e0a9df1657eb8501f85 == FlexCel.Core.TSheetType.Macro)
        {
            fWriter.AsDirectInsert(sheetPart.ElementStart, "xm", "http://schemas.microsoft.com/office/excel/2006/main");
            fWriter.CreateProperty("xmlns", null, null, fNamespaces.TestModelJson);
            fWriter.CreateProperty("xmlns", "r", null, fNamespaces.ObjectDef);
        }
        else fWriter.UnboundType(sheetPart.ElementStart, true);

        WriteWorksheet(sheet, sheetNumber, sheetData, controls, isDateForm, ref dxf, ref partCounters);
        // GetLocals is called after the worksheet body and before any related part is started. The
        // same call follows each formControlPr body in WriteControls.
        fWriter.GetLocals();

        WriteSheetParts(sheet, sheetNumber, ref legacyDrawingIndex, sheetPart, sheetData, ref partCounters, controls);
    }

        /// <summary>
        /// Each related part is written only when its source data is present or non-empty. The ref
        /// counters and legacyDrawingIndex carry numbering on to the next sheet.
        /// </summary>
        private void WriteSheetParts(TSheet sheet, int sheetNumber, ref int legacyDrawingIndex, ComponentDTO sheetPart, CommentAuthorList sheetData, ref TXlsxPartCounters partCounters, List<TypeRankPair> controls)
    {
        if (sheet.RouteTries.InXmlCloseTag != null)
        {
            // The name comes from the sheet number, so sheet 3 gets
            // /xl/printerSettings/printerSettings3.bin.
            string printerSettings = GetPrinterSettingsPartName(sheetNumber);
            fWriter.UnRead(printerSettings, "application/vnd.openxmlformats-officedocument.spreadsheetml.printerSettings", tb3d6a15c215f43b59d5de7c54bba68b2(sheet.RouteTries.InXmlCloseTag), 2);
            fWriter.FindFnFor(sheetPart.KnownTypeTable, printerSettings, FlexCel.Core.Person.UriRouter, fNamespaces.EdgeStatus);
        }

        if (vfd93903b62184dae8d22c05e1b8a4d7c(sheet.ybd5d52be74d44e0a9df1657eb8501f85, sheet.NonceLock, sheetData.fca6077b1ed054beea4e05ce0132cc180 > 0))
        {
            DrawingWriter.TestBsonNull();
            DrawingWriter.ParseValue(sheet, sheetNumber, sheetPart.KnownTypeTable);
        }

        // The legacy drawing writes below are skipped entirely in strict mode. Both calls advance
        // the same legacyDrawingIndex.
        if (!fXls.StrictOpenXml)
        {
            // The first call passes false and runs when sheetData's count is above 0 or the
            // NonceLock flag is set. The second passes true and runs when EventUpdated has
            // entries.
            if (sheetData.fca6077b1ed054beea4e05ce0132cc180 > 0 || sheet.NonceLock.c65b93a7b2377435da98802b085d2699e)
            {
                DrawingWriter.TestBsonNull();
                eb32ae3b08772461186a97fc218e812ce(false, sheet, ref legacyDrawingIndex, sheetPart);
            }

            if (sheet.EventUpdated != null && sheet.EventUpdated.j8fda0775edc94a2f8ba1fedaaec908b8 > 0)
            {
                DrawingWriter.TestBsonNull();
                eb32ae3b08772461186a97fc218e812ce(true, sheet, ref legacyDrawingIndex, sheetPart);
            }
        }

        if (controls.Count > 0)
        {
            WriteControls(sheet, sheetPart, controls, ref partCounters.h4c2b36b8fbfd4213a8438be8f720f635);
        }

        if (sheet.InvalidRequest.v7f59a32aae4446cd9b1ba96dfa25bac2 > 0)
        {
            // This counter is also passed to WriteQueryTables further down, so whatever one
            // advances, the other continues from.
            q89421158298f41a9a646584265c1fd91(sheet, sheet.InvalidRequest, sheetPart, ref partCounters.mfca2ad6c641946689551c40931a60414, ref partCounters.me4aba6d4fe1c4565beef2b78ca9ffd52);
        }

        if (sheet.d6d10ea9b03604cda975ed62e5834922b.Count > 0)
        {
            // Both lists go to the same method with the same counter, so numbering runs on from
            // the first list into the second.
            l3ecc20250e2e4f27b2c78aadc04e5fdc(sheet.d6d10ea9b03604cda975ed62e5834922b, sheetPart, ref partCounters.if5bc49418340401e94a2a54193bc9035);
        }

        if (sheet.qb43d4b32581d4c049af3d75133686458.Count > 0)
        {
            l3ecc20250e2e4f27b2c78aadc04e5fdc(sheet.qb43d4b32581d4c049af3d75133686458, sheetPart, ref partCounters.if5bc49418340401e94a2a54193bc9035);
        }

        if (sheet.z83990a1715d1491fbdb1fea988b77e1c.Count > 0)
        {
            ga17b6c466e954023806ac6da14e953b9(sheet, sheetPart, ref partCounters.ac3a66210b3904407a312991e7f9bdc65);
        }

        if (sheet.IgnoreFinal.tf6eb837301054af29111e7e53b4782a6.Count > 0)
        {
            WritePivotTables(sheet, sheetPart, ref partCounters.vb591de4030c24b82aba5230332a5c188);
        }

        if (sheet.z0de07fca5b604059b8ce8d0f9a4a6722.r25381ebea0594fa3a4d004c0a372f6bf > 0)
        {
            WriteQueryTables(sheet, sheetNumber, sheetPart, ref partCounters.me4aba6d4fe1c4565beef2b78ca9ffd52);
        }

        // Uses the same count from sheetData that gates the drawing and legacy drawing calls
        // above.
        if (sheetData.fca6077b1ed054beea4e05ce0132cc180 > 0)
        {
            u233ec159b2314120b7fbbebf312a4a2b(sheet, sheetNumber, sheetPart, sheetData);
        }

        if (sheet.vd50b16e54ca54c298aef6d2b9a1534f9.e16be672c69b047ad88de61806cd11540 > 0)
        {
            WriteSingleXmlCells(sheet, sheetPart, ref partCounters.h5b3abd18176142939658582fefccc879);
        }
    }
        private static string GetPrinterSettingsPartName(int index)
    {
        return "/xl/printerSettings/printerSettings" + index.ToString(CultureInfo.InvariantCulture) + ".bin";
    }

        /// <summary>
        /// Each control is either written as a new ctrlProp part or handed to PushWrapped,
        /// depending on whether db73be2871b2647aa8d95771bd668ea03 is null.
        /// </summary>
        private void WriteControls(TSheet sheet, ComponentDTO sheetPart, List<TypeRankPair> controls, ref int ctrlPropIndex)
    {
        foreach (TypeRankPair trp in controls)
        {
            if (trp.db73be2871b2647aa8d95771bd668ea03 == null)
            {
                // Controls with a null db73be2871b2647aa8d95771bd668ea03 and a false flag write
                // nothing and do not advance the counter.
                if (trp.a36331487a78d41c99beb5fc7d16264e7.h11db943a301d46049602e45d99d4da60)
                {
                    // The counter is advanced before the name is built, so a counter that starts
                    // at 0 gives ctrlProp1.xml for the first part.
                    ctrlPropIndex++;
                    string ctrlPr = GetCtrlPropPartName(ctrlPropIndex);
                    if (string.IsNullOrEmpty(ctrlPr)) FlxMessages.ThrowException(FlxErr.ErrInternal);
                    fWriter.ExistsAsync(ctrlPr, "application/vnd.ms-excel.controlproperties+xml");
                    fWriter.GdkColorAlpha(sheetPart.KnownTypeTable, ctrlPr, FlexCel.Core.Person.UriRouter, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/ctrlProp", "\0\u0003" + ctrlPr);
                    fWriter.AsDirectInsert("formControlPr", "", "http://schemas.microsoft.com/office/spreadsheetml/2009/9/main");
                    rc9d71ab1f0074f909af4d6d8c862a713(sheet, trp.a36331487a78d41c99beb5fc7d16264e7);
                    fWriter.GetLocals();
                }
            }
            else
            {
                // A control that already has a value in db73be2871b2647aa8d95771bd668ea03 is
                // passed with the sheet part name, and no new ctrlProp part or counter step is
                // used.
                fWriter.PushWrapped(sheetPart.KnownTypeTable, trp.db73be2871b2647aa8d95771bd668ea03, true);
            }
        }
    }

            /// <summary>
            /// Builds the part name from the counter, so index 4 gives
            /// "/xl/ctrlProps/ctrlProp4.xml".
            /// </summary>
            private static string GetCtrlPropPartName(int index)
    {
        return "/xl/ctrlProps/ctrlProp" + index.ToString(CultureInfo.InvariantCulture) + ".xml";
    }
        #endregion
    #endregion
}
