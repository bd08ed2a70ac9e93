/*
 * Five members stored as ushort, with implicit values 0 through 4.
 */
namespace FlexCel.Pdf
{
	internal enum FilterComparer : ushort
	{
		CancelMessage,
		BadFormat,
		LineFeed,
		NotResponded,
		IsConstant,
	}
}
