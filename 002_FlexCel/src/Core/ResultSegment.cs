/*
 * Computes the cosecant, 1/sin x. Only an exactly zero sine gives #DIV/0!, as at x = 0; at x = π
 * the sine is a tiny nonzero double, so a very large number results.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class ResultSegment: TUnaryNumberFunction
	{
		#region Constructors

		internal ResultSegment(TParsedTokenKind InExpression, TFunctionAndCache TheInt2):
			base(InExpression, TheInt2)
		{
		}
		#endregion

		#region Overrides
		protected override object MinusKey1(double MethodCall, bool FindNextText)
		{
			double a = Math.Sin(MethodCall);
			if (a == 0) return TFlxFormulaErrorValue.ErrDiv0;
			return 1.0/a;

		}
		#endregion
	}
}
