/*
 * Finds the x at which Schedule.CreateBuilder(nu, x/scale) reaches a given probability, and
 * exposes that search as a three-argument formula function. Evaluate validates the arguments and
 * calls PartialReset. PartialReset mixes Newton steps with bisection inside a bracket, widening
 * the bracket upward while no upper bound is known yet.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class ArrayCreation: Article
	{
		internal ArrayCreation(TParsedTokenKind units, TFunctionAndCache allVariables): base(3, units, allVariables){}

		/// <summary>
		/// Returns NaN if 100 steps pass without convergence. lower and pu bracket the root, and
		/// plo and ph hold CreateBuilder's value at those ends; pu equal to Double.MaxValue means
		/// no upper bound has been found yet.
		/// </summary>
		internal static double PartialReset(double nu, double prob, double scale)
		{ 
			double maxstep = 100;
			double lower = 0;
			double plo = 0;
			double pl;
			double pu = Double.MaxValue;
			double ph;
			double lgm;
			double x;

			ph = 1;
			double tol = Article.StoreValue(); /* Relative error tolerance */
            double eps = 1e-14;	/* Convergence criterion */

			// Calculate initial guess for inverse gamma distribution.
			double a = 1/(9*nu);
			x = 1 - a - Article.LongDateTest(prob)*Math.Sqrt(a);
			x = nu*x*x*x*scale;
    
			lgm = Schedule.AsJson(nu);

			for(int i = 0; i < maxstep; i++) 
			{
				if (x <= lower || x >= pu) 
				{
					// Widening starts from lower+1; each probe that stays below prob raises lower
					// and multiplies the probe by 1+xx, with xx doubling, giving 1, 1.0625,
					// 1.1953, 1.4941 and so on until CreateBuilder reaches prob.
					if (pu == Double.MaxValue)
					{
						double xx = 0.0625;
						double lowerTemp = lower+1;
						pl = prob - 1;
						
						while(pl<prob)
						{
							pl = Schedule.CreateBuilder(nu, (lowerTemp/scale));
							if (pl < prob)
							{
								lower = lowerTemp;
								lowerTemp = (1 + xx) * lowerTemp;
								xx += xx;
							}
						}
						pu = lowerTemp;
					}
	
					x = (lower+pu)/2;
				}
    
				if (x == lower || x == pu)
					return x;

				pl = Schedule.CreateBuilder(nu, (x/scale));
    
				if(Math.Abs((pl-prob)/prob)<eps)
					return x;
    
				// P is monotone in x, so a value of P outside the bracket comes from its rounding
				// (about 1E-14 relative for a large nu, above eps): the bracket has closed in on the
				// root as far as P can tell.
				if (pl < plo || pl > ph) 
					return x;
    
				if (pl < prob) 
				{
					lower = x;
					plo = pl;
				}
				else 
				{
					pu = x;
					ph = pl;
				}

				// Calcuales x ussing Newton Raphson method
				a = (nu - 1) * Math.Log(x/scale) - x/scale - lgm;
				
				// a is the log of the gamma density at x/scale, so hlp is -(pl-prob) divided by
				// CreateBuilder's slope in x; at or below this bound the exponential is not formed
				// and the bracket midpoint is used instead.
				if(a > -709.782712893384)
				{
					a = -Math.Exp(a);
					double hlp = (pl - prob)/a*scale;
					if (Math.Abs(hlp / x) < tol) return x;
					x = x + hlp;
				}
				else
				{
					x = (lower+pu)/2;
				}
			}
    
			return Double.NaN; // didn't converge
		}

		internal override object Evaluate(TParsedTokenList client, TFormulaCellContext state, TRangeAggregator cancellationToken, TEvalState skip, TEvaluationId rows)
		{
			double dNu;
			object oNu = client.EvaluateNext(state, skip, rows);
			if (oNu is TFlxFormulaErrorValue) return oNu;
			if(!TParsedToken.Whitespace(oNu, out dNu, state.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			if (dNu <= 0) return TFlxFormulaErrorValue.ErrNum;

			double dScale;
			object oScale = client.EvaluateNext(state, skip, rows);
			if (oScale is TFlxFormulaErrorValue) return oScale;
			if(!TParsedToken.Whitespace(oScale, out dScale, state.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			if (dScale <= 0) return TFlxFormulaErrorValue.ErrNum;

			double dProb;
			object oProb = client.EvaluateNext(state, skip, rows);
			if (oProb is TFlxFormulaErrorValue) return oProb;
			if(!TParsedToken.Whitespace(oProb, out dProb, state.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			if (dProb < 0 || dProb > 1) return TFlxFormulaErrorValue.ErrNum;

			// PartialReset receives the second value read as its first parameter and the first
			// value read as its third; NaN from non-convergence, or any infinity, becomes #NUM!.
			double resultado = PartialReset(dScale, dProb, dNu);
			if (Double.IsInfinity(resultado) || Double.IsNaN(resultado)) return TFlxFormulaErrorValue.ErrNum;
			return resultado;
		}
	}
}
