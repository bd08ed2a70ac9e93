/*
 * Writes the conditional-format rule parts for text, blank, error, time-period, top-10 and
 * above-average rules, plus the sheet's data validations, hyperlinks and print options, all
 * through the shared fWriter of the partial TXlsxWriter class. The four text rules share
 * WriteTextRule, which fills a format string with {0} as the rule's text expression and {1} as a
 * cell reference. Extension output uses "f" and "sqref" elements with the "xm" prefix in the excel
 * 2006 main namespace, where the standard form uses "formula" elements and an "sqref" attribute.
 * Each Test1747 or FindNextTool call here is closed by a later BothWays call in the same method,
 * and the code keeps these pairs balanced. Small switch helpers map enum values to attribute
 * strings, sending unknown values to null or an empty string.
 */
using FlexCel.Core;
using System;

namespace FlexCel.XlsAdapter
{
    internal partial class TXlsxWriter
    {

        /// <summary>
        /// Passes the rule's percent and bottom flags and its rank to the writer under "percent",
        /// "bottom" and "rank"; the rule itself is only read.
        /// </summary>
        private void WriteTop10Attributes(TCondFmtRule rule)
        {
            fWriter.RemoveByName("percent", rule.IsPercent, false);
            fWriter.RemoveByName("bottom", rule.IsBottom, false);
            fWriter.WhatIWantToDo("rank", rule.Rank);
        }

        /// <summary>
        /// Builds one text rule: the operator name, a "text" value in the standard form, then the
        /// formula from formulaFormat. The reference cell comes from GetTopCell with relative set
        /// to false, unlike the blank, error and time-period formulas, which pass true.
        /// </summary>
        private void WriteTextRule(bool isExtension, TCondFmtRule rule, ISharedFormulaSource ruleData, string operatorName, string formulaFormat, TXlsCellRange[] ranges)
        {
            TCellAddress refCell = GetTopCell(ranges, false);
            // {1} is filled from this shifted cell, not from refCell: a top cell at Row 2, Col 3
            // gives a reference built from Row 3, Col 4.
            TCellAddress nextCell = new TCellAddress(refCell.Row + 1, refCell.Col + 1);
            string item = rule.TestToBson(ruleData, refCell.Row, refCell.Col, true);
            // A null or empty expression becomes two double-quote characters, so the formula still
            // gets a string argument; WriteContainsText then gives NOT(ISERROR(SEARCH("",R))) for
            // reference R.
            if (string.IsNullOrEmpty(item))
            {
                item = "\"\"";
            }
            fWriter.LoadBindings("operator", operatorName);
            if (!isExtension)
            {
                // The text attribute is written with a value only when the rule holds exactly one
                // item whose kind is TParsedTokenKind.StringConst. In every other case an empty text
                // attribute is written, so the standard form always carries the attribute.
                if (rule.Formula1 != null && rule.Formula1.Count == 1 && (rule.Formula1.FillFromStatic(0).TokenKind == FlexCel.Core.TParsedTokenKind.StringConst))
                {
                    string expression = (rule.Formula1.FillFromStatic(0) as TStringConstToken).AnalyzeCtor();
                    fWriter.XMLBody("text", expression, false);
                }
                else
                {
                    fWriter.XMLBody("text", "", false);
                }
            }
            // Extension output writes an "f" element with the "xm" prefix in the excel 2006 main
            // namespace; the standard form writes "formula" with no prefix or namespace.
            string bodyTag = isExtension ? "f" : "formula";
            string bodyPrefix = isExtension ? "xm" : null;
            string bodyNamespace = isExtension ? "http://schemas.microsoft.com/office/excel/2006/main" : null;
            fWriter.SetSave(bodyTag, string.Format(formulaFormat, item, nextCell.CellRef), true, bodyPrefix, bodyNamespace);
            // Extension output writes a second "f" element holding just the expression, after the
            // full formula.
            if (isExtension)
            {
                fWriter.SetSave(bodyTag, item, true, bodyPrefix, bodyNamespace);
            }
        }

        /// <summary>
        /// With expression "x" and reference R this writes NOT(ISERROR(SEARCH("x",R))), with
        /// operator name "containsText".
        /// </summary>
        private void WriteContainsText(bool isExtension, TCondFmtRule rule, ISharedFormulaSource ruleData, TXlsCellRange[] ranges)
        {
            WriteTextRule(isExtension, rule, ruleData, "containsText", "NOT(ISERROR(SEARCH({0},{1})))", ranges);
        }

        /// <summary>
        /// Same as WriteContainsText without the NOT, so the formula is true when SEARCH fails to
        /// find the text.
        /// </summary>
        private void WriteNotContainsText(bool isExtension, TCondFmtRule rule, ISharedFormulaSource ruleData, TXlsCellRange[] ranges)
        {
            WriteTextRule(isExtension, rule, ruleData, "notContains", "ISERROR(SEARCH({0},{1}))", ranges);
        }

        /// <summary>
        /// {0} appears twice: with "ab" and reference R the formula is LEFT(R,LEN("ab"))="ab".
        /// </summary>
        private void WriteBeginsWith(bool isExtension, TCondFmtRule rule, ISharedFormulaSource ruleData, TXlsCellRange[] ranges)
        {
            WriteTextRule(isExtension, rule, ruleData, "beginsWith", "LEFT({1},LEN({0}))={0}", ranges);
        }

        /// <summary>
        /// Mirrors WriteBeginsWith with RIGHT, so "ab" and R give RIGHT(R,LEN("ab"))="ab".
        /// </summary>
        private void WriteEndsWith(bool isExtension, TCondFmtRule rule, ISharedFormulaSource ruleData, TXlsCellRange[] ranges)
        {
            WriteTextRule(isExtension, rule, ruleData, "endsWith", "RIGHT({1},LEN({0}))={0}", ranges);
        }

        /// <summary>
        /// The blanks flag picks the comparison: true gives LEN(TRIM(R))=0, false gives
        /// LEN(TRIM(R))&gt;0, so a cell holding only spaces counts as blank.
        /// </summary>
        private void WriteBlanksFormula(TCondFmtRule rule, TXlsCellRange[] ranges, bool blanks)
        {
            string op = blanks ? "=" : ">";
            fWriter.SetSave("formula", "LEN(TRIM(" + GetTopCell(ranges, true).CellRef + "))" + op + "0", true, null, null);
        }

        /// <summary>
        /// The errors flag decides whether ISERROR(R) is written as is (true) or wrapped as
        /// NOT(ISERROR(R)) (false).
        /// </summary>
        private void WriteErrorsFormula(TCondFmtRule rule, TXlsCellRange[] ranges, bool errors)
        {
            string start = errors ? "" : "NOT(";
            string end = errors ? "" : ")";
            fWriter.SetSave("formula", start + "ISERROR(" + GetTopCell(ranges, true).CellRef + ")" + end, true, null, null);
        }

        /// <summary>
        /// Maps rule.TimePeriod to a period name and a formula on the top cell R. FLOOR(R,1) and
        /// ROUNDDOWN(R,0) drop the fractional time part of the date serial, so only the day is
        /// compared. Any other period value is passed to XlsMessages.ThrowException before the
        /// attribute and formula calls.
        /// </summary>
        private void WriteTimePeriod(TCondFmtRule rule, TXlsCellRange[] ranges)
        {
            string formulaType = "";
            string formula = "";

            string refAddress = GetTopCell(ranges, true).CellRef;

            switch (rule.TimePeriod)
            {
                case TTimePeriod.Today: formulaType = "today"; formula = "FLOOR(" + refAddress + ",1)=TODAY()"; break;
                case TTimePeriod.Yesterday: formulaType = "yesterday"; formula = "FLOOR(" + refAddress + ",1)=TODAY()-1"; break;
                case TTimePeriod.Tomorrow: formulaType = "tomorrow"; formula = "FLOOR(" + refAddress + ",1)=TODAY()+1"; break;
                // Both conditions hold for today and the six days before it; a date seven days
                // back gives 7<=6 and fails.
                case TTimePeriod.Last7Days: formulaType = "last7Days"; formula = "AND(TODAY()-FLOOR(" + refAddress + ",1)<=6,FLOOR(" + refAddress + ",1)<=TODAY())"; break;
                case TTimePeriod.ThisMonth: formulaType = "thisMonth"; formula = "AND(MONTH(" + refAddress + ")=MONTH(TODAY()),YEAR(" + refAddress + ")=YEAR(TODAY()))"; break;
                case TTimePeriod.LastMonth: formulaType = "lastMonth"; formula = "AND(MONTH(" + refAddress + ")=MONTH(EDATE(TODAY(),0-1)),YEAR(" + refAddress + ")=YEAR(EDATE(TODAY(),0-1)))"; break;
                case TTimePeriod.NextMonth: formulaType = "nextMonth"; formula = "AND(MONTH(" + refAddress + ")=MONTH(EDATE(TODAY(),0+1)),YEAR(" + refAddress + ")=YEAR(EDATE(TODAY(),0+1)))"; break;
                // With WEEKDAY(TODAY()) equal to 4, a day passes when it is at most 3 days before
                // or 3 days after today.
                case TTimePeriod.ThisWeek: formulaType = "thisWeek"; formula = "AND(TODAY()-ROUNDDOWN(" + refAddress + ",0)<=WEEKDAY(TODAY())-1,ROUNDDOWN(" + refAddress + ",0)-TODAY()<=7-WEEKDAY(TODAY()))"; break;
                // With WEEKDAY(TODAY()) equal to 4, a day passes when it is 4 to 10 days before
                // today, the upper bound of 11 being excluded.
                case TTimePeriod.LastWeek: formulaType = "lastWeek"; formula = "AND(TODAY()-ROUNDDOWN(" + refAddress + ",0)>=(WEEKDAY(TODAY())),TODAY()-ROUNDDOWN(" + refAddress + ",0)<(WEEKDAY(TODAY())+7))"; break;
                // With WEEKDAY(TODAY()) equal to 4, a day passes when it is more than 3 and fewer
                // than 11 days after today, that is 4 to 10 days ahead.
                case TTimePeriod.NextWeek: formulaType = "nextWeek"; formula = "AND(ROUNDDOWN(" + refAddress + ",0)-TODAY()>(7-WEEKDAY(TODAY())),ROUNDDOWN(" + refAddress + ",0)-TODAY()<(15-WEEKDAY(TODAY())))"; break;
                default: XlsMessages.ThrowException(XlsErr.ErrExcelInvalid); break;
            }
            fWriter.LoadBindings("timePeriod", formulaType);
            fWriter.SetSave("formula", formula, true, null, null);
        }

        /// <summary>
        /// Passes the ranges and the relative flag straight to TXlsCellRange.CalcTopCell.
        /// </summary>
        private TCellAddress GetTopCell(TXlsCellRange[] ranges, bool relative)
        {
            return TXlsCellRange.CalcTopCell(ranges, relative);
        }


        /// <summary>
        /// aboveAverage gets the negation of IsBelowAverage, so a below-average rule passes false;
        /// IncludeAverage and StdDev go to "equalAverage" and "stdDev".
        /// </summary>
        private void WriteAboveAverageAttributes(TCondFmtRule rule)
        {
            fWriter.RemoveByName("aboveAverage", !rule.IsBelowAverage, true);
            fWriter.RemoveByName("equalAverage", rule.IncludeAverage, false);
            fWriter.FormatList("stdDev", rule.StdDev, 0);
        }

        /// <summary>
        /// Writes either the standard or the extension set of validations, chosen by isExtension.
        /// </summary>
        private void WriteDataValidations(TSheet sheet, bool isExtension)
        {
            int count = sheet.NoTitle.AwaitAwait(isExtension);
            // A zero count returns before the "dataValidations" element is opened, so nothing at
            // all is written for that pass.
            if (count == 0) { return; }

            fWriter.Test1747("dataValidations");
            fWriter.FormatList("xWindow", sheet.NoTitle.l0803d05b283f4b6bb5f7ad090b9316b7, 0);
            fWriter.FormatList("yWindow", sheet.NoTitle.j6b9a25d2bf4549c586ea2f8af8740210, 0);
            fWriter.RemoveByName("disablePrompts", sheet.NoTitle.pea58d36b7325437d9f013f3723a1f18d, false);
            fWriter.WhatIWantToDo("count", count);
            if (isExtension)
            {
                // The xm prefix is declared on the container because the formula and sqref
                // elements written in WriteDataValidation use it in extension output.
                fWriter.CreateProperty("xmlns", "xm", null, "http://schemas.microsoft.com/office/excel/2006/main");
            }

            for (int i = 0; i < sheet.NoTitle.i2dde6c8432914d2b8a09099adb03d7a9; i++)
            {
                // The loop runs over every stored validation, and AskForDate(i, isExtension) picks
                // those that belong to this pass.
                if (sheet.NoTitle.AskForDate(i, isExtension))
                {
                    WriteDataValidation(sheet.NoTitle.NodeToEnd(i, sheet.FindContact, true, tb64b23ec51a8422994cb36375752f4f6), sheet.NoTitle.CancelAsync(i, false), isExtension);
                }
            }
            fWriter.BothWays();
        }

        /// <summary>
        /// Writes one dataValidation element. Attribute values come from the mapping helpers and
        /// TruncateText, and formula text is stripped by RemoveStartFormula. In the standard form
        /// the ranges are an sqref attribute. In extension output each formula is wrapped in its
        /// formula1 or formula2 element with an inner xm:f, and the ranges follow as an xm:sqref
        /// element before the dataValidation element is closed.
        /// </summary>
        private void WriteDataValidation(TDataValidationInfo info, TXlsCellRange[] ranges, bool isExtension)
        {
            fWriter.FindNextTool("dataValidation", false);
            fWriter.LoadBindings("type", GetValidationTypeName(info.ValidationType));
            fWriter.LoadBindings("errorStyle", GetErrorStyleName(info.ErrorIcon));
            fWriter.LoadBindings("imeMode", GetImeModeName(info.ImeMode));
            fWriter.LoadBindings("operator", GetConditionName(info.Condition));
            fWriter.RemoveByName("allowBlank", info.IgnoreEmptyCells, false);
            // The flag is inverted, so InCellDropDown set to true passes false for showDropDown.
            fWriter.RemoveByName("showDropDown", !info.InCellDropDown, false);
            fWriter.RemoveByName("showInputMessage", info.ShowInputBox, false);
            fWriter.RemoveByName("showErrorMessage", info.ShowErrorBox, false);
            // Each caption and message is cut to its FlxConsts maximum before writing.
            fWriter.LoadBindings("errorTitle", TruncateText(info.ErrorBoxCaption, FlxConsts.Max_DvErrorTitleLen));
            fWriter.LoadBindings("error", TruncateText(info.ErrorBoxText, FlxConsts.Max_DvErrorTextLen));
            fWriter.LoadBindings("promptTitle", TruncateText(info.InputBoxCaption, FlxConsts.Max_DvInputTitleLen));
            fWriter.LoadBindings("prompt", TruncateText(info.InputBoxText, FlxConsts.Max_DvInputTextLen));
            if (!isExtension)
            {
                fWriter.GetSpans6("sqref", ranges, false);
            }
            if (!string.IsNullOrEmpty(info.FirstFormula))
            {
                string bodyTag = "formula1";
                string bodyPrefix = fWriter.Distribution;
                string namespacePrefix = null;
                if (isExtension)
                {
                    fWriter.Test1747(bodyTag);
                    bodyTag = "f";
                    bodyPrefix = "xm";
                    namespacePrefix = "http://schemas.microsoft.com/office/excel/2006/main";
                }
                // The explicit-list conversion is applied to the first formula only; the second
                // formula is written after RemoveStartFormula alone.
                fWriter.SetSave(bodyTag, ConvertExplicitList(info.ExplicitList, RemoveStartFormula(info.FirstFormula)), true, bodyPrefix, namespacePrefix);
                if (isExtension)
                {
                    fWriter.BothWays();
                }
            }
            if (!string.IsNullOrEmpty(info.SecondFormula))
            {
                string bodyTag = "formula2";
                string bodyPrefix = fWriter.Distribution;
                string namespacePrefix = null;
                if (isExtension)
                {
                    fWriter.Test1747(bodyTag);
                    bodyTag = "f";
                    bodyPrefix = "xm";
                    namespacePrefix = "http://schemas.microsoft.com/office/excel/2006/main";
                }
                fWriter.SetSave(bodyTag, RemoveStartFormula(info.SecondFormula), true, bodyPrefix, namespacePrefix);
                if (isExtension)
                {
                    fWriter.BothWays();
                }
            }
            if (isExtension)
            {
                fWriter.SetSave("sqref", TOpenXmlWriter.AddImage(ranges, false), false, "xm", "http://schemas.microsoft.com/office/excel/2006/main");
            }
            fWriter.BothWays();
        }

        private string TruncateText(string text, int maxLength)
        {
            // Null and short text pass through unchanged; with maxLength 5, "abcdefg" becomes
            // "abcde".
            if (text == null || text.Length <= maxLength) { return text; }
            return text.Substring(0, maxLength);
        }

        /// <summary>
        /// Only when explicitList is true is each '\0' character replaced by a comma, so "a\0b\0c"
        /// becomes "a,b,c"; null or empty input is returned as is.
        /// </summary>
        private string ConvertExplicitList(bool explicitList, string formula)
        {
            if (string.IsNullOrEmpty(formula)) { return formula; }
            if (!explicitList) { return formula; }
            return formula.Replace('\0', ',');
        }

        private string RemoveStartFormula(string formula)
        {
            // Drops the first character only when the formula starts with the fmStartFormula token
            // string, compared ordinally; other strings, and null or empty ones, come back
            // unchanged.
            if (string.IsNullOrEmpty(formula)) { return formula; }

            if (formula.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula), StringComparison.Ordinal))
            {
                return formula.Substring(1);
            }
            return formula;
        }

        private string GetConditionName(TDataValidationConditionType condition)
        {
            switch (condition)
            {
                // Between and any unknown condition both return null, so those validations pass
                // null for "operator".
                case TDataValidationConditionType.Between: return null;
                case TDataValidationConditionType.NotBetween: return "notBetween";
                case TDataValidationConditionType.EqualTo: return "equal";
                case TDataValidationConditionType.NotEqualTo: return "notEqual";
                case TDataValidationConditionType.LessThan: return "lessThan";
                case TDataValidationConditionType.LessThanOrEqualTo: return "lessThanOrEqual";
                case TDataValidationConditionType.GreaterThan: return "greaterThan";
                case TDataValidationConditionType.GreaterThanOrEqualTo: return "greaterThanOrEqual";
                default: return null;
            }
        }

        private string GetImeModeName(TDataValidationImeMode imeMode)
        {
            switch (imeMode)
            {
                // NoControl and unknown modes return an empty string, the same as the first case
                // of the other mapping helpers.
                case TDataValidationImeMode.NoControl: return string.Empty;
                case TDataValidationImeMode.Off: return "off";
                case TDataValidationImeMode.On: return "on";
                case TDataValidationImeMode.Disabled: return "disabled";
                case TDataValidationImeMode.Hiragana: return "hiragana";
                case TDataValidationImeMode.FullKatakana: return "fullKatakana";
                case TDataValidationImeMode.HalfKatakana: return "halfKatakana";
                case TDataValidationImeMode.FullAlpha: return "fullAlpha";
                case TDataValidationImeMode.HalfAlpha: return "halfAlpha";
                case TDataValidationImeMode.FullHangul: return "fullHangul";
                case TDataValidationImeMode.HalfHangul: return "halfHangul";
                default: return string.Empty;
            }
        }

        private string GetErrorStyleName(TDataValidationIcon icon)
        {
            switch (icon)
            {
                // Stop and unknown icons both map to an empty string, so only Warning and
                // Information get a name.
                case TDataValidationIcon.Stop: return string.Empty;
                case TDataValidationIcon.Warning: return "warning";
                case TDataValidationIcon.Information: return "information";
                default: return string.Empty;
            }
        }

        private string GetValidationTypeName(TDataValidationDataType dataType)
        {
            switch (dataType)
            {
                case TDataValidationDataType.AnyValue: return string.Empty;
                case TDataValidationDataType.WholeNumber: return "whole";
                case TDataValidationDataType.Decimal: return "decimal";
                case TDataValidationDataType.List: return "list";
                case TDataValidationDataType.Date: return "date";
                case TDataValidationDataType.Time: return "time";
                // The enum member is spelled TextLenght but maps to "textLength".
                case TDataValidationDataType.TextLenght: return "textLength";
                case TDataValidationDataType.Custom: return "custom";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Opens the "hyperlinks" element and writes every stored hyperlink record in index order;
        /// unlike WriteDataValidations there is no early return for an empty list.
        /// </summary>
        private void WriteHyperlinks(TSheet sheet)
        {
            fWriter.Test1747("hyperlinks");

            for (int i = 0; i < sheet.PropertyTest.v97292bf62e034a4bb67e785d5fbe2b7f; i++)
            {
                WriteHyperlink(sheet.PropertyTest[i]);
            }
            fWriter.BothWays();
        }

        private void WriteHyperlink(THyperlinkRecord link)
        {
            fWriter.Test1747("hyperlink");
            // The "ref" value comes from link.AddAlias() and is written for every link, before the
            // optional target.
            fWriter.NotifyPaused("ref", link.AddAlias(), false);
            if (!string.IsNullOrEmpty(link.Text))
            {
                string fullPath = link.Text;
                if (link.LinkType == THyperLinkType.UNC)
                {
                    fullPath = "file:///" + fullPath;
                }
                fWriter.GetSpanSafe(fullPath, FlexCel.Core.Person.BlockIdPrefix, fNamespaces.LineMiddle);
                fWriter.HasIdentifier("id", fWriter.q53a53fe1faab494c9548fd41dde614f5, fullPath);
            }

            fWriter.LoadBindings("location", link.TextMark);
            // CatchExprs can be null, so the tooltip is read only when it is present; location and
            // display are passed for every link.
            if (link.CatchExprs != null)
                fWriter.LoadBindings("tooltip", link.CatchExprs.kf7bb636e5ded44a682a14a01914cc612);
            fWriter.LoadBindings("display", link.Description);
            fWriter.BothWays();
        }

        /// <summary>
        /// Writes the five print flags: centering from RouteTries, headings and grid lines from
        /// DefaultUser; "gridLinesSet" is the only call passing true as the third argument.
        /// </summary>
        private void WritePrintOptions(TSheet sheet)
        {
            fWriter.Test1747("printOptions");
            fWriter.RemoveByName("horizontalCentered", sheet.RouteTries.SWITCH, false);
            fWriter.RemoveByName("verticalCentered", sheet.RouteTries.MdFamORAssem, false);
            fWriter.RemoveByName("headings", sheet.DefaultUser.NoMutex, false);
            fWriter.RemoveByName("gridLines", sheet.DefaultUser.ValueOption, false);
            fWriter.RemoveByName("gridLinesSet", sheet.DefaultUser.MoveAllForward, true);
            fWriter.BothWays();
        }
    }
}
