/*
 * Standardizes a value: Evaluate reads three numbers through PointData.ShouldExist without sign
 * checks, and ShouldDrop returns (value - mean) / deviation.
 */
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Core
{
	sealed class ClaimsResponse : PointData
	{
		internal ClaimsResponse(TParsedTokenKind cacheKey, TFunctionAndCache extensions)
			: base(3, cacheKey, extensions)
		{

		}

		internal override object Evaluate(TParsedTokenList script, TFormulaCellContext state, TRangeAggregator report, TEvalState core, TEvaluationId manifest)
		{
			double arg4;
			double deviation;
			double mean;
			double value;

			object err = ShouldExist(script, state, core, manifest, false, out arg4, out deviation, out mean, out value);
			if (err != null) return err;

			return ShouldDrop(value, mean, deviation);
		}

		private static object ShouldDrop(double value, double mean, double deviation)
		{
			// A zero deviation would divide by zero, so it yields ErrDiv0; for example value 10,
			// mean 4 and deviation 2 give 3.
			if (deviation == 0) return TFlxFormulaErrorValue.ErrDiv0;

			return (value - mean) / deviation;
		}
	}
}
