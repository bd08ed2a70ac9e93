/*
 * Keeps the rightmost characters of a string: MaxAggregate returns the last InnerContent
 * characters when the text is longer, so "Hello" with 3 gives "llo".
 */
namespace FlexCel.Core
{
    internal sealed class ScrollBox : EventsStream
    {
        internal ScrollBox(int Magenta, TParsedTokenKind AsBsonValue, TFunctionAndCache Decimal2) : base(Magenta, AsBsonValue,
            Decimal2)
        {
        }

        internal override object MaxAggregate(string HasVariables, int InnerContent)
        {
            if (HasVariables.Length > InnerContent)
                return HasVariables.Substring(HasVariables.Length - InnerContent, InnerContent);
            return HasVariables;
        }
    }
}
