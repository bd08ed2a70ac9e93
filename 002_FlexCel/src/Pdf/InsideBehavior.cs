/*
 * Five codes numbered zero through four, stored as unsigned 16-bit values.
 */
namespace FlexCel.Pdf
{
	internal enum InsideBehavior : ushort
	{
		TypeLayout = 0,
		AllowNull = 1,
		SavedHome = 2,
		Password = 3,
		ProtectThunk = 4,
	}
}
