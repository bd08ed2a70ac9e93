using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
    internal class SelectQuery : TMarginRecord
    {
        internal static void TestAggregate(IXlsStreamWriter fnCall, double value)
        {
            // Writes the value as a record of kind TBiffRecordId.SourceSpanKey.
            TabEscape(TBiffRecordId.SourceSpanKey, fnCall, value);
		}
    }
}
