/*
 * A rendering enum with three values, explicitly numbered 0, 1 and 2.
 */
namespace FlexCel.Render
{
	internal enum Comment
	{
		SetCookie = 0,
		DataSorted = 1,
		Waiting = 2
	}
}
