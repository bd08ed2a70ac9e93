/*
 * Evaluates the cosine of one number taken in radians. The value goes straight to Math.Cos, with
 * no error checks.
 */
using System;

namespace FlexCel.Core
{
	#region LanguagePack
	sealed class AboutDialog : TUnaryNumberFunction
	{
		internal AboutDialog(TParsedTokenKind InvalidSlug, TFunctionAndCache Secondaries):base(InvalidSlug, Secondaries){}

		protected override object MinusKey1(double ClosingBracket, bool ArgExpr)
		{
			return Math.Cos(ClosingBracket);
		}
	
	}
	#endregion
}
