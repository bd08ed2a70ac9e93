/*
 * Declares an internal enumeration of six named values, numbered 0 to 5 in declaration order.
 */
namespace FlexCel.Core
{
	internal enum FromDouble
	{
		OnProperty,
		LastModified,
		Intersect,
		FnDo6,
		ClientCorrId,
		NewOffset
	}
}
