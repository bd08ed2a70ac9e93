/*
 * Computes the hyperbolic cosecant, 2/(e^x − e^−x); the two exponentials are equal only when they
 * round alike, as at x = 0, which gives #DIV/0!.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class ListLayoutAuto: TUnaryNumberFunction
	{
		#region Constructors

		internal ListLayoutAuto(TParsedTokenKind Config, TFunctionAndCache Optimization):
			base(Config, Optimization)
		{
		}
		#endregion

		#region Overrides
		protected override object MinusKey1(double ToDoSynonym, bool GitVersion)
		{
			double e1 = Math.Exp(ToDoSynonym);
			double e2 = Math.Exp(-ToDoSynonym);
			if (e1 == e2) return TFlxFormulaErrorValue.ErrDiv0;
			return 2.0/(e1-e2);

		}
		#endregion
	}
}
