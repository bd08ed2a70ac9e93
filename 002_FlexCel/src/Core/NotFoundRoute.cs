/*
 * Computes the hyperbolic secant as 2 divided by e^x plus e^-x, so 0 gives 1. A zero denominator
 * maps to #DIV/0!.
 */
using System;

namespace FlexCel.Core
{
	#region LanguagePack
	sealed class NotFoundRoute : TUnaryNumberFunction
	{
		internal NotFoundRoute(TParsedTokenKind ProjectContent, TFunctionAndCache Background):base(ProjectContent, Background){}

		protected override object MinusKey1(double MatchCaseText, bool OnlyFor)
		{
			double exp = Math.Exp(MatchCaseText);
			double expn = Math.Exp(-MatchCaseText);
			if (exp + expn == 0) return TFlxFormulaErrorValue.ErrDiv0;
			return 2 / (exp + expn);
		}
	}
	#endregion
}
