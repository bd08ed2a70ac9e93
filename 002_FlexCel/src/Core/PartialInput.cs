/*
 * Passes the value to TParsedToken.ReadFile with false as the second argument, and returns true
 * whenever that result is anything other than a string.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Core
{
    internal sealed class PartialInput: DockObject
    {
        internal PartialInput(TParsedTokenKind conditionType, TFunctionAndCache eventReaderEof):
            base(conditionType, eventReaderEof)
        { }

        protected override object FindPackage(object AnalyticsException)
        {
            return !(TParsedToken.ReadFile(AnalyticsException, false) is string);
        }
    }
}
