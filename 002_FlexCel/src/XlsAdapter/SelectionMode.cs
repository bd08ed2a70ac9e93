using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
	{
    internal class SelectionMode : FnExpr
    {
        internal static void RenderView(LeafAlias fnCall, double value)
        {
            // Writes the value as a record of kind TableAttribute.LogFinal.
            TabEscape(TableAttribute.LogFinal, fnCall, value);
		}
    }
}
