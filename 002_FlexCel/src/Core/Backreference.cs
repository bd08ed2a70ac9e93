/*
 * Turns a date serial into a date with FlxDateTime.FromOADate, passing the flag through, and
 * returns the day of the month as a double.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class Backreference: AuthDialog
    {
        internal Backreference(TParsedTokenKind conditionType, TFunctionAndCache eventReaderEof):
            base(conditionType, eventReaderEof)
        { }

        protected override object IsFixed(double IsAbsolute, bool ActiveDocument)
        {
            return (double)FlxDateTime.FromOADate(IsAbsolute, ActiveDocument).Day;
        }
    }
}
