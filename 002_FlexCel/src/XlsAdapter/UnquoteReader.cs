/*
 * Ten sequential values numbered 0 to 9; StreamName is 9.
 */
namespace FlexCel.XlsAdapter
{
	internal enum UnquoteReader
	{
		BinderFlags,
		Indigo,
		Field1,
		ShiftRightRole,
		Centered,
		IpNone,
		Relaxed,
		ReadShort,
		Hometown,
		StreamName
	}
}
