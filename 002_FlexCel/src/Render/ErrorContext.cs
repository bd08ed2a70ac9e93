/*
 * Five exclusive values, 0 to 4; LineSeparator is the default.
 */
namespace FlexCel.Render
{
	internal enum ErrorContext
	{
		LineSeparator,
		SysInfo,
		GetByOID,
		LeftPadding,
		LoadFrom
	}
}
