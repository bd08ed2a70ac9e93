/*
 * Parses the input as a date and returns the fractional part of its converted serial number, or
 * the error value when parsing fails.
 */
using System;
using System.Linq.Expressions;

namespace FlexCel.Core
{
    internal sealed class EmailValidator: OptionsBase 
    {
        internal EmailValidator(TParsedTokenKind endings, TFunctionAndCache tabWidth): base(endings, tabWidth)	{}

        protected override Object AddLocalName(string input, bool Needed)
        {
            DateTime val;
            if (!PathIsEmpty.SeqReturnsASeq(input, Needed, out val)) return TFlxFormulaErrorValue.ErrValue;
            double result = FlxDateTime.ToOADate(val, Needed, false);

            // Drops the whole-number part, so a serial of 45000.75 yields 0.75.
            return result - Math.Floor(result);
        }
    }
}
