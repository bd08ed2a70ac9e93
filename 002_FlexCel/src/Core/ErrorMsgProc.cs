/*
 * Computes a Poisson probability. Evaluate reads a cumulative flag, a non-negative mean and a
 * non-negative count. It then either uses the closed form exp(-mean)*mean^i/i! or, when a power or
 * factorial would leave the double range, calls IsDotNet. IsDotNet scales every term relative to
 * the term at the truncated mean and divides the matched part by the total.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class ErrorMsgProc : Article
	{
		internal ErrorMsgProc(TParsedTokenKind node, TFunctionAndCache encoding)
			: base(3, node, encoding)
		{
		}

		/// <summary>
		/// Terms are found by ratio from k=(int)mean, whose term is fixed at 1. For mean 2, the
		/// terms at 3 and 4 are 2/3 and 1/3, and the terms at 1 and 0 are 1 and 1/2, which are the
		/// true Poisson ratios.
		/// </summary>
		private static double IsDotNet(int p, double mean, bool r)
		{
			double total = 0.0;
			double matched = 0.0;
			double epsilon = 0.000000000001;
			int k = checked((int)(mean));

			total++;
			if (k == p) matched++;
			if (r && k < p) matched++;

			double previous = 1.0;
			bool converged = false;
			// Each side stops once a term drops to 1e-12 relative to the starting term; the upward
			// side is also capped at 100000 steps.
			for (int s = k + 1; !converged && s <= k + 100000; s = checked(s + 1))
			{
				double current = previous * mean / s;
				total += current;

				if (s == p) matched += current;
				if (r && s < p) matched += current;

				if (current <= epsilon) converged = true;
				previous = current;
			}

			previous = 1;
			converged = false;
			for (int s = k - 1; !converged && s >= 0; s--)
			{
				// The downward ratio P(s)/P(s+1) is (s+1)/mean. When mean is below 1, k is 0 and
				// this loop never runs, so a mean of 0 is never used as a divisor.
				double current = previous * (s + 1) / mean;
				total += current;

				if (s == p) matched += current;
				if (r && s < p) matched += current;

				if (current <= epsilon) converged = true;
				previous = current;
			}

			return matched / total;
		}

		private static double GetProcess(int data, double processed, double result)
		{
			return Math.Exp(-processed) * Math.Pow(processed, data) / result;
		}

		internal override object Evaluate(TParsedTokenList svc, TFormulaCellContext provider, TRangeAggregator ctx, TEvalState d, TEvaluationId watcher)
		{
			object xVar = svc.EvaluateNext(provider, d, watcher);
			if (xVar is TFlxFormulaErrorValue) return xVar;
			if (!TParsedToken.UpdateSeats(xVar, out bool r)) return TFlxFormulaErrorValue.ErrValue;

			object xVar2 = svc.EvaluateNext(provider, d, watcher);
			if (xVar2 is TFlxFormulaErrorValue) return xVar2;
			if (!TParsedToken.Whitespace(xVar2, out double mean, provider.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			if (mean < 0) return TFlxFormulaErrorValue.ErrNum;

			object xVar3 = svc.EvaluateNext(provider, d, watcher);
			if (xVar3 is TFlxFormulaErrorValue) return xVar3;
			if (!TParsedToken.SpecTestSub(xVar3, out int k, out TFlxFormulaErrorValue et)) return et;
			if (k < 0) return TFlxFormulaErrorValue.ErrNum;

			// 171! is larger than any double, and mean^k is near 1e290 once k*log10(mean) reaches
			// 290, so either case switches to the ratio form.
			if (k * Math.Log10(mean) >= 290 || k > 170) return IsDotNet(k, mean, r);

			if (r)
			{
				double Result = 0;
				double procC = 1;
				for (int i = 0; i <= k; i = checked(i + 1))
				{
					Result += GetProcess(i, mean, procC);
					procC *= i + 1;
				}
				return Result;
			}

			return GetProcess(k, mean, UrlPolicy.TestIntValues(k));
		}
	}
}
