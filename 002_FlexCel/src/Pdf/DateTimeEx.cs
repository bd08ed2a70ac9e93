/*
 * Declares an empty internal class with no members.
 */
#region Using Directives


#endregion

namespace FlexCel.Pdf
{
	internal class DateTimeEx
	{
	}
}
