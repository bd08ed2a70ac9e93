/*
 * Names six consecutive integer values, 0 to 5, in one enum.
 */
namespace FlexCel.XlsAdapter
{
	internal enum HasUnits
	{
		TState = 0,
		ValueOf = 1,
		SubstituteUser = 2,
		MdPrivate = 3,
		IsDismissed = 4,
		FailOperation = 5
	}
}
