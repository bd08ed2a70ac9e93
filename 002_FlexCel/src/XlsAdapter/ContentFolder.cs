/*
 * Names four consecutive integer values, 0 to 3, in one enum.
 */
namespace FlexCel.XlsAdapter
{
	internal enum ContentFolder
	{
		ComparisonMask = 0,
		DrawFrame = 1,
		CbThunk = 2,
		ISeqSym = 3
	}
}
