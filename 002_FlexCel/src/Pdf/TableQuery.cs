/*
 * Declares two enums; TableQuery pairs zero with five fixed large integer codes.
 */
namespace FlexCel.Pdf
{
	#region Enums
	internal enum SecurityHooks { Chars, LinkDemand }

	internal enum TableQuery
	{
		MinimaList = 0,
		Admins = 1229472850,
		Oldest3 = 1229209940,
		LineNode = 1347179589,
		BaseStream = 1951551059,
		Oldval = 1883789683
	}

	#endregion
}
