using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
	{
    internal class SelectionMode : TMarginRecord
    {
        internal static void RenderView(IXlsStreamWriter fnCall, double value)
        {
            // Writes the value as a record of kind TBiffRecordId.LogFinal.
            TabEscape(TBiffRecordId.LogFinal, fnCall, value);
		}
    }
}
