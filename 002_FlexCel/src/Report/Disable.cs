/*
 * Four-case enum with values 0 to 3; PersonsName is the default.
 */
namespace FlexCel.Report
{
	internal enum Disable
	{
		PersonsName,
		CbOldLines,
		DateFormats,
		GetByOID
	}
}
