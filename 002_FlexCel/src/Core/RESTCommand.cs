/*
 * Computes a binomial probability, either exact or cumulative. Evaluate reads the cumulative flag,
 * p in [0,1], trials n at least 0 and successes i in [0,n]. Below 1030 trials it adds or returns
 * closed-form terms from Unnormalize. From 1030 on, FileModified walks term ratios out from the
 * truncated mean n*p, fixing that term at 1 and dividing the matched sum by the total, so no large
 * coefficient or tiny power is formed. ModelSubDto also calls FileModified.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class RESTCommand : Article
	{
		internal RESTCommand(TParsedTokenKind node, TFunctionAndCache encoding)
			: base (4, node, encoding)
		{
		}

		internal static double FileModified(int successes, int trials, double probability, bool cumulative)
		{
			double total = 0;
			double matched = 0;
			double epsilon = 0.000000000001;
			int k = checked((int)(trials * probability));

			total++;
			if (k == successes) matched++;
			if (cumulative && k < successes) matched++;

			double previous = 1.0;
			bool converged = false;
			for (int s = k + 1; !converged && s <= trials; s = checked(s + 1))
			{
				// The upward ratio P(s)/P(s-1) is (n-s+1)p/(s(1-p)). For 4 trials at p=0.5, k is 2
				// and the term at 3 is 2*0.5/(3*0.5) = 4/6.
				double current = previous * (trials - s + 1) * probability / ((s) * (1 - probability));
				total += current;

				if (s == successes) matched += current;
				if (cumulative && s < successes) matched += current;

				if (current <= epsilon) converged = true;
				previous = current;
			}

			previous = 1;
			converged = false;
			// When p is 1, k equals trials, the upward loop is skipped and the first downward term
			// is 0, so only the term at trials remains.
			for (int s = k - 1; !converged && s >= 0; s = checked(s - 1))
			{
				double current = previous * (s + 1) * (1 - probability) / ((trials - s) * probability);
				total += current;

				if (s == successes) matched += current;
				if (cumulative && s < successes) matched += current;

				if (current <= epsilon) converged = true;
				previous = current;
			}

			return matched / total;
		}

		private static double Unnormalize(int i, int n, double probability)
		{
			return (double)(SparkleUser.OnInlineField(n, i)) * Math.Pow(probability, i) * Math.Pow(1 - probability, n - i);
		}

		internal override object Evaluate(TParsedTokenList svc, TFormulaCellContext provider, TRangeAggregator ctx, TEvalState d, TEvaluationId watcher)
		{
			object xVar = svc.EvaluateNext(provider, d, watcher);
			if (xVar is TFlxFormulaErrorValue) return xVar;
			if (!TParsedToken.UpdateSeats(xVar, out bool r)) return TFlxFormulaErrorValue.ErrValue;

			object xVar2 = svc.EvaluateNext(provider, d, watcher);
			if (xVar2 is TFlxFormulaErrorValue) return xVar2;
			if (!TParsedToken.Whitespace(xVar2, out double probability, provider.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			if (probability < 0 || probability > 1) return TFlxFormulaErrorValue.ErrNum;

			object xVar3 = svc.EvaluateNext(provider, d, watcher);
			if (xVar3 is TFlxFormulaErrorValue) return xVar3;
			if (!TParsedToken.SpecTestSub(xVar3, out int n, out TFlxFormulaErrorValue et)) return et;
			if (n < 0) return TFlxFormulaErrorValue.ErrNum;

			object xVar4 = svc.EvaluateNext(provider, d, watcher);
			if (xVar4 is TFlxFormulaErrorValue) return xVar4;
			if (!TParsedToken.SpecTestSub(xVar4, out int i, out et)) return et;
			if (i < 0 || i > n) return TFlxFormulaErrorValue.ErrNum;

			if (n >= 1030) return FileModified(i, n, probability, r);

			if (r)
			{
				double Result = 0;
				// The cumulative result sums every term from 0 through i.
				for (int k = 0; k <= i; k = checked(k + 1))
				{
					Result += Unnormalize(k, n, probability);
				}
				return Result;
			}

			return Unnormalize(i, n, probability);
		}
	}
}
