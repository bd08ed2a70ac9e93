/*
 * Formula function over four whole numbers all, n2, n1 and i, read in that order. Below all = 1030
 * it returns a ratio of Endpoint.EvenHourDate values; from 1030 up, DeleteFromSEL builds a
 * probability from ratios of neighbouring terms.
 */
using System;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class VisualLineText: Article
	{
		internal VisualLineText(int paramCount, TParsedTokenKind parameters, TFunctionAndCache range): base(paramCount, parameters, range){}

		/// <summary>
		/// Starts at the term for x = n2*n1/all with weight 1, walks up and down multiplying by the
		/// ratio to the next term, and divides i's weight by the sum of all weights, so no large
		/// coefficient is ever formed. Each walk stops once a term is at most 1e-12; if i lies
		/// beyond that cutoff the result is 0.
		/// </summary>
		internal static double DeleteFromSEL(int i, int n1, int n2, int all)
		{ 
			double total = 0;
			double valueWeWant = 0;
			double lim = 1e-12;

			// The long cast keeps n2*n1 from overflowing int; for all = 2000, n1 = 100 and n2 = 50
			// the start is 5000/2000 = 2 after integer division.
			int start = checked((int)((long)n2 * n1 / all));
			total += 1;
			if(start == i) valueWeWant += 1;
			double ck = 1;
			bool done = false;
			// When n1 < n2, the factor n1-x+1 reaches zero at x = n1+1, so that term is 0 and ends
			// the walk before the n2 bound.
			for (int x = start + 1; x <= n2 && !done; x = checked(x + 1))
			{
				double tmp = ck * (n1-x+1) * (n2 - x + 1) / ((double)x * checked(all - n1 - n2 + x));
				total += tmp;
				if (x == i) valueWeWant += tmp;
				if (tmp <= lim) done = true;
				ck = tmp;
			}

			ck = 1;
			done = false;
			for (int x = start - 1; x >= 0 && !done; x = checked(x - 1))
			{
				double tmp = ck * (x + 1) * (all - n1 - n2 + x + 1) / checked((double)(n1 - x) * (n2 - x));
				total += tmp;
				if (x == i) valueWeWant += tmp;
				if (tmp <= lim) done = true;
				ck = tmp;
			}
			
			return valueWeWant / total;
		}
		
		private static double ScalePoint(int i, int n1, int n2, int all)
		{
			return Endpoint.EvenHourDate(n2, i) * checked(Endpoint.EvenHourDate(all - n2, n1 - i) / Endpoint.EvenHourDate(all, n1));
		}

		internal override object Evaluate(TParsedTokenList client, TFormulaCellContext state, TRangeAggregator cancellationToken, TEvalState skip, TEvaluationId rows)
		{
			int all;
			object oM = client.EvaluateNext(state, skip, rows);
			if (oM is TFlxFormulaErrorValue) return oM;
			TFlxFormulaErrorValue err;
			if(!TParsedToken.SpecTestSub(oM, out all, out err)) return err;
			if (all < 0) return TFlxFormulaErrorValue.ErrNum;

			int n2;
			object oN2 = client.EvaluateNext(state, skip, rows);
			if (oN2 is TFlxFormulaErrorValue) return oN2;
			if(!TParsedToken.SpecTestSub(oN2, out n2, out err)) return err;
			if (n2 < 0 || n2 > all) return TFlxFormulaErrorValue.ErrNum;

			int n1;
			object oN1 = client.EvaluateNext(state, skip, rows);
			if (oN1 is TFlxFormulaErrorValue) return oN1;
			if(!TParsedToken.SpecTestSub(oN1, out n1, out err)) return err;
			if (n1 < 0 || n1 > all) return TFlxFormulaErrorValue.ErrNum;
			
			int i;
			object oI = client.EvaluateNext(state, skip, rows);
			if (oI is TFlxFormulaErrorValue) return oI;
			if(!TParsedToken.SpecTestSub(oI, out i, out err)) return err;
			// i must lie between max(0, n1+n2-all) and min(n1, n2); any other value gives #NUM!.
			if (i < 0 || i > Math.Min(n1, n2) || i < Math.Max(0, checked(n1 - all + n2)))
				return TFlxFormulaErrorValue.ErrNum;

			if (all >= 1030) return DeleteFromSEL(i, n1, n2, all);
			return ScalePoint(i, n1, n2, all);
		}
	}
}
