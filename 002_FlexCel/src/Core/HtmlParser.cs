/*
 * Computes a 360-day-year day count between two dates. When more than two arguments are given, a
 * mode flag is read first; then the end date and the start date are read through CommentsInUrl,
 * which accepts date text or a serial number. Day numbers are capped at 30 before the month
 * difference is scaled by 30, and the flag decides whether the February and end-of-month rules
 * apply.
 */
using System;

namespace FlexCel.Core
{
/// <summary>
/// Returns the number of days between two dates based on a 360-day year.
/// </summary>
    internal sealed class HtmlParser : TFunctionToken
    {
    internal HtmlParser(int args, TParsedTokenKind identity, TFunctionAndCache context)
        : base (args, identity, context){}

        internal override object Evaluate(TParsedTokenList format, TFormulaCellContext line, TRangeAggregator cfv, TEvalState dependent, TEvaluationId ct)
        {
            bool isDoubleInclusive = false;
            if (FArgCount > 2) //If it has less, it doesn't matter.
            {
                object rres = format.EvaluateNext(line, dependent, ct);
                if (rres is TFlxFormulaErrorValue) return rres;
                // The flag must convert to a boolean through UpdateSeats, or the whole call is
                // ErrValue.
                if (!TParsedToken.UpdateSeats(rres, out isDoubleInclusive)) return TFlxFormulaErrorValue.ErrValue;
            }

            // The order of these two reads fixes the sign: the first value becomes d and is
            // counted from the second, d0.
            object result = CommentsInUrl(format, line, dependent, ct);
            if (result is TFlxFormulaErrorValue) return result;
            DateTime d = (DateTime)result;

            result = CommentsInUrl(format, line, dependent, ct);
            if (result is TFlxFormulaErrorValue) return result;
            DateTime d0 = (DateTime)result;

            int days = checked((d.Month - d0.Month + 12 * (d.Year - d0.Year)));

            int d2 = d.Day;
            int d0b = d0.Day;
            if (d0b > 30) d0b = 30;
            if (!isDoubleInclusive && d0.Month == 2)
            {
                if (d0.Day == 29 || (d0.Day == 28 && !DateTime.IsLeapYear(d0.Year))) 
                    d0b = 30; //Excel assumes 30 to compute the days even in the case Feb 28 31.  Calc uses the actual day only in this case.
            }

            if (d2 > 30)
            {
                if (!isDoubleInclusive)
                {
                    // Without the flag, an end day of 31 becomes 30 only when the start day is
                    // already 30 or more.
                    if (d0b >= 30) d2 = 30;
                }
                else
                {
                    d2 = 30;
                }
            }


            // Example without the flag: from Jan 31 to Mar 1 of 2023, days is 2, d0b is capped to
            // 30 and d2 stays 1, giving 60 + 1 - 30 = 31.
            return (double)checked(days * 30 + d2 - d0b);
        }

     private static object CommentsInUrl(TParsedTokenList format, TFormulaCellContext line, TEvalState dependent, TEvaluationId ct)
        {
        	object cfv = format.EvaluateNext(line, dependent, ct);
        	if (cfv is TFlxFormulaErrorValue) return cfv;
        	string cfvStr = cfv as string;
        	if (cfvStr != null)
        	{
        	    DateTime d;
        	    // Text is parsed as a date using the context's Dates1904 setting, and text that
        	    // fails to parse is ErrValue without being tried as a number.
        	    if (!BaseType.TryParseDate(cfvStr, line.Dates1904, out d)) return TFlxFormulaErrorValue.ErrValue;
                return d;
        	}
            double dVal;
            if (!TParsedToken.Whitespace(cfv, out dVal, line.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            return FlxDateTime.FromOADate(dVal, line.Dates1904);
        }
    }
}
