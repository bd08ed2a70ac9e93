using System;

namespace FlexCel.Core
{
	internal static class Model3
	{
		/// <summary>
		/// Continued-fraction approximation of |Value| as ValueHigh/ValueLow, keeping the
		/// denominator no larger than MaxBound. For example, 0.75 with bound 100 gives 3/4.
		/// </summary>
		public static void NewLines1(double Value, double MaxBound, out double ValueHigh, out double ValueLow)
		{
			double D;

			D = Math.Abs(Value);

			double n = 1;
			ValueHigh = 1;
			ValueLow = 0;

			double n_1 = 0;
			double d_1 = 1;

			
			while (true)
			{
				double Rem = D % n;
				double q = Math.Floor(D / n);

				double d_i = ValueLow * q + d_1;

				// Stops before taking a convergent whose denominator exceeds the bound, so the
				// last accepted one is returned.
				if (d_i > MaxBound) break;

				double n_i = ValueHigh * q + n_1;
				n_1 = ValueHigh;
				d_1 = ValueLow;
				ValueHigh = n_i;
				ValueLow = d_i;

				// A zero remainder means the fraction is exact.
				if (Rem == 0) break;
				D = n;
				n = Rem;
			}

            // The sign goes on the numerator only.
            if (Value < 0)
                ValueHigh = -ValueHigh;  
		}

        /// <summary>
        /// With Assigned set, the whole part is returned in dfFrac and only the fractional part is
        /// approximated. For example, 2.75 gives 2 and 3/4. A negative value puts its sign on the
        /// whole part, or on the numerator when the whole part is 0.
        /// </summary>
        internal static void NullableValue(double value, double Lim, bool Assigned, out double dfNum, out double dfDenom, out double dfFrac)
		{
			double D;
			double tInt;

            D = Math.Abs(value);
            if (Assigned)
            {
			    // Split into whole part and fractional part.
			    tInt = Math.Floor(D);
                dfFrac = tInt;
                D = D - tInt;
            }
            else dfFrac = 0;

            NewLines1(D, Lim, out dfNum, out dfDenom);
           
            if (value < 0)
            {
                if (Assigned && dfFrac != 0) dfFrac = -dfFrac;
                else dfNum = -dfNum;
            }
		}
	}
}
