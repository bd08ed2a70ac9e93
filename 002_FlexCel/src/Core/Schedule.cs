/*
 * Gamma-function numerics and a gamma-distribution formula function. HasEvents computes the gamma
 * function and AsJson its logarithm. Both shift the argument into a small interval while keeping a
 * running product, switch to a Stirling series for large arguments, and use reflection for large
 * negative ones. CreateBuilder (the lower regularized incomplete gamma, by series) and
 * GetValidTypes (its complement, by continued fraction) hand each other the region where the other
 * converges. Evaluate combines them into a four-argument function.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class Schedule: Article
	{
		internal Schedule(TParsedTokenKind parameters, TFunctionAndCache range): base(4, parameters, range){}

		internal static double HasEvents(double x)
		{

			double[] p={
						  0.16011952247675185E-03,
						  0.11913514700658638E-02,
						  0.10421379756176158E-01,
						  0.47636780045713720E-01,
						  0.20744822764843598E+00,
						  0.49421482680149710E+00,
						  0.10000000000000000E+01
					  };

			double[] q={
						  -0.23158187332412014E-04, 
						  0.53960558049330344E-03,
						  -0.44564191385179729E-02,
						  0.11813978522206043E-01,
						  0.35823639860549865E-01,
						  -0.23459179571824335E+00,
						  0.71430491703027300E-01,
						  0.10000000000000000E+01
					  };

			double y, z;

			double sgngam = 1;
			y = Math.Abs(x); // x can be negative
			// Above 33 in magnitude the Stirling form in HistCount is used; a large negative x
			// goes through reflection, and a negative integer returns NaN.
			if (y>33)
			{ // use asymptotic formula if argument is large
				if (x < 0)
				{
					double w = Math.Floor(y);

					if(w==y) // integer => singularidad
						return Double.NaN;

					z = y - w;
					if (z > 0.5)
					{
						w = w + 1;
						z = y - w;
					}
					z = y * Math.Sin(Math.PI * z);
					if (z==0) // asymptote
						return Double.PositiveInfinity;

					z = Math.Abs(z);

					z = Math.PI / (z * HistCount(y));

					// The sign from the reflection follows the parity of the floor of |x|: an even
					// floor gives a negative result.
					if (Math.Floor(y) % 2 == 0) sgngam = -1;
					return sgngam * z; 
				}
				return(HistCount(x));
			}

			z = 1;
			// Shifts x down into [2, 3] while multiplying z by each new x: HasEvents(4.5) leaves x
			// = 2.5 and z = 3.5*2.5 = 8.75, then multiplies by the rational value at 0.5, about
			// 11.63; HasEvents(5) ends at x = 2 with z = 24.
			while(x >= 3)
			{
				x = x - 1;
				z = z * x;
			}

			while(x < 0)
			{ // X < 0
				if(x == 0)
				{ // asymptote
					return Double.PositiveInfinity;
				}

				if(x > -1e-9)
				{
					return z / ((1 + 0.5772156649015329 * x) * x);
				}
				z = z / x;
				x = x+1;
			}

			while(x < 2)
			{ // 0 <= X < 2
				if(x == 0)
				{
					return Double.PositiveInfinity;
				}

				if(x < 1e-9)
				{
					return z / ((1 + 0.5772156649015329 * x) * x);
				}

				z = z / x;
				x = x + 1;
			}
			if((x == 2) || (x == 3))
			{
				return z;
			}

			// 2 < x < 3

			x -= 2;
			double pp = Article.ToVendor(p, x);
			double qq = Article.ToVendor(q, x);
			
			return z * pp / qq;
		}

		/// <summary>
		/// Stirling approximation for large x: x^(x-0.5)*e^-x times a constant and a correction
		/// series in 1/x. Above 143.01608 the power is formed as two factors of x^(0.5x-0.25), so
		/// neither factor overflows before the division by e^x.
		/// </summary>
		private static double HistCount(double x)
		{ 
			double[] p = { 
							 7.87311395793093628397E-4,
							 -2.29549961613378126380E-4,
							 -2.68132617805781232825E-3,
							 3.47222221605458667310E-3,            
							 8.33333333333482257126E-2,
						 };
			double w = 1/x;
			double y = Math.Exp (x);

			w = 1 + w*Article.ToVendor(p, w);

			if (x > 143.01608) 
			{ 
				double v = Math.Pow(x, 0.5*x - 0.25);
				y = v * (v / y);
			} 
			else 
			{
				y = Math.Pow(x, x - 0.5) / y;
			}
			y = 2.50662827463100050242 * y * w;
			return y;
		}

		internal static double CreateBuilder(double a, double x)
		{ 
			// regularized incomplete gamma pfunction
			if( x <= 0 || a <= 0) return 0.0;

			// The mutual delegation stops after one hop: this method hands off only when x > 1 and
			// x > a, and GetValidTypes hands back only when x < 1 or x < a, which then cannot
			// hold.
			if( x > 1.0  &&  x > a ) return 1.0-GetValidTypes(a,x);
	
			double arg = a * Math.Log(x) - x - AsJson(a);

			arg = Math.Exp(arg);

			double r = a;
			double c = 1.0;
			double ans = 1.0;
			double tol = Article.StoreValue();
			// Sums x^n/((a+1)...(a+n)) and stops once the newest term is at most StoreValue()
			// times the running sum.
			do
			{
				r += 1.0;
				c *= x/r;
				ans += c;
			}
			while( c/ans > tol );

			return ans * arg/a;
		}

		public static double GetValidTypes(double a, double x)
		{ 
			// Complemented incomplete gamma pfunction

			double arg;
			double yc;
			double ans, r, t;
			double y;
			double pk, qk;
			double p0, p1, q0, q1;
			double big;
			double tol;
			double biginv;

			if(x <= 0 || a <= 0)
				return 1.0;

			if(x < 1.0 || x < a)
				return 1.0-CreateBuilder(a, x);

			arg = a * Math.Log(x) - x - AsJson(a);

			arg = Math.Exp(arg);

			yc = 1.0 - a;
			y = x + yc + 1.0;
			t = 0.0;

			p0 = 1.0;
			q0 = x;
			p1 = x + 1.0;
			q1 = y * x;
			ans = p1/q1;
			big = 4.503599627370496E15;
			biginv = 2.220446049250313E-16;

			tol = Article.StoreValue();
			double frac;
			do
			{
				double fac;

				t += 1.0;
				yc += 1.0;
				y += 2.0;
				fac = yc * t;

				pk = p1 * y - p0 * fac;
				qk = q1 * y - q0 * fac;
				// A zero denominator keeps ans and forces frac = 1, so the loop runs again.
				if (qk != 0.0)
				{
					r = pk/qk;
					frac  = Math.Abs((ans-r)/r);
					ans = r;
				}
				else
				{
					frac = 1.0;
				}

				p0 = p1;
				p1 = pk;
				q0 = q1;
				q1 = qk;
				// When |pk| exceeds big, all four convergent terms are scaled by biginv together,
				// which leaves pk/qk unchanged while keeping them from overflowing.
				if(Math.Abs(pk) > big)
				{
					p0 *= biginv; p1 *= biginv;
					q0 *= biginv; q1 *= biginv;
				}
				
			}
			while( frac > tol );

			return ans * arg;
		}


		public static double AsJson(double xx)
		{ 
			double[] a={8.11614167470508450300E-4,
						  -5.95061904284301438324E-4,
						  7.93650340457716943945E-4,
						  -2.77777777730099687205E-3,
						  8.33333333333331927722E-2};

			double[] b={
						   -1378.25152569120859100,
						   -38801.6315134637840924,
						   -331612.992738871184744,
						   -1162370.97492762307383,
						   -1721737.00820839662146,
						   -853555.664245765465627
					   };
		
			double[] c={
						   -351.815701436523470549,
						   -17064.2106651881159223,
						   -220528.590553854454839,
						   -1139334.44367982507207,
						   -2532523.07177582951285,
						   -2018891.41433532773231
					   };
		
			double q;
			double p, z;

			// Below -34, ln Γ comes from reflection using ln Γ(-xx); negative integers and a zero
			// sine give positive infinity.
			if( xx < -34.0 )
			{
				q = -xx;
				p = AsJson(q);
				double w = Math.Floor(q);
				if( w == q )
				{	// Negative integer argument
					return Double.PositiveInfinity;
				}

				z = q - w;
				if( z > 0.5 )
				{
					w += 1.0;
					z = w - q;
				}
				z = q * Math.Sin( Math.PI * z );
				if( z == 0.0 )
				{
					return Double.PositiveInfinity;
				}
				z = Math.Log(Math.PI) - Math.Log( z ) - p;
				return z;
			}
			else if( xx < 13.0 )
			{
				z = 1.0;
				while( xx >= 3.0 )
				{
					xx -= 1.0;
					z *= xx;
				}

				while( xx < 2.0 )
				{
					z /= xx;
					if (double.IsInfinity(z)) return z;
					xx += 1.0;
				}
				// Only the magnitude is logged, so negative arguments yield ln|Γ(xx)|; for xx = 5
				// the shift ends at xx = 2 with z = 24, returning ln 24.
				if( z < 0.0 )
				{
					z = -z;
				}
				if( xx == 2.0 )
				{
					return Math.Log(z);
				}
				xx -= 2.0;
				p = xx * Article.ToVendor(b, xx) / Article.ExecuteHandler(c, xx);
				return Math.Log(z) + p;
			}

			// From 13 up this is the Stirling series: above 1E8 only the leading terms, from 1000
			// a fixed three-term correction, and otherwise the polynomial a in 1/xx².
			q = ( xx - 0.5 ) * Math.Log(xx) - xx + Math.Log(Math.Sqrt(2*Math.PI));

			if (xx > 1.0E8) return q;
			p = 1/(xx*xx);

			if( xx >= 1000.0 )
			{
				q += (( 7.9365079365079365079365e-4 * p
						-2.7777777777777777777778e-3) *p
						+0.0833333333333333333333) / xx;
			}
			else
			{
				q += Article.ToVendor( a, p ) / xx;
			}
			return q;
		}

		internal override object Evaluate(TParsedTokenList client, TFormulaCellContext state, TRangeAggregator cancellationToken, TEvalState skip, TEvaluationId rows)
		{
			bool densityFunction;
			object oX = client.EvaluateNext(state, skip, rows);
			if (oX is TFlxFormulaErrorValue) return oX;
			if(!TParsedToken.UpdateSeats(oX, out densityFunction)) return TFlxFormulaErrorValue.ErrValue;
			
			// Arguments are read as flag, B, alpha, x; B and alpha must be positive and x
			// non-negative.
			double dB;
			object oB = client.EvaluateNext(state, skip, rows);
			if (oB is TFlxFormulaErrorValue) return oB;
			if(!TParsedToken.Whitespace(oB, out dB, state.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			if (dB <= 0) return TFlxFormulaErrorValue.ErrNum;

			double dAlfa;
			object oAlfa = client.EvaluateNext(state, skip, rows);
			if (oAlfa is TFlxFormulaErrorValue) return oAlfa;
			if(!TParsedToken.Whitespace(oAlfa, out dAlfa, state.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			if (dAlfa <= 0) return TFlxFormulaErrorValue.ErrNum;

			double dX;
			object oX2 = client.EvaluateNext(state, skip, rows);
			if (oX2 is TFlxFormulaErrorValue) return oX2;
			if(!TParsedToken.Whitespace(oX2, out dX, state.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
			if (dX < 0) return TFlxFormulaErrorValue.ErrNum;

			// A true flag returns CreateBuilder(alpha, x/B); false returns the density
			// x^(alpha-1)e^(-x/B)/(B^alpha Γ(alpha)). For alpha = 1, B = 2 and x = 2 these are
			// about 0.632 and 0.184; non-finite results give #NUM!.
			if (densityFunction)
			{
				double cProb = Schedule.CreateBuilder(dAlfa, dX/ dB);

				if (Double.IsInfinity(cProb) || Double.IsNaN(cProb)) 
					return TFlxFormulaErrorValue.ErrNum;

				return cProb;
			}

			double prob = Math.Pow(dX, dAlfa-1) * Math.Exp(-dX/dB)/ Math.Pow(dB, dAlfa)/ HasEvents(dAlfa);

			if (Double.IsInfinity(prob) || Double.IsNaN(prob)) return TFlxFormulaErrorValue.ErrNum;
			return  prob;
		}
	}
}
