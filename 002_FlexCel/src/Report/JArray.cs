/*
 * Names three consecutive integer values, 0 to 2, in a small enum.
 */
namespace FlexCel.Report
{
	internal enum JArray
	{
		SuperRadix = 0,
		AppFunc = 1,
		RangeHeader = 2
	}
}
