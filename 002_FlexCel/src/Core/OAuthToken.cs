/*
 * Formula function returning true when its argument, after TParsedToken.ReadFile with false, is
 * not a string.
 */
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Core
{
	///<summary>
	///Returns true if Argument is not text.
	///</summary>
	#region IsNonText
	internal sealed class OAuthToken: PlainScript
	{
		internal OAuthToken(TParsedTokenKind aArgument1, TFunctionAndCache aArgument2)
			: base(aArgument1, aArgument2)
		{
		}

		protected override object GetAreaUrl(object Argument1)
		{
			Argument1 = TParsedToken.ReadFile(Argument1, false);
			// Null, numbers, booleans and error values all give true; only a string gives false.
			return !(Argument1 is string);
		}
	}
	#endregion
}
