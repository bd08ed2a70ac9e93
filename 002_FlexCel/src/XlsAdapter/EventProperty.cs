using FlexCel.Render;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
	{
    internal class EventProperty : TMarginRecord
    {
        internal static void CloseEnum(IXlsStreamWriter fnCall, double f)
        {
            // Writes the value as a record of kind TBiffRecordId.Unused.
            TabEscape(TBiffRecordId.Unused, fnCall, f);
		}
    }
}
