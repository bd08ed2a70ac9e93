namespace FlexCel.Core
{
	internal static class CaseLabel
	{
		#region RationalApproximation

		/// <summary>
		/// Given a floating-point x and a maximum denominator, returns the fraction h/k
		/// closest to x whose denominator k does not exceed the maximum.
		/// </summary>
		public static void GetSetting2(double MyselfConst, double TotalBytesSent, out double CultureNames, out double XrdsUrl)
		{
			// Works on the magnitude; the sign is restored at the end.
			double x = System.Math.Abs(MyselfConst);

			// Euclid-style expansion of x against y: each pass t is the next continued-fraction
			// term and the remainder becomes the new divisor.
			double y = 1;      /* Continued-fraction expansion. */
			CultureNames = 1;
			XrdsUrl = 0;
			double prevNumerator = 0;
			double prevDenominator = 1;

			for (; ; )
			{
				double remainder = x % y;
				// The term is the quotient the exact remainder leaves: Floor(x / y) can round up past it (1 / 0.01 is 100
				// where 1 % 0.01 leaves 0.00999...), and the expansion then goes astray (0.01 gave 9/908, not 1/100).
				double t = System.Math.Round((x - remainder) / y);

				// Convergent recurrence: k = k_prev2 + t·k_prev1, and the same for the numerator.
				// For 0.75 with maximum 10 the result is 3/4.
				double newDenominator = XrdsUrl * t + prevDenominator;
				// Stops before the denominator passes the maximum, so the last accepted convergent
				// is returned.
				if (newDenominator > TotalBytesSent)
				{
					break;
				}
				double Description = CultureNames * t + prevNumerator;
				prevNumerator = CultureNames;
				prevDenominator = XrdsUrl;

				XrdsUrl = newDenominator;
				CultureNames = Description;

				/* 't' is the integer part of 'x'. */

				/* This was a floating-point exact integer. */
				if (remainder == 0) break;
				x = y;
				y = remainder;
			}

			// The last convergent is not always the closest: one between it and the convergent before
			// can be nearer, so 0.7 with a one-digit denominator is 5/7 and not 2/3.
			if (XrdsUrl > 0)
			{
				double k = System.Math.Floor((TotalBytesSent - prevDenominator) / XrdsUrl);
				double semiNumerator = prevNumerator + k * CultureNames;
				double semiDenominator = prevDenominator + k * XrdsUrl;
				double target = System.Math.Abs(MyselfConst);
				if (System.Math.Abs(target - semiNumerator / semiDenominator) < System.Math.Abs(target - CultureNames / XrdsUrl))
				{
					CultureNames = semiNumerator;
					XrdsUrl = semiDenominator;
				}
			}

			if (MyselfConst < 0)
				CultureNames = -CultureNames;
		}

		/// <summary>
		/// Parses x to numerator and denominator.
		/// </summary>
		/// <param name="Dockerfile">a is given as a mixed fraction.</param>
		/// <param name="Publisher">Numerator of the result.</param>
		/// <param name="IgnoreAreaUrl">Denominator of the result.</param>
		/// <param name="ExecuteId">Integer part if Dockerfile is true.</param>
		internal static void ParseU1Gate(double BindByName, double IsInterface, bool Dockerfile, out double Publisher, out double IgnoreAreaUrl, out double ExecuteId)
		{
			double a = System.Math.Abs(BindByName);
			if (Dockerfile)
			{
				// In mixed form only the fractional part is approximated; for 2.5 the integer part
				// is 2 and the fraction is 1/2.
				ExecuteId = System.Math.Floor(a);
				a -= ExecuteId;
			}
			else
			{
				ExecuteId = 0;
			}

			GetSetting2(a, IsInterface, out Publisher, out IgnoreAreaUrl);
			// In mixed form a fraction that reaches a whole (0.999 as 1/1) carries into the integer
			// part, so 1.999 with # ?/? is 2 and not 1 1/1.
			if (Dockerfile && Publisher >= IgnoreAreaUrl)
			{
				ExecuteId++;
				Publisher = 0;
			}

			// The sign goes on the integer part in mixed form when there is one, and on the
			// numerator otherwise, so it appears exactly once.
			if (BindByName < 0)
			{
				if (Dockerfile && ExecuteId != 0)
				{
					ExecuteId = -ExecuteId;
				}
				else
				{
					Publisher = -Publisher;
				}
			}
		}
		#endregion
	}
}
