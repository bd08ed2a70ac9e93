using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
	{
    internal class SelectionMode : TMarginRecord
    {
        internal static void RenderView(IXlsStreamWriter fnCall, double value)
        {
            // Writes the value as a record of kind TableAttribute.LogFinal.
            TabEscape(TableAttribute.LogFinal, fnCall, value);
		}
    }
}
