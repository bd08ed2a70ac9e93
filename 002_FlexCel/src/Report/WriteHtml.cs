/*
 * Three report enum values, explicitly numbered 0 to 2 in declaration order.
 */
namespace FlexCel.Report
{
	internal enum WriteHtml
	{
		LastPoint = 0,
		SegmentSize = 1,
		ReadObject = 2
	}
}
