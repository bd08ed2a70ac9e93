/*
 * Declares an internal class that adds one integer field to SignInStrings.
 */
namespace FlexCel.XlsAdapter
{
	#region Using Directives
	#endregion //Using Directives

	internal class GrandParent : SignInStrings
	{
		internal int IsSystemObject;
	}
}
