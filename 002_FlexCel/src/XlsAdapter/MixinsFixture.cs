/*
 * Names three consecutive integer values, 0 to 2, in a small enum.
 */
namespace FlexCel.XlsAdapter
{
	internal enum MixinsFixture
	{
		ValueIsNull = 0,
		FHasEH = 1,
		PInvokes = 2
	}
}
