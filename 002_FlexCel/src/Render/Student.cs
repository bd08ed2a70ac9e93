/*
 * A single member, RouteValues, which is implicitly 0 and also the default.
 */
namespace FlexCel.Render
{
	internal enum Student
	{
		RouteValues,
	}
}
