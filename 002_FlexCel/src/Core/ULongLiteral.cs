/*
 * Provides the gamma-function numerics behind a gamma-distribution function. ClearOrderBy gives
 * Γ(x), ItemQuestion2 its Stirling form for large x, GetTooltip ln|Γ(x)|, InactiveIf the
 * regularized lower incomplete gamma P(a, x), and DependsOnMsmq its complement Q(a, x). InactiveIf
 * and DependsOnMsmq call each other under opposite conditions, so each hands off to the other at
 * most once. Numbers reuses InactiveIf and GetTooltip for its inverse search.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
#pragma warning disable 1591

	internal sealed class ULongLiteral: Article
	{
		internal ULongLiteral(TParsedTokenKind op, TFunctionAndCache children): base(4, op, children)
		{
			
		}
		
		/// <summary>
		/// Reduces x into [2, 3) using Γ(x+1) = x·Γ(x), keeping the accumulated factor in num1. It
		/// then multiplies by a ratio of two table-based evaluations at x − 2. Example: 4.5 steps
		/// down to 3.5 and then 2.5, with num1 = 3.5·2.5 = 8.75, so Γ(4.5) = 8.75·Γ(2.5).
		/// </summary>
		internal static double ClearOrderBy(double suspend)
		{
			double[] p = {
				 1.60119522476751861407E-4,
				 1.19135147006586384913E-3,
				 1.04213797561761569935E-2,
				 4.76367800457137231464E-2,
				 2.07448227648435975150E-1,
				 4.94214826801497100753E-1,
				 9.99999999999999996796E-1};
			double[] q = {
				-2.31581873324120129819E-5,
				 5.39605580493303397842E-4,
				-4.45641913851797240494E-3,
				 1.18139785222060435552E-2,
				 3.58236398605498653373E-2,
				-2.34591795718243348568E-1,
				 7.14304917030273074085E-2,
				 1.00000000000000000320E0};

			
            double a = Math.Abs(suspend);

            // When |x| is above 33, a positive x goes straight to Stirling. A negative x uses the
            // reflection Γ(−a) = −π/(a·sin(πa)·Γ(a)), taking the distance to the nearest integer
            // for the sine and the parity of floor(a) for the sign. A negative integer is a pole
            // and returns NaN.
            if (a > 33.0) 
            {
                if (suspend < 0.0) 
                {
                    double floorA = Math.Floor(a);
                    if(floorA == a) return Double.NaN;
                    double num = a - floorA;
                    if (num > 0.5) 
                    {
                        floorA += 1.0;
                        num = a - floorA;
                    }
				
                    num = a * Math.Sin(Math.PI * num);
                    if (num == 0.0)
                    {
                        return Double.PositiveInfinity;
                    }
                    num = Math.Abs(num);
                    num = System.Math.PI / (num * ItemQuestion2(a));
                    return Math.Floor(a) % 2 == 0 ? -num : num;
                }
                return ItemQuestion2(suspend);
            }

            double num1 = 1.0;
            
            while (suspend >= 3.0) 
            {
                suspend -= 1.0;
                num1 *= suspend;
            }

            while (suspend < 0.0) 
            {
				if(suspend == 0.0) return Double.PositiveInfinity;
				// Within 1e-9 of zero, the loop stops and returns num1 / ((1 + c·x)·x) with the
				// fixed constant c, rather than stepping x across zero. Exactly zero is a pole and
				// returns +∞.
				if(suspend > -1.0E-9) return (num1 / ((1.0 + 0.5772156649015329 * suspend) * suspend));
                num1 /= suspend;
                suspend += 1.0;
            }
            while (suspend < 2.0) 
            {
				if(suspend == 0.0) return Double.PositiveInfinity;
				if(suspend < 1.0E-9) return (num1 / ((1.0 + 0.5772156649015329 * suspend) * suspend));
                num1 /= suspend;
                suspend += 1.0;
            }
            // Landing exactly on 2 means the result is num1 itself. For example, x = 3 steps down
            // once to 2 with num1 = 2.
            if (suspend == 2.0 || suspend == 3.0) return num1;

            suspend -= 2.0;
            double num2 = GenerateProcId(p, suspend);
            a = GenerateProcId(q, suspend);
            return num1 * num2 / a;
        }

        /// <summary>
        /// Computes Stirling's formula √(2π)·x^(x−0.5)·e^−x, corrected by w = 1 +
        /// (1/x)·GenerateProcId(s, 1/x). ClearOrderBy only calls it with arguments above 33.
        /// </summary>
        private static double ItemQuestion2(double RemainingSeats)
        {
            double[] s = {
                 7.87311395793093628397E-4,
                -2.29549961613378126380E-4,
                -2.68132617805781232825E-3,
                 3.47222221605458667310E-3,
                 8.33333333333482257126E-2 };
         
            double num;
            double w = 1 / RemainingSeats;
            double ypred = Math.Exp(RemainingSeats);
            
            //  Use the Stirling formula to calculate the gamma
            //  function.  
            w = 1.0 + w * GenerateProcId(s, w);
            // Above this point, x^(x−0.5) is formed as num·(num/e^x) with num = x^(x/2 − 0.25). No
            // intermediate value ever holds the full power before the division by e^x.
            if (RemainingSeats > 143.01608)
            {
                num = Math.Pow(RemainingSeats, 0.5 * RemainingSeats - 0.25);
                ypred = num * (num / ypred);        
            }
            else
            {
                ypred = Math.Pow(RemainingSeats, RemainingSeats - 0.5) / ypred;        
            }
            ypred = System.Math.Sqrt(2 * System.Math.PI) * ypred * w;
            return ypred;
        }

        /// <summary>
        /// Computes P(a, x) by a series: e^(a·ln x − x − lnΓ(a)) / a times 1 + x/(a+1) +
        /// x²/((a+1)(a+2)) + …, stopping once a term is no larger than BuildAndQuery() relative to
        /// the sum. A zero or negative a or x gives 0. Example: a = 1 and x = 0.5 give 0.5·e^−0.5 ≈
        /// 0.303 times a sum of about 1.297, which is about 0.393, equal to 1 − e^−0.5.
        /// </summary>
        internal static double InactiveIf(double NominalType, double IsFirstPage)
        {
            if(IsFirstPage <= 0 || NominalType <= 0) return 0;
			if (IsFirstPage > 1 && IsFirstPage > NominalType) return 1 - DependsOnMsmq(NominalType, IsFirstPage); //Avoid loss precision on converging series.

            double num = NominalType * Math.Log(IsFirstPage) - IsFirstPage - GetTooltip(NominalType);
            num = Math.Exp(num);
            double num2 = NominalType;
            double num3 = 1.0;
            double num4 = 1.0;
            double num5 = BuildAndQuery();
            do
            {
                num2 += 1.0;
                num3 *= IsFirstPage / num2;
                num4 += num3;
            }
            while ((num3 / num4) > num5);

            return num4 * num / NominalType;
        }

        
        /// <summary>
        /// Computes Q(a, x) by a continued fraction whose successive convergents num7/num8 are
        /// compared. The loop ends when the relative change num12 falls within BuildAndQuery(), and
        /// a zero denominator sets num12 to 1 to force another step. A zero or negative a or x
        /// gives 1. An x below 1 or below a is computed as 1 − P instead.
        /// </summary>
        public static double DependsOnMsmq(double MacKey, double EpochNumber)
        {
            if(EpochNumber <= 0 || MacKey <= 0) return 1;

            if (EpochNumber < 1.0 || EpochNumber < MacKey)
            {
                return 1.0 - InactiveIf(MacKey, EpochNumber);
            }
			//Use the Legendre continued fraction.
            double num = MacKey * Math.Log(EpochNumber) - EpochNumber - GetTooltip(MacKey);
            num = Math.Exp(num);

            double num2 = 1.0 - MacKey;
            double num3 = EpochNumber + num2 + 1.0;
            double num4 = 0.0;
            double num5 = 1.0;
            double num6 = EpochNumber;
            double num7 = EpochNumber + 1.0;
            double num8 = num3 * EpochNumber;
            double num9 = num7 / num8;

            double num10 = BuildAndQuery();
            double num12;

            do
            {
                double num13;
                num4 += 1.0;
                num2 += 1.0;
                num3 += 2.0;
                double num14 = num2 * num4;
                double num15 = num7 * num3 - num5 * num14;
                double num16 = num8 * num3 - num6 * num14;
                if (num16 != 0.0)
                {
                    num13 = num15 / num16;
                    num12 = Math.Abs((num9 - num13) / num13);
                    num9 = num13;
                }
                else
                {
                    num12 = 1.0;
                }

                num5 = num7;
                num7 = num15;
                num6 = num8;
                num8 = num16;
                // All four recurrence terms are scaled by the same factor, which keeps them from
                // overflowing without changing the ratio the fraction converges to.
                if (Math.Abs(num15) > 4.503599627370496E+15)
                {
                    num5 *= 2.220446049250313E-16;
                    num7 *= 2.220446049250313E-16;
                    num6 *= 2.220446049250313E-16;
                    num8 *= 2.220446049250313E-16;
                }
            } while (num12 > num10);

            return num9 * num;
        }

        /// <summary>
        /// Computes ln|Γ(x)| in three ranges. Below −34 it uses reflection from lnΓ(−x), returning
        /// +∞ at integers. Below 13 it uses the same reduction to [2, 3) as ClearOrderBy and adds a
        /// table-based correction to the log of the absolute product, returning at once if the
        /// product becomes infinite. Otherwise it uses Stirling's log series (x − 0.5)·ln x − x +
        /// ln√(2π), with no correction above 1e8 and a fixed three-term correction from 1000.
        /// </summary>
        public static double GetTooltip(double OpenFailed)
        {
            
            double[] c = {
				8.11614167470508450300E-4, 
				-5.95061904284301438324E-4,
				7.93650340457716943945E-4,
				-2.77777777730099687205E-3,
				8.33333333333331927722E-2};
 
            double[] d = {
			    -1.3782515256912085258575E3, 
                -3.8801631513463783217841E4,
				-3.31612992738871199052E5,
				-1.16237097492762307383E6,
				-1.72173700820839662146E6,
				-8.53555664245765465627E5};
            double[] e = { 
				-3.5181570143652345156441E2, 
				-1.70642106651881159223291E4,
				-2.20528590553854454839373E5,
				-1.13933444367982507207841E6,
				-2.53252307177582951285463E6,
				-2.01891141433532773231324E6};

            if (OpenFailed < -3.4e+01) 
            {
                double num = -OpenFailed;
                double num2 = GetTooltip(num);
                double num3 = Math.Floor(num);
                if (num3 == num) return Double.PositiveInfinity;

                double num4 = num - num3;
                if (num4 > 0.5) 
                {
                    num3 += 1.0;
                    num4 = num3 - num;
                }
                num4 = num * Math.Sin(System.Math.PI * num4);
                if (num4 == 0.0) 
                {
                    return Double.PositiveInfinity;
                }
                num4 = (Math.Log(System.Math.PI) - Math.Log(num4)) - num2;

                return num4;
            }
            if (OpenFailed < 1.3e+01) 
            {
                double num8 = 1.0;
                while (OpenFailed >= 3.0) 
                {
                    OpenFailed -= 1.0;
                    num8 *= OpenFailed;
                }
                while (OpenFailed < 2.0) 
                {
                    num8 /= OpenFailed;
                    if(Double.IsInfinity(num8)) return num8;
                    OpenFailed += 1.0;
                }
                if (num8 < 0.0) 
                {
                    num8 = -num8;
                }
                if (OpenFailed == 2.0) 
                {
                    return Math.Log(num8);
                }
                OpenFailed -= 2.0;
                double num9 = OpenFailed * GenerateProcId(d, OpenFailed) / SetRenderers(e, OpenFailed);

                return Math.Log(num8) + num9;
            }

            double num5 = (OpenFailed - 0.5) * Math.Log(OpenFailed) - OpenFailed + Math.Log(Math.Sqrt(2 * System.Math.PI));
            if(OpenFailed > 1E8) return num5;

            double num7 = 1.0 / (OpenFailed * OpenFailed);
            if(OpenFailed >= 1000.0) num5 += ((((7.9365079365079365079365E-4 * num7) - 2.7777777777777777777778E-3) * num7) +0.0833333333333333333333) / OpenFailed;
            else num5 += GenerateProcId(c, num7) / OpenFailed;
            return num5;
        }


        /// <summary>
        /// Arguments are read in order: the flag, a scale n &gt; 0, a shape p &gt; 0, and x = r ≥
        /// 0. Example: shape 1, scale 2 and x 2 give a density of e^−1/2 ≈ 0.184 and a cumulative
        /// P(1, 1) ≈ 0.632. At r = 0 with a shape below 1, Math.Pow gives +∞, so the result is
        /// #NUM!.
        /// </summary>
        internal override object Evaluate(TParsedTokenList context, TFormulaCellContext args, TRangeAggregator stack, TEvalState culture, TEvaluationId xArgs)
        {
            bool accumulate;
            object cumulativeArg = context.EvaluateNext(args, culture, xArgs);
            if (cumulativeArg is TFlxFormulaErrorValue) return cumulativeArg;
            if (!TParsedToken.UpdateSeats(cumulativeArg, out accumulate)) return TFlxFormulaErrorValue.ErrValue;
			
			double n;
			object o = context.EvaluateNext(args, culture, xArgs);
			if (o is TFlxFormulaErrorValue) return o;
			if (!TParsedToken.Whitespace(o, out n, args.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			if (n <= 0) return TFlxFormulaErrorValue.ErrNum;
			
			double p;
			object q = context.EvaluateNext(args, culture, xArgs);
			if (q is TFlxFormulaErrorValue) return q;
			if (!TParsedToken.Whitespace(q, out p, args.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			if (p <= 0) return TFlxFormulaErrorValue.ErrNum;
			
			double r;
			object s = context.EvaluateNext(args, culture, xArgs);
			if (s is TFlxFormulaErrorValue) return s;
			if (!TParsedToken.Whitespace(s, out r, args.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			if (r < 0) return TFlxFormulaErrorValue.ErrNum;
			
			double result;
			
			if (accumulate)
			{
				result = InactiveIf(p, r/n);
                if (Double.IsInfinity(result) || Double.IsNaN(result)) return TFlxFormulaErrorValue.ErrNum;
				return result;
			}

			//f(x)=x^(shape-1) * exp(-x/scale) / (scale^shape * gamma(shape));
			result = Math.Pow(r, p - 1) * Math.Exp(-r / n) / Math.Pow(n, p) / ClearOrderBy(p);
			if (Double.IsInfinity(result) || Double.IsNaN(result)) return TFlxFormulaErrorValue.ErrNum;
			return result;

        }
    }
#pragma warning restore 1591
}
