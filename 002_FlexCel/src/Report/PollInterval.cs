/*
 * Builds an array-valued tag from a list of parameters. TestSum splits the tag text into
 * parameters and parses each into its own cell value. DoEvaluate evaluates those in order and
 * returns their results as one object array, with element i coming from parameter i.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.XlsAdapter;


namespace FlexCel.Report
{
    internal class PollInterval: TTagValue
    {
        #region Creators
        internal TOneCellValue[] ImportName;
        internal PollInterval(string line, TOneCellValue res, TOneCellValue[] values) : base(line, TValueType.Array, -1)
        {
            ImportName = values;
        }

        internal static PollInterval TestSum(ExcelFile xls, TLevelExpressions expressions, TBand referencedVarsInfo, FlexCelReport report,
            TOneCellValue res, TRichString optDataScope, TRichString style)
        {
            List<TRichString> pars = new List<TRichString>();
            // One width variable is passed by reference through every parameter's parse, so a
            // width set while reading one parameter carries into the next.
            int markerWidth = -1;
            TTagParser.RuleTypeFor(optDataScope, style, pars);

            
            TOneCellValue[] getArr = new TOneCellValue[pars.Count];
            for (int i = 0; i < getArr.Length; i++)
            {
                getArr[i] = TTagParser.SetFieldValue(TTagParser.AsSingleLine(xls, pars[i], ref markerWidth), xls, expressions, markerWidth, referencedVarsInfo, report);
            }
            return new PollInterval(optDataScope.ToString(), res, getArr);
        }

        #endregion

        #region IParsedExpression Members

        protected override void DoEvaluate(int iRow, int iCol, int sheetIndex1, int sheetIndex2, TReportValue arg)
        {
            // An empty parameter list gives an empty array.
            object[] eargs = new object[ImportName.Length];
            TReportValue templ = new TReportValue();
            for (int i = 0; i < eargs.Length; i++)
            {
                // The single scratch argument is reset before each element, so one element's
                // result or state cannot leak into the next. Only the workbook and the template
                // are copied from the caller.
                templ.Clear();
                templ.Xls = arg.Xls;
                templ.FormulaContext = arg.FormulaContext;
                ImportName[i].Evaluate(iRow, iCol, sheetIndex1, sheetIndex2, templ);
                // The value is read out here because the next Clear reuses the scratch argument.
                eargs[i] = templ.Value;
            }

            arg.Value = eargs;
            arg.ValueType = ValueType;
        }
        #endregion
    }
}
