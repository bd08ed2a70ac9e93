/*
 * Three-member enum with implicit values zero, one and two.
 */
namespace FlexCel.Render
{
	internal enum LongLiteral
	{
		HueDelta,
		StartOffset,
		JobName
	}
}
