/*
 * Names three consecutive integer values, 0 to 2, in a small enum.
 */
namespace FlexCel.XlsAdapter
{
	internal enum FaqUtterances
	{
		OutputStates = 0,
		InvalidValue = 1,
		Installers = 2
	}
}
