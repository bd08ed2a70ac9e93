using System;
using System.Text;

namespace FlexCel.Core
{
    #region AXmlContainer
    /// <summary>
    /// A call to the ROMAN function: a number from 0 to 3999 written in Roman numerals. The optional
    /// form goes from 0 (classic) to 4 (most concise); TRUE is 0 and FALSE is 4.
    /// </summary>
    internal sealed class AXmlContainer : TFunctionToken
    {
        private static readonly char[] Numerals = { 'M', 'D', 'C', 'L', 'X', 'V', 'I' };
        private static readonly int[] NumeralValues = { 1000, 500, 100, 50, 10, 5, 1 };

        internal AXmlContainer(int ArgCount, TParsedTokenKind Token, TFunctionAndCache Func)
            : base(ArgCount, Token, Func)
        {
        }

        internal override object Evaluate(TParsedTokenList Fmla, TFormulaCellContext FmlaCtx, TRangeAggregator Token, TEvalState CalcState, TEvaluationId CalcStack)
        {
            // Arguments come off last first, so the form is read before the number.
            int form = 0;
            if (FArgCount > 1)
            {
                object formArg = Fmla.EvaluateNext(FmlaCtx, CalcState, CalcStack);
                if (formArg is TFlxFormulaErrorValue) return formArg;
                if (formArg is bool) form = (bool)formArg ? 0 : 4;
                else if (!(formArg is TMissingArg))
                {
                    double f;
                    if (!TParsedToken.Whitespace(formArg, out f, FmlaCtx.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
                    if (f < 0 || f >= 5) return TFlxFormulaErrorValue.ErrValue;
                    form = (int)f;
                }
            }

            object numberArg = Fmla.EvaluateNext(FmlaCtx, CalcState, CalcStack);
            if (numberArg is TFlxFormulaErrorValue) return numberArg;
            double number;
            if (!TParsedToken.Whitespace(numberArg, out number, FmlaCtx.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            if (number < 0 || number >= 4000) return TFlxFormulaErrorValue.ErrValue;

            return ToRoman((int)number, form);
        }

        /// <summary>
        /// Writes Value (0 to 3999) in Roman numerals. Each decimal digit is written with the
        /// numerals of its place; a 4 or a 9 is written as a numeral before a larger one. Form 0
        /// takes the numeral of the digit's own place before it (499 = CDXCIX); each higher form
        /// may take a numeral one step smaller, as long as the pair does not pass what is left of
        /// the number (499 = LDVLIV, XDIX, VDIV and ID for forms 1 to 4).
        /// </summary>
        internal static string ToRoman(int Value, int Form)
        {
            StringBuilder result = new StringBuilder();
            // The even positions, M, C, X and I, are the places of the four decimal digits.
            for (int place = 0; place < Numerals.Length; place += 2)
            {
                int digit = Value / NumeralValues[place];
                if (digit % 5 == 4)
                {
                    // A 4 comes before the five of the place (D, L, V); a 9 before the ten (M, C, X).
                    int larger = digit == 4 ? place - 1 : place - 2;
                    int smaller = place;
                    for (int step = 0; step < Form && smaller + 1 < Numerals.Length; step++)
                    {
                        if (NumeralValues[larger] - NumeralValues[smaller + 1] > Value) break;
                        smaller++;
                    }

                    result.Append(Numerals[smaller]).Append(Numerals[larger]);
                    Value -= NumeralValues[larger] - NumeralValues[smaller];
                }
                else
                {
                    if (digit >= 5) result.Append(Numerals[place - 1]);
                    result.Append(Numerals[place], digit % 5);
                    Value %= NumeralValues[place];
                }
            }

            return result.ToString();
        }
    }
    #endregion
}
