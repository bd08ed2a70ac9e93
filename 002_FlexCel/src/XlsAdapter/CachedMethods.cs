/*
 * Empty base type; XshdReference derives from it and MarkType accepts it.
 */
namespace FlexCel.XlsAdapter
{
	internal class CachedMethods
	{
	}
}
