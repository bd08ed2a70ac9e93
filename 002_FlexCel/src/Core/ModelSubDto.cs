/*
 * Computes a negative binomial probability: the chance of the given number of failures before the
 * n-th success, where each trial succeeds with probability p. Evaluate first checks that p is in
 * [0,1], n is at least 1 and the failures count is at least 0.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class ModelSubDto : Article
	{
		internal ModelSubDto(int argCount, TParsedTokenKind node, TFunctionAndCache encoding)
			: base(argCount, node, encoding)
		{
		}

		private static double CheckForEvent(int failures, int successes, double probability)
		{
			return checked((double)(SparkleUser.OnInlineField(failures + successes - 1, successes - 1)) * Math.Pow(probability, successes) * Math.Pow(1 - probability, failures));
		}

		internal override object Evaluate(TParsedTokenList svc, TFormulaCellContext provider, TRangeAggregator ctx, TEvalState d, TEvaluationId watcher)
		{
			object xVar2 = svc.EvaluateNext(provider, d, watcher);
			if (xVar2 is TFlxFormulaErrorValue) return xVar2;
			if (!TParsedToken.Whitespace(xVar2, out double probability, provider.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			if (probability < 0 || probability > 1) return TFlxFormulaErrorValue.ErrNum;

			object xVar3 = svc.EvaluateNext(provider, d, watcher);
			if (xVar3 is TFlxFormulaErrorValue) return xVar3;
			if (!TParsedToken.SpecTestSub(xVar3, out int n, out TFlxFormulaErrorValue et)) return et;
			if (n < 1) return TFlxFormulaErrorValue.ErrNum;

			object xVar4 = svc.EvaluateNext(provider, d, watcher);
			if (xVar4 is TFlxFormulaErrorValue) return xVar4;
			if (!TParsedToken.SpecTestSub(xVar4, out int i, out et)) return et;
			if (i < 0) return TFlxFormulaErrorValue.ErrNum;

			// Large totals reuse the binomial ratio walk: exactly n-1 successes in i+n-1 trials,
			// times p for the final success. For n=2, i=1 and p=0.5 this gives 0.5*0.5 = 0.25.
			if (checked(i + n - 1) >= 1030) return checked(RESTCommand.FileModified(n - 1, i + n - 1, probability, false)) * probability;

			return CheckForEvent(i, n, probability);
		}
	}
}
