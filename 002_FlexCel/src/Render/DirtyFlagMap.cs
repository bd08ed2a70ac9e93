/*
 * Four sequential values, 0 to 3, without the Flags attribute.
 */
namespace FlexCel.Render
{
	internal enum DirtyFlagMap
	{
		SearchRaw,
		GetKeywordRole,
		TypeArgsSym,
		StateCounter
	}
}
