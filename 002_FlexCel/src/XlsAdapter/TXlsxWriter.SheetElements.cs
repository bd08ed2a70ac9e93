using System;
using FlexCel.Core;

#pragma warning disable 0219

#if (MONOCROSS)
using FlxString = System.String;
using FlxChar = System.Char;
#else
using FlxString = System.Text.StringBuilder;
using FlxChar = System.Text.StringBuilder;
#endif

namespace FlexCel.XlsAdapter
{
    partial class TXlsxWriter
    {
        private void WriteSelection(TPaneSelectionList selection, TPanePosition pane, AdalConfig config)
        {
            if (selection == null) return;


            TXlsCellRange[] ranges = selection.RemoveKey(pane);

            if (ranges == null) return;

            fWriter.Test1747("selection");


            string paneName = GetPaneName(pane);
            if (paneName != "topLeft")
            {
                fWriter.LoadBindings("pane", paneName);
            }
            fWriter.CheckBadFlags("activeCell", selection.HandleMaximize(pane));
            fWriter.FormatList("activeCellId", selection.GetEvents(pane), 0);
            fWriter.GetSpans6("sqref", ranges, false);



            fWriter.BothWays();
        }

        private void WriteStoredXml(TSheetWindowView record)
        {

            fWriter.TestCNoId(record.ef91771ee78954dfc9619d4e4614ead7b);
        }

        private void WriteSheetFormat(TSheet sheet)
        {
            fWriter.Test1747("sheetFormatPr");

            int defaultColWidth = sheet.LocalId.kcef4ab8ac3204998808c4b4b1d294927;
            if (defaultColWidth < 0) defaultColWidth = 0;
            if (defaultColWidth > 65535) defaultColWidth = 65535;

            fWriter.FindKey("defaultColWidth", (double)defaultColWidth / 256d);


            double defaultRowHeight = sheet.k420c358e9685490bbd7ca81de9587f01;
            if (defaultRowHeight < 0) defaultRowHeight = 0;
            if (defaultRowHeight > FlxConsts.MaxRowHeight) defaultRowHeight = FlxConsts.MaxRowHeight;

            fWriter.FindKey("defaultRowHeight", defaultRowHeight / 20d);
            sheet.NotOfType();
            if (sheet.DefaultUser.Trials.b1ae75feaf87b413b8fdea3d5693bc260 > 0) fWriter.WhatIWantToDo("outlineLevelRow", sheet.DefaultUser.Trials.b1ae75feaf87b413b8fdea3d5693bc260 - 1);
            if (sheet.DefaultUser.Trials.ka0a671d0ea424553b8acc0cd2c3371d4 > 0) fWriter.WhatIWantToDo("outlineLevelCol", sheet.DefaultUser.Trials.ka0a671d0ea424553b8acc0cd2c3371d4 - 1);
            int rowFlags = sheet.DefaultUser.Owner.ie56bc02883d74aafb5824d02569401a5;

            fWriter.RemoveByName("customHeight", (rowFlags & 1) != 0, false);
            fWriter.RemoveByName("zeroHeight", (rowFlags & (1 << 1)) != 0, false);
            fWriter.RemoveByName("thickTop", (rowFlags & (1 << 2)) != 0, false);
            fWriter.RemoveByName("thickBottom", (rowFlags & (1 << 3)) != 0, false);



            fWriter.BothWays();
        }

        private void WriteColumns(TSheet sheet)
        {
            fWriter.Test1747("cols");

            int defaultWidth = sheet.LocalId.kcef4ab8ac3204998808c4b4b1d294927;

            for (int i = 0; i < sheet.LocalId.m50db26dc5d8a4a94bba9adf8a383b504; i = checked(i + 1))
            {
                MyAsyncTarget column = sheet.LocalId.GetArgs(i);
                checked
                {
                    WriteColumn(defaultWidth, column, column.CommonShPaths + 1, column.HeaderLength + 1);
                }
            }

            fWriter.BothWays();
        }

        private void WriteColumn(int defaultWidth, MyAsyncTarget column, int firstColumn, int lastColumn)
        {

            if (lastColumn > 16384) lastColumn = 16384;
            if (lastColumn < firstColumn) return;

            fWriter.Test1747("col");
            fWriter.WhatIWantToDo("min", firstColumn);
            fWriter.WhatIWantToDo("max", lastColumn);
            int options = column.a0f24dc898ff34fadb80f885008deb0fe;
            if (column.RequireColumns())
            {
                fWriter.FindKey("width", Math.Min(255d, defaultWidth / 256d));
            }
            else
            {
                fWriter.FindKey("width", Math.Min(255d, column.k85ce6ef1857a4cc1bceac990a6042398 / 256d));
            }

            if (column.CredentialBlob != 0)
            {
                fWriter.WhatIWantToDo("style", column.CredentialBlob);
            }
            fWriter.RemoveByName("hidden", (options & 1) != 0, false);
            fWriter.RemoveByName("bestFit", (options & (1 << 2)) != 0, false);
            fWriter.RemoveByName("customWidth", (options & (1 << 1)) != 0, false);
            fWriter.RemoveByName("phonetic", (options & (1 << 3)) != 0, false);
            if (column.OnExpanding() > 0)
            {
                fWriter.WhatIWantToDo("outlineLevel", column.OnExpanding());
            }
            fWriter.RemoveByName("collapsed", (options & (1 << 12)) != 0, false);
            fWriter.BothWays();
        }

        private void WriteSheetData(TSheet sheet, bool[] cellFlags)
        {
            fWriter.FindNextTool("sheetData", false);

            bool writeOption = fWorkbook.Globals.MarshalAs;

            for (int i = 0; i < sheet.FindContact.oc35139c6e941408bae3911419038ee0c; i = checked(i + 1))
            {
                ViewModel4.LookupMethod(fWriter, sheet, sheet.FindContact, i, writeOption, cellFlags, fConvertIndexedColorsToRgb);
            }

            fWriter.BothWays();
        }

        private void WriteSheetCalcProperties(TSheet sheet)
        {
            fWriter.Test1747("sheetCalcPr");
            fWriter.BothWays();
        }

        private void WriteSheetProtection(TSheet sheet)
        {
            TSheetProtectionOptions options = sheet.GetMsgTypeId();
            if (!options.Contents) return;

            fWriter.Test1747("sheetProtection");
            if (sheet.AllToDoItems.AlreadyUsed != null)
            {
                if (sheet.AllToDoItems.AlreadyUsed.r91cab4ee4e1f4e8eaab8f0aaa493a74d)
                {
                    fWriter.ComputeAlign("password", sheet.AllToDoItems.AlreadyUsed.GetIndentLevel(), 0);
                }
                else if (sheet.AllToDoItems.AlreadyUsed.uaaf6cf1e219448c184219e7b89a601f4)
                {
                    fWriter.LoadBindings("algorithmName", sheet.AllToDoItems.AlreadyUsed.Signaler);
                    fWriter.LoadBindings("hashValue", sheet.AllToDoItems.AlreadyUsed.InsertUtilRaw);
                    fWriter.LoadBindings("saltValue", sheet.AllToDoItems.AlreadyUsed.IndexDir);
                    fWriter.WhatIWantToDo("spinCount", sheet.AllToDoItems.AlreadyUsed.ReparsePoint);
                }
            }

            fWriter.RemoveByName("sheet", options.Contents);
            fWriter.RemoveByName("objects", options.Objects);
            fWriter.RemoveByName("scenarios", options.Scenarios);
            fWriter.RemoveByName("formatCells", !options.CellFormatting, true);
            fWriter.RemoveByName("formatColumns", !options.ColumnFormatting, true);
            fWriter.RemoveByName("formatRows", !options.RowFormatting, true);
            fWriter.RemoveByName("insertColumns", !options.InsertColumns, true);
            fWriter.RemoveByName("insertRows", !options.InsertRows, true);
            fWriter.RemoveByName("insertHyperlinks", !options.InsertHyperlinks, true);
            fWriter.RemoveByName("deleteColumns", !options.DeleteColumns, true);
            fWriter.RemoveByName("deleteRows", !options.DeleteRows, true);
            fWriter.RemoveByName("selectLockedCells", !options.SelectLockedCells);
            fWriter.RemoveByName("sort", !options.SortCellRange, true);
            fWriter.RemoveByName("autoFilter", !options.EditAutoFilters, true);
            fWriter.RemoveByName("pivotTables", !options.EditPivotTables, true);
            fWriter.RemoveByName("selectUnlockedCells", !options.SelectUnlockedCells);
            fWriter.BothWays();
        }

        private void WriteProtectedRanges(TSheet sheet)
        {
            if (sheet.AllToDoItems.MaxFileAge.ae5403e1b681f40cfad89c4849d6c1188 == 0) return;

            fWriter.Test1747("protectedRanges");
            for (int i = 0; i < sheet.AllToDoItems.MaxFileAge.ae5403e1b681f40cfad89c4849d6c1188; i = checked(i + 1))
            {
                WriteProtectedRange(sheet.AllToDoItems.MaxFileAge[i]);
            }
            fWriter.BothWays();
        }

        private void WriteProtectedRange(TProtectedRange range)
        {

            fWriter.Test1747("protectedRange");
            fWriter.GetSpans6("sqref", range.Ranges);

            fWriter.LoadBindings("name", range.Name);
            fWriter.XMLBody("password", range.PasswordHash, true);
            fWriter.XMLBody("securityDescriptor", range.SecurityDescriptorXLSX, true);
            fWriter.BothWays();
        }

        private void WriteScenarios(TSheet sheet)
        {
            fWriter.Test1747("scenarios");
            fWriter.BothWays();
        }

        private void WriteAutoFilter(TSheet sheet, int sheetIndex)
        {
            TXlsCellRange range = sheet.FindValueIndex(fXls, checked(sheetIndex - 1));

            if (range == null ||
                range.Top < 0 || range.Bottom > FlxConsts.Max_Rows || range.Left < 0 || range.Right > FlxConsts.Max_Columns || range.Top > range.Bottom || range.Left > range.Right) return;


            fWriter.Test1747("autoFilter");
            fWriter.NotifyPaused("ref", range);

            WriteFilterColumn();
            WriteFilterSortState();
            WriteFilterExtension(sheet.Cres3.StaticEvents);

            fWriter.BothWays();
        }

        private void WriteFilterColumn()
        {
            fWriter.Test1747("filterColumn");
            fWriter.BothWays();
        }

        private void WriteFilterSortState()
        {
            fWriter.Test1747("sortState");
            fWriter.BothWays();
        }

        private void WriteFilterExtension(InputTypeModel extension)
        {

            if (extension == null) return;
            fWriter.TestCNoId(extension.p64f075aabb4b4622bd47555c25040458);
        }

        private void WriteSortState(TSheet sheet)
        {
            fWriter.Test1747("sortState");
            fWriter.BothWays();
        }

        private void WriteDataConsolidate(TSheet sheet)
        {
            fWriter.Test1747("dataConsolidate");
            fWriter.BothWays();
        }

        private void WriteCustomSheetViews(TSheet sheet)
        {
            fWriter.Test1747("customSheetViews");
            fWriter.BothWays();
        }

        private void WriteMergedCells(TSheet sheet)
        {
            if (sheet.Executed.OnLogMessage()) return;

            fWriter.Test1747("mergeCells");
            int count = sheet.Executed.AppendRecordTo();
            for (int i = 0; i < count; i = checked(i + 1))
            {
                TXlsCellRange range = sheet.Executed.HiWord(i);
                if (range == null) continue;

                fWriter.Test1747("mergeCell");
                fWriter.NotifyPaused("ref", range, true);
                fWriter.BothWays();
            }
            fWriter.BothWays();
        }

        private void WritePhoneticProperties(TSheet sheet)
        {
            fWriter.Test1747("phoneticPr");
            fWriter.BothWays();
        }

        private void WriteConditionalFormats(TSheet sheet, TConditionalFormatList formats, bool extended)
        {

            for (int i = 0; i < formats.h3e7b7e731a0d429cbe63171117d32988; i = checked(i + 1))
            {
                if (formats.ReadInt64(i, extended))
                {
                    WriteConditionalFormat(sheet, formats[i], extended);
                }
            }
        }

        private void WriteConditionalFormat(TSheet sheet, TCondFmt format, bool extended)
        {
            bool isPivot = format.c7128870b72e3471a92e67c2cf4a32e4a;

            TXlsCellRange[] ranges = format.xcccdd6325a96400bb1314c5014c693b3.TraceWindow(false);

            fWriter.Test1747("conditionalFormatting");
            if (extended)
            {
                fWriter.CreateProperty("xmlns", "xm", null, "http://schemas.microsoft.com/office/excel/2006/main");
            }
            fWriter.RemoveByName("pivot", isPivot);

            if (!extended)
            {
                fWriter.GetSpans6("sqref", ranges);
            }

            if (format.f782ef720e30741a281a1d5a90609cd59 != null)
            {
                for (int i = 0; i < format.f782ef720e30741a281a1d5a90609cd59.Length; i = checked(i + 1))
                {
                    TCondFmtRule rule = format.f782ef720e30741a281a1d5a90609cd59[i];
                    WriteConditionalFormatRule(sheet, ranges, rule, extended);
                }
            }

            if (extended)
            {
                fWriter.SetSave("sqref", TOpenXmlWriter.AddImage(ranges), false, "xm", "http://schemas.microsoft.com/office/excel/2006/main");
            }
            fWriter.BothWays();
        }

        private void WriteConditionalFormatRule(TSheet sheet, TXlsCellRange[] ranges, TCondFmtRule rule, bool extended)
        {
            if (!rule.ReadNewLines(extended)) return;

            fWriter.Test1747("cfRule");
            fWriter.LoadBindings("type", GetConditionalFormatKindName(rule.Kind));
            if (!extended && rule.FormatIndex >= 0)
            {
                fWriter.WhatIWantToDo("dxfId", rule.FormatIndex);
            }
            if (!extended || !rule.ReadNewLines(false))
            {
                fWriter.WhatIWantToDo("priority", rule.Priority);
            }
            if (!rule.GetIndexOf())
            {
                fWriter.RemoveByName("stopIfTrue", rule.StopIfTrue);
            }
            if (extended && rule.Kind != TConditionalFormatKind.DataBar)
            {
                fWriter.LoadBindings("id", NewGuidString());
            }

            switch (rule.Kind)
            {
                case TConditionalFormatKind.Expression:
                    WriteExpressionRule(sheet, rule, ranges, extended);
                    break;
                case TConditionalFormatKind.CellIs:
                    WriteCellIsRule(sheet, rule, ranges, extended);
                    break;
                case TConditionalFormatKind.ColorScale:
                    WriteColorScale(sheet, rule, ranges, extended);
                    break;
                case TConditionalFormatKind.DataBar:
                    WriteDataBarRule(sheet, rule, ranges, extended);
                    break;
                case TConditionalFormatKind.IconSet:
                    WriteIconSetRule(sheet, rule, ranges, extended);
                    break;
                case TConditionalFormatKind.TopN:
                    WriteTop10Attributes(rule);
                    break;
                case TConditionalFormatKind.ContainsText:
                    WriteContainsText(extended, rule, sheet.FindContact, ranges);
                    break;
                case TConditionalFormatKind.NotContainsText:
                    WriteNotContainsText(extended, rule, sheet.FindContact, ranges);
                    break;
                case TConditionalFormatKind.BeginsWith:
                    WriteBeginsWith(extended, rule, sheet.FindContact, ranges);
                    break;
                case TConditionalFormatKind.EndsWith:
                    WriteEndsWith(extended, rule, sheet.FindContact, ranges);
                    break;
                case TConditionalFormatKind.ContainsBlanks:
                    WriteBlanksFormula(rule, ranges, true);
                    break;
                case TConditionalFormatKind.NotContainsBlanks:
                    WriteBlanksFormula(rule, ranges, false);
                    break;
                case TConditionalFormatKind.ContainsErrors:
                    WriteErrorsFormula(rule, ranges, true);
                    break;
                case TConditionalFormatKind.NotContainsErrors:
                    WriteErrorsFormula(rule, ranges, false);
                    break;
                case TConditionalFormatKind.TimePeriod:
                    WriteTimePeriod(rule, ranges);
                    break;
                case TConditionalFormatKind.AboveAverage:
                    WriteAboveAverageAttributes(rule);
                    break;
            }

            // A rule also written in the classic part (a data bar) has its dxf there, from the workbook's list.
            if (extended && rule.FormatIndex >= 0 && !rule.ReadNewLines(false))
            {
                WriteDxf(sheet.OpenId11.bbd9ee7515c1646ecb777d518a9f9a49a[rule.FormatIndex]);
            }

            fWriter.BothWays();
        }

        private void WriteExpressionRule(TSheet sheet, TCondFmtRule rule, TXlsCellRange[] ranges, bool extended)
        {
            WriteFirstFormula(sheet, rule, ranges, extended);
        }

    }
}
