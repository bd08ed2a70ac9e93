using FlexCel.Core;

#if (MONOTOUCH)
#endif

namespace FlexCel.Render
{
	internal enum TheVarExpr
	{
		MaxCacheSize,
		Character,
		ProductVersion
	}
}
