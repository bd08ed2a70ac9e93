using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Core
{
    internal sealed class PartialInput: DockObject
    {
        internal PartialInput(ConditionType conditionType, EventReaderEof eventReaderEof):
            base(conditionType, eventReaderEof)
        { }

        protected override object FindPackage(object AnalyticsException)
        {
            // True unless the converted value is a string. A null result also counts as not text.
            return !(HistoryPad.WriteKeyword(AnalyticsException, false) is string);
        }
    }
}
