/*
 * Extends its base with one mutable count field, ChunksCount.
 */
namespace FlexCel.XlsAdapter
{
	internal class LeafCmplx80: SettingsObject
	{
		internal int ChunksCount;
	}
}
