using System;
using System.Collections.Generic;
using FlexCel.Core;

#if (MONOTOUCH || ANDROID)
using Color = System.Drawing.Color;
#elif (MACOS)
using Color = System.Drawing.Color;
#else
using Color = System.Drawing.Color;
#endif

namespace FlexCel.Report
{

    internal class TReportFormula
    {
        private readonly FlexCel.Core.TParsedTokenList scanLength;
        private readonly FlexCel.Core.TFormulaCellContext outLinks;

        internal TReportFormula(string formula, ExcelFile tempxls, TBand parser, FlexCelReport report, TLevelExpressions commonData)
        {
            if (formula == null)
            {
                FlxMessages.ThrowException(FlxErr.ErrInternal);
            }
            if (!formula.StartsWith(TFormulaMessages.TokenString(TFormulaToken.fmStartFormula), StringComparison.Ordinal)) formula = TFormulaMessages.TokenString(TFormulaToken.fmStartFormula) + formula;

            TReportFormulaParser context = new TReportFormulaParser(tempxls, formula, parser, report, commonData);
            this.outLinks = new FlexCel.Core.TFormulaCellContext(tempxls, tempxls.ActiveSheet, 0, 0, 0, 0, 0, 0, false);
            outLinks.AccessPolicy = true;
            context.Parse();
            scanLength = context.GetParsedTokens();
        }

        internal bool DropsDatabase(int baseAddr, int len, int xref, int yref, NewTypeContext currentFormula, int index)
        {
            outLinks.Emails = baseAddr;
            outLinks.TestRead = len;
            outLinks.MissingType = xref;
            outLinks.PendingSend = yref;
            outLinks.AnchorTree = currentFormula;
            outLinks.NSpins = index;

            bool b;
            object result = scanLength.GetJsonPadding(outLinks, new FlexCel.Core.TEvalState(), default(FlexCel.Core.TEvaluationId));

            if (FlxUtils.IsValType<bool>(result, out b)) return b;
            if (result is TFlxFormulaErrorValue || result is double || result == null) return false;
            return Convert.ToBoolean(result, System.Globalization.CultureInfo.CurrentCulture);
        }

        [return: Alias("TFormulaValue")]
        internal object TestAll(int baseAddr, int len, int xref, int yref, NewTypeContext currentFormula, int index)
        {
            outLinks.Emails = baseAddr;
            outLinks.TestRead = len;
            outLinks.MissingType = xref;
            outLinks.PendingSend = yref;
            outLinks.NSpins = index;
            outLinks.AnchorTree = currentFormula;

            return scanLength.GetJsonPadding(outLinks, new FlexCel.Core.TEvalState(), default(FlexCel.Core.TEvaluationId));
        }

        internal TOneCellValue GetContentPath()
        {
            int state = scanLength.AssignTest();
            try
            {
                scanLength.AddEdgeToSEL();
                while (!scanLength.AddVariables())
                {
                    if (scanLength.DoDecode() is TReportExpressionToken fi)
                    {
                        TOneCellValue ocv = fi.Reload();
                        for (int i = 0; i < ocv.Count; i++)
                        {
                            if (ocv[i].ValueType == TValueType.DataSet)
                            {
                                return ocv;
                            }
                        }
                    }

                }

            }
            finally
            {
                scanLength.FillProperties(state);
            }
            return null;

        }
    }

    internal class TReportExpressionToken : TParsedToken
    {
        private readonly TOneCellValue ReturnCode;

        internal TReportExpressionToken(TOneCellValue fun)
            : base(0)
        {
            this.ReturnCode = fun;
        }

        internal override TParsedTokenKind TokenKind
        {
            get { return TParsedTokenKind.None; }
        }

        internal override object Evaluate(FlexCel.Core.TParsedTokenList parser, FlexCel.Core.TFormulaCellContext interp, FlexCel.Core.TRangeAggregator caller, FlexCel.Core.TEvalState interpData, FlexCel.Core.TEvaluationId calcEngine)
        {
            TReportValue iv = new TReportValue();
            iv.ExpandColOffset = interp.NSpins;
            iv.Xls = interp.Workbook;
            iv.FormulaContext = interp.AnchorTree;

            ReturnCode.Evaluate(interp.Emails, interp.TestRead, interp.MissingType, interp.PendingSend, iv);
            return TParsedToken.ReadFile(iv.Value, interp.Dates1904);
        }

        internal override bool GetCursorPos(TParsedToken variable)
        {
            return false;
        }


        internal override object ReadResolution(FlexCel.Core.TParsedTokenList parser, FlexCel.Core.TFormulaCellContext interp, FlexCel.Core.TEvalState context, FlexCel.Core.TEvaluationId calcEngine)
        {
            TReportValue iv = new TReportValue();
            iv.ExpandColOffset = interp.NSpins;
            iv.Xls = interp.Workbook;
            iv.FormulaContext = interp.AnchorTree;

            ReturnCode.MapProperty(interp.Emails, interp.TestRead, interp.MissingType, interp.PendingSend, iv);

            TCellAddress ca = iv.Value as TCellAddress;
            if (ca != null)
            {
                int sheetIndex = string.IsNullOrEmpty(ca.Sheet) ? interp.Workbook.ActiveSheet : interp.Workbook.GetSheetIndex(ca.Sheet);
                return new TCellRef(interp.Workbook, sheetIndex, ca.Row, ca.Col);
            }

            return TFlxFormulaErrorValue.ErrNA;
        }

        internal TOneCellValue Reload()
        {
            return this.ReturnCode;
        }
    }

    internal class TReportFormulaParser : TFormulaParser
    {
        [Borrower]
        private readonly TBand parser;
        [Borrower]
        private readonly FlexCelReport report;
        [Borrower]
        private readonly TLevelExpressions commonData;


        internal TReportFormulaParser(ExcelFile xls, string doc, TBand parser, FlexCelReport report, TLevelExpressions commonData)
            : base(xls, false, xls.ActiveSheet, false, doc, TParseErrorMode.RaiseUnlessRecovering)
        {
            this.FMaxPosition = 65535;
            this.parser = parser;
            this.report = report;
            this.commonData = commonData;
        }

        protected override bool HandleError(char curChar)
        {
            if (base.HandleError(curChar))
            {
                return true;
            }

            string finalFormula = ParseCode;
            int numPars = 0;
            if (finalFormula.Length > ReportTag.StrOpen.Length + ReportTag.StrClose.Length && finalFormula.StartsWith(ReportTag.StrOpen, StringComparison.Ordinal))
            {
                TTagParser.Test1x3(finalFormula, ref numPars, true);
                TOneCellValue fun = TTagParser.SetFieldValue(finalFormula.Substring(0, numPars + 1), FWorkbook, commonData, -1, parser, report);

                //consume all pars
                for (int i = 0; i < numPars + 1; i++) this.AdvanceInText();
                this.AddToken(new TReportExpressionToken(fun));
                return true;

            }

            return false;
        }
    }

}
