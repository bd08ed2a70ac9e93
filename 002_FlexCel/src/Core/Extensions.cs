/*
 * Turns a date serial into a date with FlxDateTime.FromOADate, passing the flag through, and
 * returns the seconds part, 0 to 59, as a double.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class Extensions: AuthDialog
    {
        internal Extensions(TParsedTokenKind conditionType, TFunctionAndCache eventReaderEof):
            base(conditionType, eventReaderEof)
        { }

        protected override object IsFixed(double HmacLength, bool DialogState)
        {
            return (double)FlxDateTime.FromOADate(HmacLength, DialogState).Second;
        }
    }
}
