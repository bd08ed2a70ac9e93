/*
 * PoolDisposed is implicitly 0; the other five carry explicit int values.
 */
namespace FlexCel.Pdf
{
	internal enum OsFlavor
	{
		PoolDisposed,
		Level4 = 1229472850,
		FloatingWindow = 1229209940,
		TotalCommits = 1347179589,
		TestUser = 1951551059,
		BottomPt = 1883789683,
	}
}
