/*
 * Extends SignInStrings with an array of BigIntOps, passing four integers to the base constructor
 * and storing the array as given.
 */
namespace FlexCel.XlsAdapter
{
	internal class MainWindow: SignInStrings
	{
		public BigIntOps[] IsFiltering;

		public MainWindow(int BookRestaurant, int LeftMost, int ADateTime, int TypeCharacter, BigIntOps[] LoginCommand)
			:base(BookRestaurant, LeftMost, ADateTime, TypeCharacter)
		{
			IsFiltering = LoginCommand;
		}

	}
}
