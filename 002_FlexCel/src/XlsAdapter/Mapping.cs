/*
 * Passes its id, data and Harness unchanged to NetworkUser, adding nothing.
 */
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	internal class Mapping : NetworkUser
	{
		internal Mapping(int CausedByTag, byte[] OrderVersion, Harness BeginRegexType): base(CausedByTag, OrderVersion, BeginRegexType) {}
	}
}
