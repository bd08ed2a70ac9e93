/*
 * Three exclusive states; Inaccessible is 0, so default initialization yields it.
 */
namespace FlexCel.Render
{
	internal enum AEventAccessor
	{
		Inaccessible,
		SendingSpeed,
		HasRepeat
	}
}
