/*
 * IoCConstruct calls g.IsHostInList(0x60, 0); SortArray returns 4 when libreScaling is true and 0
 * otherwise.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class MetaDataImport: LetExpr
	{
		internal static void IoCConstruct(OemSymbol g)
		{
			g.IsHostInList(0x60, 0);
		}

		internal static int SortArray(bool libreScaling)
		{
			if (libreScaling) return 4;
			return 0;
		}
	}
}
