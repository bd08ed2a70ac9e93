/*
 * Turns a value or array into a single line of text, as ARRAYTOTEXT does, with an optional 0/1
 * format flag read first. Each element is converted by _FILETIME.CreateEventA, which quotes
 * strings when the flag is 1. ScheduleJob picks the separator placed before every element except
 * the first. With flag 1 the joined text is wrapped in the formula open-array and close-array
 * characters.
 */
using System.Text;
using System.Globalization;
namespace FlexCel.Core
{
    /// <summary>
    /// This is an instance for the ARRAYTOTEXT function.
    /// </summary>
    internal sealed class Runner : TFunctionToken
    {
        internal Runner(int realArgCount, TParsedTokenKind args, TFunctionAndCache function): base(realArgCount, args, function)
        {	
        }

        internal override object Evaluate(TParsedTokenList calcInfo, TFormulaCellContext cell, TRangeAggregator info, TEvalState cellText, TEvaluationId key)
        {
            double useDecSep = 0;

            if (this.ArgCount > 1)
            {
                object oUseDecSep = calcInfo.EvaluateNext(cell, cellText, key);
                if (oUseDecSep is TFlxFormulaErrorValue) return oUseDecSep;
                if (!TParsedToken.Whitespace(oUseDecSep, out useDecSep, cell.Dates1904))
                    return TFlxFormulaErrorValue.ErrValue;

                // The flag must be exactly 0 or 1; values such as 0.5 or 2 give #VALUE!.
                if (useDecSep != 0 && useDecSep !=1)
                    return TFlxFormulaErrorValue.ErrValue;
            }

			// When DeleteClient returns an SZARRAY, the call ends with #VALUE! before the operand
			// is evaluated.
			if (calcInfo.DeleteClient() is SZARRAY) return TFlxFormulaErrorValue.ErrValue;
            object oLocs = calcInfo.EvaluateNextWith(cell, PositionMode.TheDescription, cellText, key);
            if (oLocs is TFlxFormulaErrorValue) return oLocs;

            string s;
            object[,] arrS = oLocs as object[,];
            if (arrS != null)
            {
                StringBuilder sb = new StringBuilder();
                // Elements are joined row by row. For {1,2;3,4} in a culture whose decimal
                // separator is '.', flag 0 gives "1, 2, 3, 4" and flag 1 gives "1,2;3,4" before
                // wrapping.
                for (int i = 0; i < arrS.GetLength(0); i++)
					for (int j = 0; j < arrS.GetLength(1); j++)
                    {
                        if (j != 0 || i != 0)
                        {
                            sb.Append(ScheduleJob(j, useDecSep));
                        }
						string col = _FILETIME.CreateEventA(cell, arrS[i, j], useDecSep);

                        sb.Append(col);
                    }

                s = sb.ToString();
            }
            else
            {
                s = _FILETIME.CreateEventA(cell, oLocs ,useDecSep);
            }

            if (useDecSep == 0)
                return s;
            else
                return TFormulaMessages.TokenChar(TFormulaToken.fmOpenArray).ToString() + s + TFormulaMessages.TokenChar(TFormulaToken.fmCloseArray).ToString();
        }

        /// <summary>
        /// With flag 0 the separator is ", ", or "; " when the current culture's decimal separator
        /// is a comma. With flag 1, ";" goes before the first column of each new row and "," goes
        /// between columns. Either one becomes a backslash when the culture's decimal separator is
        /// that same character.
        /// </summary>
        private static string ScheduleJob(int c, double useDecSep)
        {
            bool commaInNumbers = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",";
            bool semiInNumbers = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ";";


            if (useDecSep == 0)
            {
                if (commaInNumbers) return "; ";
                return ", ";
            }
            else
            {
                if (c == 0)
                {
                    if (semiInNumbers) return "\\";
                    return ";";
                }
                    

                if (commaInNumbers) return "\\";
                return ","; 
            }
        }
    }
}
