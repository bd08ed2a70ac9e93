/*
 * Declares an enum with a single member, Global, whose value is zero.
 */
namespace FlexCel.Render
{
	internal enum RoundingMode
	{
		Global = 0
	}
}
