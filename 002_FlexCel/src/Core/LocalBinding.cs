/*
 * Computes a hypergeometric probability. Evaluate reads population, success states, draws and
 * successes, and rejects a successes count outside max(0, draws-population+successStates) to
 * min(draws, successStates). Populations below 1030 use the closed form in FillDictionary. Larger
 * ones go to DwordDivMod, which scales terms relative to the term at the truncated expected count
 * and normalizes by their sum.
 */
using System;

namespace FlexCel.Core
{
	internal sealed class LocalBinding : Article
	{
		internal LocalBinding(int argCount, TParsedTokenKind node, TFunctionAndCache encoding)
			: base(argCount, node, encoding)
		{
		}

		/// <summary>
		/// Only the term for exactly successes is matched. With population 10, successStates 4 and
		/// draws 5, x is 2 and the term for e=3 is 3*2/(3*4) = 0.5, the same as 4*15 ways against
		/// 6*20.
		/// </summary>
		internal static double DwordDivMod(int successes, int draws, int successStates, int population)
		{
			double total = 0;
			double matched = 0;
			double epsilon = 0.000000000001;
			// The product draws*successStates is taken in 64 bits, so it neither throws nor wraps
			// on large arguments.
			int x = checked((int)((long)draws * successStates / population));

			total++;
			if (x == successes) matched++;

			double previous = 1.0;
			bool converged = false;
			// Past e = draws the factor draws-e+1 becomes 0, so the term drops to zero and the
			// loop stops even though only successStates bounds it.
			for (int e = x + 1; !converged && e <= successStates; e = checked(e + 1))
			{
				double current = previous * ((double)(draws) - e + 1) * ((double)(successStates) - e + 1) / ((double)(e) * (double)(population - draws - successStates + e));
				total += current;

				if (e == successes) matched += current;

				if (current <= epsilon) converged = true;
				previous = current;
			}

			previous = 1;
			converged = false;
			for (int e = x - 1; !converged && e >= 0; e = checked(e - 1))
			{
				// At the lowest possible count the factor population-draws-successStates+e+1
				// reaches 0, which ends the walk before it leaves the valid range.
				double current = previous * (e + 1) * ((double)(population) - draws - successStates + e + 1) / ((double)(draws - e) * (double)(successStates - e));
				total += current;

				if (e == successes) matched += current;

				if (current <= epsilon) converged = true;
				previous = current;
			}

			return matched / total;
		}

		private static double FillDictionary(int successes, int draws, int successStates, int population)
		{
			return SparkleUser.OnInlineField(successStates, successes) * checked(SparkleUser.OnInlineField(population - successStates, draws - successes)) / SparkleUser.OnInlineField(population, draws);
		}

		internal override object Evaluate(TParsedTokenList svc, TFormulaCellContext provider, TRangeAggregator ctx, TEvalState d, TEvaluationId watcher)
		{
			object x = svc.EvaluateNext(provider, d, watcher);
			if (x is TFlxFormulaErrorValue) return x;
			if (!TParsedToken.SpecTestSub(x, out int x2, out TFlxFormulaErrorValue et)) return et;
			if (x2 < 0) return TFlxFormulaErrorValue.ErrNum;

			object x3 = svc.EvaluateNext(provider, d, watcher);
			if (x3 is TFlxFormulaErrorValue) return x3;
			if (!TParsedToken.SpecTestSub(x3, out int x4, out et)) return et;
			if (x4 < 0 || x4 > x2) return TFlxFormulaErrorValue.ErrNum;

			object x5 = svc.EvaluateNext(provider, d, watcher);
			if (x5 is TFlxFormulaErrorValue) return x5;
			if (!TParsedToken.SpecTestSub(x5, out int x6, out et)) return et;
			if (x6 < 0 || x6 > x2) return TFlxFormulaErrorValue.ErrNum;

			object x7 = svc.EvaluateNext(provider, d, watcher);
			if (x7 is TFlxFormulaErrorValue) return x7;
			if (!TParsedToken.SpecTestSub(x7, out int x8, out et)) return et;
			if (x8 < 0 || x8 > Math.Min(x6, x4) || x8 < Math.Max(0, checked(x6 - x2 + x4))) return TFlxFormulaErrorValue.ErrNum;

			// Only populations of at least 1030 reach DwordDivMod, so its division by population
			// never sees 0.
			if (x2 >= 1030) return DwordDivMod(x8, x6, x4, x2);

			return FillDictionary(x8, x6, x4, x2);
		}
	}
}
