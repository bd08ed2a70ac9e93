/*
 * Looks up one cell of a band's data by row and column. OnRealized parses the tag's parameters
 * (band name, optional row expression, column expression, optional fallback value), finds the band
 * and compiles the expressions once. DoEvaluate then evaluates them for each cell, turns the
 * results into indices and reads the value, returning the fallback when the indices fall outside
 * the data.
 */
using System;
using System.Globalization;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class IndexKeys: TTagValue
    {
        [Borrower]
        protected TBand GenericMask;
        protected TReportFormula CheckedScope;
        protected TReportFormula Rolling;
        private readonly TRichString TheMimetypes;

        protected IndexKeys(string line, TOneCellValue res, TBand dataSource, TReportFormula rowScope, TReportFormula columnScope, TRichString defaultValue, TValueType valueType)
            : base(line, valueType, -1)
        {
            GenericMask = dataSource;
            CheckedScope = columnScope;
            Rolling = rowScope;
            TheMimetypes = defaultValue;
        }

        internal static TTagValue OnRealized(ExcelFile xls, TLevelExpressions expressions, int sheetNum, TOneCellValue res, TRichString style1, TRichString style2, TBand referencedVarsInfo, FlexCelReport report)
        {
            TRichString[] values = new TRichString[4];
            TTagParser.GetActiveFrame(style1, style2, values, true);
            // The first three parameter slots must be present even when the second is blank; the
            // fourth, the fallback, may be absent.
            if (values[0] == null || values[1] == null || values[2] == null) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, style1.ToString());
            string sourceKey = values[0].ToString().Trim();
            string viewName = values[1].ToString().Trim();
            string columnName = values[2].ToString().Trim();
            // A blank row text is allowed and means the band's current record, but a blank band
            // name or column text is rejected.
            if (sourceKey.Length == 0 || columnName.Length == 0) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, style1.ToString());

            // Search outward from the enclosing band through MapParent, comparing paths without
            // regard to case; if no ancestor matches or the match has no data, the report resolves
            // the name instead.
            TBand ds = referencedVarsInfo;
            while (ds != null && !string.Equals(ds.Path, sourceKey, StringComparison.OrdinalIgnoreCase)) ds = ds.MapParent;
            if (ds == null || ds.Data == null)
            {
                ds = report.GetStatusAfter(referencedVarsInfo, sourceKey, (string)style1);
            }
            
            TReportFormula viewScope = string.IsNullOrEmpty(viewName) ? null : new TReportFormula(viewName, xls, referencedVarsInfo, report, expressions);
            TReportFormula cScope = new TReportFormula(columnName, xls, referencedVarsInfo, report, expressions);
            
            return new IndexKeys(Convert.ToString((string)style1, CultureInfo.CurrentCulture), res, ds, viewScope, cScope, values[3], TValueType.Aggregate);
        }


        #region IParsedExpression Members

        protected override void DoEvaluate(int iRow, int iCol, int sheetIndex1, int sheetIndex2, TReportValue arg)
        {
            arg.ValueType = ValueType;
            TBandData a = GenericMask.Data;
            // Without a row expression the band's current position is used; any result that is not
            // a number is rejected.
            object o = Rolling == null ? (object)(double)a.Position : Rolling.TestAll(iRow, iCol, sheetIndex1, sheetIndex2, arg.FormulaContext, arg.ExpandColOffset);
            if (!(o is double)) FlxMessages.ThrowException(FlxErr.ErrInvalidRow, FlexCel.Core.ReactiveList.ValueToText(o));



            // Convert.ToInt32 rounds to the nearest integer with ties to even, so 2.5 gives row 2
            // and 3.5 gives row 4.
            int row = Convert.ToInt32(o, CultureInfo.CurrentCulture);
            int column = -1;
            // A numeric column result is a zero-based index; anything else is turned to text and
            // looked up as a column name, so "Price" gives that column's index.
            object c = CheckedScope.TestAll(iRow, iCol, sheetIndex1, sheetIndex2, arg.FormulaContext, arg.ExpandColOffset);
            if (c is double) column = Convert.ToInt32(c, CultureInfo.CurrentCulture);
            else column = a.GetColumn(FlexCel.Core.ReactiveList.ValueToText(c));

            // Rows and columns count from 0, so the record and column counts are past the end.
            if (row < 0 || row >= a.RowCount || column < 0 || column >= a.ColumnCount)
            {
                // Only when a fallback value was given does an out-of-range position return it;
                // otherwise the indices are passed on to GetValue as they are.
                if (TheMimetypes != null) { arg.Value = TheMimetypes; return; }
            }

            arg.Value = a.GetValue(row, column);
        }
        #endregion
    }
}
