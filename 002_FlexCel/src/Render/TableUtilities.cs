/*
 * Names five consecutive integer values, 0 to 4, in one enum.
 */
namespace FlexCel.Render
{
	internal enum TableUtilities
	{
		LastUsedQueue = 0,
		SelectEmail = 1,
		DeleteFile = 2,
		NewBsonDouble = 3,
		Int32Null = 4
	}
}
