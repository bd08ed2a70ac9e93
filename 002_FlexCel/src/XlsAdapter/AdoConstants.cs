/*
 * Names four consecutive integer values, 0 to 3, in one enum.
 */
namespace FlexCel.XlsAdapter
{
	internal enum AdoConstants
	{
		ClearAllData = 0,
		WindowBounds = 1,
		StoppingCts = 2,
		QuotedRegEx = 3
    }
}
