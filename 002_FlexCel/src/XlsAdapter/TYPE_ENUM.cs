using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
	{
    internal class TYPE_ENUM : TMarginRecord
    {
        internal static void SetTypeface(IXlsStreamWriter fnCall, double value)
        {
            // Writes the value as a record of kind TBiffRecordId.Paths.
            TabEscape(TBiffRecordId.Paths, fnCall, value);
		}
    }
}
