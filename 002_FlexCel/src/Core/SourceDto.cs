using System;

namespace FlexCel.Core
{
	#pragma warning disable 1591

	#region UnicodeCalculation Class
	/// <summary>
	/// Calculates the continued fraction convergent correspondent to a floating point value.
	/// </summary>
	internal static class SourceDto
	{
        /// <summary>
        /// Best rational approximation by continued fractions, stopping before the denominator
        /// exceeds the maximum. For example, 0.75 with a maximum of 9 gives 3/4. The sign is
        /// applied to the numerator at the end.
        /// </summary>
        public static void FindWord3(double AreEqual, double IsModified, out double ActiveUnit, out double AfterEffective)
        {
            double inModelX = Math.Abs(AreEqual);

            double cur_b = 1;
            ActiveUnit = 1;
            AfterEffective = 0;
            double old_b = 0, old_a1 = 1;
            double max_b = IsModified;
            // The loop ends on an exact remainder of zero or when the next convergent would exceed
            // the limit. Float remainders may take several steps.
            while (true)
            {
                double q = inModelX%cur_b;
                double a = Math.Floor(inModelX / cur_b);
                double a1 = AfterEffective * a + old_a1;
                if (a1 > max_b) break;

                double a0 = ActiveUnit * a + old_b;
                old_b = ActiveUnit; old_a1 = AfterEffective;
                ActiveUnit = a0; AfterEffective = a1;
                if (q == 0) break;
                inModelX = cur_b; cur_b = q;
            }

            if (AreEqual < 0)
                ActiveUnit = -ActiveUnit;
        }

        /// <summary>
        /// Calculates the continued fraction convergent correspondent to a floating point value,
        /// keeping the denominator not bigger than max_b. When DoRTBootstrap is true, the int part
        /// is subtracted first and returned in HIntToolBar.
        /// </summary>
        internal static void AppRelative(double dateTimeInDays, double max_b, bool DoRTBootstrap, out double CycOffs, out double output, out double HIntToolBar)
        {
            double inModelX = Math.Abs(dateTimeInDays);

            // With the whole part split off, only the fraction is approximated. For example, 2.75
            // with a maximum of 9 gives 2 and 3/4.
            if (DoRTBootstrap)
            {
                HIntToolBar = Math.Floor(inModelX);
                inModelX -= HIntToolBar;
            }
            else
                HIntToolBar = 0;
            FindWord3(inModelX, max_b, out CycOffs, out output);

            // For negative values the sign goes on the whole part if there is one, otherwise on
            // the numerator.
            if (dateTimeInDays < 0)
            {
                if (DoRTBootstrap && HIntToolBar != 0)
                    HIntToolBar = -HIntToolBar;
                else
                    CycOffs = -CycOffs;
            }
        }
    }
	#endregion UnicodeCalculation Class

	#pragma warning restore 1591
}
