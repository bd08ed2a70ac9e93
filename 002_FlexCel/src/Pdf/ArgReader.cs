/*
 * Declares an internal enumeration with two named values for the Pdf code.
 */
namespace FlexCel.Pdf
{
	internal enum ArgReader
	{
		CalendarName,
		HttpForm
	}
}
