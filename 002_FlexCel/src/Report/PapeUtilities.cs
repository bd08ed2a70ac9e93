/*
 * Joins the values of a field, or of a per-record expression, over every record of a band into one
 * string. ServicesFor parses the tag once: the band and field, the separator (a single space when
 * omitted), and optional value and filter expressions. The column index is looked up only when
 * there is no value expression. DoEvaluate then walks the band from its first record, skipping
 * filtered-out and empty values, and places the separator only between kept values.
 */
using System;
using System.Globalization;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class PapeUtilities : IntParser
    {
        private readonly string CbParams;

        private PapeUtilities(string line, TOneCellValue res, TBand dataSource, int fieldIndex, TReportFormula valueExpression, TReportFormula filterExpression, string filterText, string separator, TValueType valueType)
            : base(line, res, dataSource, fieldIndex, valueExpression, filterExpression, filterText, valueType)
        {
            CbParams = separator;
        }

        internal static TTagValue ServicesFor(ExcelFile xls, TLevelExpressions expressions, int sheetNum, TOneCellValue res, TRichString style1, TRichString style2, TBand referencedVarsInfo, FlexCelReport report)
        {
            TRichString[] values = new TRichString[4];
            TTagParser.GetActiveFrame(style1, style2, values, true);

            string dataSetName, fieldName;
            TRichString extraText;
            CollectionInfo.RouteExecuting(values[0], out dataSetName, out fieldName, out extraText, values[2] != null);

            // A missing separator parameter defaults to one space, so "a" and "b" join as "a b".
            string separator = values[1] == null ? " " : Convert.ToString((string)TTagParser.CreateMethod(values[1]), CultureInfo.InvariantCulture);

            TBand ds = report.GetStatusAfter(referencedVarsInfo, dataSetName, (string)style1);

            TReportFormula valueScope = null;
            if (values[2] != null && values[2].ToString().Trim().Length > 0)
            {
                valueScope = new TReportFormula(values[2].ToString(), xls, ds, report, expressions);
            }

            TReportFormula filterScope = null;
            if (values[3] != null && values[3].ToString().Trim().Length > 0)
            {
                filterScope = new TReportFormula(values[3].ToString(), xls, ds, report, expressions);
            }

            int fieldIndex = -1;
            // With a value expression the index stays -1 and GetTypeCode evaluates the expression
            // instead of reading a column.
            if (valueScope == null) fieldIndex = ds.Data.GetColumn(fieldName);

            return new PapeUtilities(Convert.ToString((string)style1, CultureInfo.CurrentCulture), res, ds, fieldIndex, valueScope, filterScope, FlexCel.Core.ReactiveList.ValueToText(values[2]), separator, TValueType.Aggregate);
        }

        #region IParsedExpression Members
        protected override void DoEvaluate(int iRow, int iCol, int sheetIndex1, int sheetIndex2, TReportValue arg)
        {
            arg.ValueType = ValueType;
            TBandData a = InitMap.Data;
            // Positions the band at its first record before the walk; after the loop the cursor is
            // left at the end of the data.
            a.MoveMasterRecord();
            a.MoveFirst();


            StringBuilder res = new StringBuilder();
            bool first = true;
            while (!a.Eof())
            {
                // The finally block advances the cursor even when a record is skipped with
                // continue, so skipped records cannot cause an endless loop.
                try
                {
                    if (WriteConsole(a, iRow, iCol, sheetIndex1, sheetIndex2, arg)) continue;

                    object value = GetTypeCode(a, iRow, iCol, sheetIndex1, sheetIndex2, arg);
                    if (BaseType.QueryWithJoin(value)) continue;
                    if (value == null) continue;

                    // The flag is cleared only after a value is actually appended, so values "a",
                    // null, "b" with separator ", " give "a, b", with no leading or doubled
                    // separator.
                    if (!first && CbParams != null) res.Append(CbParams);
                    res.Append(value);
                    first = false;
                }
                finally
                {
                    a.MoveNext();
                }
            }

            arg.Value = res.ToString();
        }

        #endregion
    }
}
