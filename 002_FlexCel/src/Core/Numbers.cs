/*
 * Inverts the gamma cumulative distribution. Evaluate reads a scale, a shape and a probability,
 * and CleanUp searches for the x at which ULongLiteral.InactiveIf(shape, x/scale) equals that
 * probability. The search mixes Newton steps with bisection inside a narrowing bracket. A NaN or
 * infinite result becomes #NUM!.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
#pragma warning disable 1591

	internal sealed class Numbers: Article
	{
		internal Numbers(TParsedTokenKind op, TFunctionAndCache children): base(3, op, children)
		{

		}

		/// <summary>
		/// The bracket [lowerBound, upperBound] holds x values whose probabilities, lowerEstimate
		/// and upperEstimate, lie below and above pp. The starting guess is nu·(1 − z − g·√z)³·n,
		/// with z = 1/(9·nu) and g = GetSomeValue(pp). The search gives up with NaN after 100
		/// iterations.
		/// </summary>
		internal static double CleanUp(double nu, double pp, double n)
		{
			double lowerBound = 0;
			double lowerEstimate = 0;
			double upperBound = double.MaxValue;
			double upperEstimate = 1;

			double EPS = BuildAndQuery();
			double levelP = 1.0E-14;
            
			double z = 1 / (9 * nu);
			double GFdata = 1 - z - GetSomeValue(pp) * Math.Sqrt(z);
			double estimate = nu * GFdata * GFdata * GFdata * n;
            
			double logGammaAPlusB = ULongLiteral.GetTooltip(nu);

			for (int i = 0; i < 100; i++)
			{
				if (estimate <= lowerBound || estimate >= upperBound)
				{
					// While there is no upper bound yet, x steps up from lowerBound + 1 by factors
					// of 1.0625, 1.125, 1.25, 1.5, 2, 3 and so on (sum doubles each time) until
					// the probability reaches pp. The search then bisects.
					if (upperBound == double.MaxValue)
					{
						double sum = 0.0625;
						double oldLow = lowerBound + 1;
						double newLow = pp - 1;
						while (newLow < pp)
						{
							newLow = ULongLiteral.InactiveIf(nu, oldLow / n);
							if (newLow < pp)
							{
								lowerBound = oldLow;
								oldLow = (1 + sum) * oldLow;
								sum += sum;
							}
						}
						upperBound = oldLow;
					}
					estimate = (lowerBound + upperBound) / 2;
				}
				// An estimate equal to a bound means the bracket cannot shrink any further, so
				// that estimate is returned.
				if (estimate == lowerBound || estimate == upperBound) return estimate;

				GFdata = ULongLiteral.InactiveIf(nu, estimate / n);
				if (System.Math.Abs((GFdata - pp) / pp) < levelP) return estimate;
                
				// A probability outside the bracket's own probabilities breaks the monotone order
				// the search depends on, so the search returns NaN.
				if (GFdata < lowerEstimate || GFdata > upperEstimate) return Double.NaN;
				if (GFdata < pp)
				{
					lowerBound = estimate;
					lowerEstimate = GFdata;
				}
				else
				{
					upperBound = estimate;
					upperEstimate = GFdata;
				}
                
				// z is the log of the gamma density at x/n. The Newton step subtracts (F − pp)
				// divided by the slope, and the slope is that density divided by n.
				z = (nu - 1) * Math.Log(estimate / n) - estimate / n - logGammaAPlusB;
				// Below this log value, exp(z) is too small to give a usable Newton step, so the
				// code bisects instead.
				if (z > -709.782712893384)
				{
					z = -Math.Exp(z);
					double diff = (GFdata - pp) / z * n;
					if (Math.Abs(diff / estimate) < EPS) return estimate;
					estimate += diff;
				}
				else
				{
					estimate = (lowerBound + upperBound) / 2;
				}
			}

			return Double.NaN;
		}


		internal override object Evaluate(TParsedTokenList context, TFormulaCellContext args, TRangeAggregator stack, TEvalState culture, TEvaluationId xArgs)
		{
			double r;
			object scaleArg = context.EvaluateNext(args, culture, xArgs);
			if (scaleArg is TFlxFormulaErrorValue) return scaleArg;
			if (!TParsedToken.Whitespace(scaleArg, out r, args.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			if (r <= 0) return TFlxFormulaErrorValue.ErrNum;

			double b;
			object c = context.EvaluateNext(args, culture, xArgs);
			if (c is TFlxFormulaErrorValue) return c;
			if (!TParsedToken.Whitespace(c, out b, args.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			if (b <= 0) return TFlxFormulaErrorValue.ErrNum;

			double a;
			object i = context.EvaluateNext(args, culture, xArgs);
			if (i is TFlxFormulaErrorValue) return i;
			if (!TParsedToken.Whitespace(i, out a, args.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			if (a < 0 || a > 1) return TFlxFormulaErrorValue.ErrNum;

			double t = CleanUp(b, a, r);
			if (Double.IsInfinity(t) || Double.IsNaN(t)) return TFlxFormulaErrorValue.ErrNum;
			return t;
		}
	}

#pragma warning restore 1591
}
