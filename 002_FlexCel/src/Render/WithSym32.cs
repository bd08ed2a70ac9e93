/*
 * Declares an internal enum whose five members take implicit int values 0 to 4.
 */
namespace FlexCel.Render
{
	internal enum WithSym32
	{
		Picture, Height, OldBinary, Paused, IsAccessor,
	}
}
