/*
 * Names three consecutive integer values, 0 to 2, in a small enum.
 */
namespace FlexCel.XlsAdapter
{
	internal enum AuthDialog
	{
		TextLayer = 0,
		Prepare3 = 1,
		Event8 = 2
    }
}
