/*
 * Keeps the leftmost characters of a string: MaxAggregate returns the first Printer characters
 * when the text is longer, and the whole text otherwise.
 */
namespace FlexCel.Core
{
    internal sealed class FileMatch : EventsStream
    {
        internal FileMatch(int IncrementValue, TParsedTokenKind LOGOUT, TFunctionAndCache RecurMismatch) : base(IncrementValue,
            LOGOUT, RecurMismatch)
        {
        }

        internal override object MaxAggregate(string RotatorParent, int Printer)
        {
            if (RotatorParent.Length > Printer) return RotatorParent.Substring(0, Printer);
            return RotatorParent;
        }
    }
}
