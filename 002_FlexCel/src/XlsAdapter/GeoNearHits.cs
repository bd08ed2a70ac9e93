/*
 * Runs from -1 to 3, so -1 sits below the zero member.
 */
namespace FlexCel.XlsAdapter
{
	internal enum GeoNearHits
	{
		LocalId = -1,
		MidpointsDepth = 0,
		OrderStream = 1,
		CharsAll = 2,
		Authentication = 3
	}
}
