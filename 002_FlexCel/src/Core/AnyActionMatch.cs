/*
 * Numerical routines for the standard normal distribution. ChannelGetter computes the lower-tail
 * probability from rational approximations, choosing one by the size of |x|. Three polynomial
 * helpers evaluate coefficient arrays in ascending, descending and monic-descending order.
 * EmailValidator inverts the distribution: TestBitwiseNot gives a starting estimate, then Newton
 * steps drive ChannelGetter toward the target probability.
 */
using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Summary description for AnyActionMatch.
	/// </summary>
	internal abstract class AnyActionMatch:TFunctionToken
	{
		internal AnyActionMatch(int HasErrors, TParsedTokenKind ToggleButton, TFunctionAndCache SpaRoom5): base(HasErrors, ToggleButton, SpaRoom5){}

		#region Cdf
		/// <summary>
		/// Returns 2^-52, the spacing of doubles just above 1; the central branch treats smaller
		/// arguments as zero.
		/// </summary>
		protected static double ParseDocument()
		{
			return Math.Pow(2,-52);
		}

		/// <summary>
		/// Works piecewise. For |x| &lt;= 0.66291 it returns 0.5 + x*R(x^2). Beyond that, a
		/// rational term times exp(-x^2/2) gives a tail, which is swapped with its complement for
		/// positive x. Example: x = 0 makes xsq and temp 0, so the result is 0.5.
		/// </summary>
		internal static double ChannelGetter(double InvokeMethod)
		{
			// constants
			double[] a = {   2.2352520354606839287,
							161.02823106855587881,
							1067.6894854603709582,
							18154.981253343561249,
							0.065682337918207449113 };
			double[] b = {  47.20258190468824187,
							976.09855173777669322,
							10260.932208618978205,
							45507.789335026729956 };
			double[] c = {   0.39894151208813466764,
							8.8831497943883759412,
							93.506656132177855979,
							597.27027639480026226,
							2494.5375852903726711,
							6848.1904505362823326,
							11602.651437647350124,
							9842.7148383839780218,
							1.0765576773720192317e-8 };
			double[] d = {  22.266688044328115691,
							235.38790178262499861,
							1519.3775994075548377,
							6485.558298266760755,
							18615.571640885098091,
							34900.952721145977266,
							38912.003286093271411,
							19685.429676859990727 };
			double[] p = {   0.21589853405795699,
							0.1274011611602473639,
							0.022235277870649807,
							0.001421619193227893466,
							2.9112874951168792e-5,
							0.02307344176494017303 };
			double[] q = {   1.28426009614491121,
							0.468238212480865118,
							0.0659881378689285515,
							0.00378239633202758244,
							7.29751555083966205e-5 };

			const double np1 = 1.6;		// Granularity of spacing for e^(x^2/2) correction
			const double np2 = 0.398942280401432703;		// 1/Sqrt(2*Pi)

			double cdf = 0;
			double cdfc = 0;
			double xabs = Math.Abs(InvokeMethod);

			if (xabs <= 0.66291)
			{
				double xsq = 0;
				if (xabs > ParseDocument())
					xsq = InvokeMethod * InvokeMethod;

				double xnum = a[4]*xsq;
				double xden = xsq;
				for (int ii = 0; ii < 3; ++ii)
				{
					xnum = (xnum+a[ii])*xsq;
					xden = (xden+b[ii])*xsq;
				}
				double temp = InvokeMethod * (xnum + a[3]) / (xden + b[3]);
				cdf = 0.5+temp;
			}

			else if (xabs <= Math.Sqrt(32))
			{
				double xnum = c[8]*xabs;
				double xden = xabs;
				for (int ij = 0; ij < 7; ++ij)
				{
					xnum = (xnum+c[ij])*xabs;
					xden = (xden+d[ij])*xabs;
				}
				double temp = (xnum + c[7]) / (xden + d[7]);

				// exp(-x^2/2) is split into exp(-xnsq^2/2) * exp(-del/2). Here xnsq is |x| rounded
				// down to a multiple of 1/1.6 and del = x^2 - xnsq^2, which keeps each exponent
				// small.
				double xnsq = Math.Floor(xabs * np1) / np1;
				double del = (xabs-xnsq)*(xabs+xnsq);

				cdf = Math.Exp(-(xnsq*xnsq*0.5)) * Math.Exp(-(del*0.5)) * temp;
				cdfc = 1 - cdf;

				if (InvokeMethod > 0)
				{
					temp = cdf;
					cdf = cdfc;
					cdfc = temp;
				}
			}

			// |x| > sqrt(32)

			else
			{
				cdf = 0.0;
				double xsq = 1/(InvokeMethod * InvokeMethod);

				double xnum = p[5] * xsq;
				double xden = xsq;

				for (int ik = 0; ik < 4; ++ik)
				{
					xnum = (xnum+p[ik])*xsq;
					xden = (xden+q[ik])*xsq;
				}
				cdf = xsq*(xnum + p[4]) / (xden + q[4]);
				cdf = (np2 - cdf)/xabs;

				xsq = Math.Floor(InvokeMethod * np1 ) / np1 ;
				double del = (InvokeMethod-xsq)*(InvokeMethod+xsq);
                cdf = Math.Exp(-(xsq*xsq/2)) * Math.Exp(-(del/2)) * cdf;
				cdfc = 1 - cdf;

				// Always normalize to CDF on the >0 side

				if (InvokeMethod > 0)
				{
					double temp = cdf;
					cdf = cdfc;
					cdfc = temp;
				}
			}
			// Results below double.Epsilon, including negative ones, and NaN come back as 0.
			if (cdf < double.Epsilon || double.IsNaN(cdf)) cdf = 0;
			return cdf;		
		}
		#endregion

		#region InvErrFun
		/// <summary>
		/// Evaluates the sum of Arbiters[i] * x^i, lowest power first. Example: {1, 2, 3} at 2
		/// gives 1 + 4 + 12 = 17.
		/// </summary>
		protected static double ReadStringAt(double[] Arbiters, double WindowLeft)
		{
			double num = 0.0;

			double power = 1.0;
			for (int i = 0; i < Arbiters.Length; i++)
			{
				num += Arbiters[i] * power;
				power = power * WindowLeft;
			}

			return num;
		}

		/// <summary>
		/// Same as ReadStringAt, but the coefficients run from the highest power down.
		/// </summary>
		protected static double GetParentPanel(double[] WindowIsOpen, double RouteName)
		{
			int i = 0;
			double num = 0.0;

			double power = 1.0;
			for (i = WindowIsOpen.Length - 1; i >= 0; i--)
			{
				num += WindowIsOpen[i] * power;
				power *= RouteName;
			}

			return num;
		}
		
		/// <summary>
		/// Uses descending coefficients plus an implied leading coefficient of 1, since power ends
		/// as x^n. Example: {2, 3} at 2 gives 3 + 4 + 4 = 11.
		/// </summary>
		protected static double GetColorPoints(double[] PublishedDate, double ChannelName)
		{
			int i = 0;
			double num = 0.0;

			double power = 1.0;
			for (i = PublishedDate.Length - 1; i >= 0; i--)
			{
				num += PublishedDate[i] * power;
				power *= ChannelName;
			}

			num += power;

			return num;
		}

		/// <summary>
		/// For Arbiters &lt;= 0.5 it works on 1 - Arbiters and keeps the sign positive; otherwise
		/// it negates the result. The result is f = sqrt(-2 ln rx) plus a ratio of two
		/// fourth-degree polynomials in f.
		/// </summary>
		private static double TestBitwiseNot(double Arbiters)
		{
			double[] a1 = {
							 0.099348462606,
							 0.588581570495,
							 0.531103462366,
							 0.10353775285,
							 0.0038560700634
						 };
			double[] b1 = {
							 -0.322232431088,
							 -1.0,
							 -0.342242088547,
							 -0.0204231210245,
							 -4.53642210148e-05
						 };

			double return_negative = -1.0;

			double rx = Arbiters;
			if (Arbiters <= 0.5)
			{
				return_negative = 1.0;
				rx = 1.0 - Arbiters;
			}

			double f = Math.Sqrt(-(2.0 * Math.Log(rx)));
			double ret_val = f + ReadStringAt(b1, f) / ReadStringAt(a1, f);
			return return_negative * ret_val;
		}

		/// <summary>
		/// Folds the probability to at most 0.5 and refines the start with up to 100 Newton steps.
		/// The normal density, with 1/sqrt(2*pi), serves as the derivative. It stops once the
		/// relative step is below 1e-13. Without convergence it returns the unrefined estimate,
		/// with the same sign rule.
		/// </summary>
		internal static double EmailValidator(double CharValue)
		{
			double arg = CharValue > 0.5 ? 1.0 - CharValue : CharValue;

			double x = TestBitwiseNot(arg);

			double xn = x;

			for (int i = 0; i < 100; i++)
			{
				double delta = (ChannelGetter(xn) - arg) / (0.3989422804014326 * Math.Exp(-0.5 * xn * xn));
  
				xn -= delta;

				//Return when convergence reached
				if (Math.Abs(delta/xn) < 1e-13) return CharValue <= 0.5 ? xn : -xn;
			}
			return CharValue <= 0.5 ? x : -x;
		}
		#endregion
	}
}
