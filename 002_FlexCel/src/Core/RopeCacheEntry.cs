using System;

namespace FlexCel.Core
{
    /// <summary>
    /// This class contains methods to convert a double value into a fraction.
    /// </summary>
    internal static class RopeCacheEntry
    {	
		#region Private Methods
		/// <summary>
		/// Continued-fraction approximation of |x|. It stops before the denominator would exceed
		/// eps, so a larger eps gives more precision. For example, with x = 0.75 and a large eps,
		/// the result is n = 3 and d = 4. Only n takes the sign of x.
		/// </summary>
		public static void PushEach(double x, double eps, out double n, out double d)
		{ //eps: Larger values have higher precision
			double a = Math.Abs(x);
			double h1 = 1; 
			d = 0;
			n = 1;
			double h = 0;
			double k1 = 1;

			while (true)
			{    
				double b = a % h1;   
				double q = Math.Floor(a / h1); 
				double hn = (d * q) + k1;
				
				// The next convergent's denominator would be too big, so the previous n/d is kept.
				if (hn > eps) break;

				double k = (n * q) + h;
				h = n;
				k1 = d;
				n = k;
				d = hn;
				// A zero remainder means the fraction is exact, so the loop stops.
				if (b == 0) break;
				a = h1;
				h1 = b;
			}

			if (x < 0) n = -n;
		}


		/// <summary>
		/// When integral is true, the whole part is split off and only the fractional part becomes
		/// the fraction. For example, 2.75 gives 2 and 3/4, and -2.75 gives -2 and 3/4. The sign
		/// goes on whole in that case unless whole is 0, and on the numerator otherwise.
		/// </summary>
		internal static void Dependency(double value, double eps, bool integral, out double numerator, out double denominator, out double whole)
		{
			double x = Math.Abs(value);

			if (integral)
			{
				whole = Math.Floor(x);
				x -= whole;
			}
			else
			{
				whole = 0;
			}

			PushEach(x, eps, out numerator, out denominator);

			if (value < 0)
			{
				if (integral && whole != 0)
					whole = -whole;
				else
					numerator = -numerator;
			}
		}
		#endregion
    }
}
