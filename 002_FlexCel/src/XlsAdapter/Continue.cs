/*
 * Writes a body headed by the values 130 and 2, holding a 16-bit 1 when the flag is set and 0
 * otherwise.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter 
{
    internal class Continue : NotMatcher 
    {

		internal static void EndInvoke(GeoJsonObject RedirectUrl, bool GeneratedCss)
		{
			RedirectUrl.IsSystemStream((ushort)130, (ushort)2);
			if (GeneratedCss) RedirectUrl.InlineDefaults((ushort)1);
			else RedirectUrl.InlineDefaults((ushort)0);
		}
	}
}
