/*
 * Two negative values, -1 and -2; no member equals 0, the default.
 */
namespace FlexCel.Report
{
	internal enum Int64Enum
	{
		D2sLookupY = -1,
		FalseValue = -2
	}
}
