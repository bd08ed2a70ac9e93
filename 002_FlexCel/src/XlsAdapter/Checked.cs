/*
 * Holds two integers, both given to the constructor and stored as they are.
 */
namespace FlexCel.XlsAdapter
{
	internal class Checked
		{
		internal int NoCodecs;
		internal int MethodSymbols;

		internal Checked(int FormName, int Pipeline)
			{
			NoCodecs = FormName; MethodSymbols = Pipeline;
			}
		}
}
