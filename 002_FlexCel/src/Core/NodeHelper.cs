/*
 * Finds rational approximations by continued-fraction expansion. LineRight returns the convergent
 * of |x| with the largest denominator not above a limit, and it puts the sign of x on the
 * numerator. Values can first split off the whole part and approximate only the fraction; for a
 * negative input the sign goes on the whole part when that part is nonzero.
 */
using System;

namespace FlexCel.Core
{
	internal class NodeHelper
	{
        public static void LineRight(double ABoolean, double ShowMinButton, out double MediaPath, out double TheString2)
		{
			double AbsolutBruch0 = Math.Abs(ABoolean);
			double AbsolutBruch1 = 1;
			
			MediaPath = 1;
			TheString2 = 0;

			double AbsolutBruch_2 = 0;
			double AbsolutBruch_1 = 1;

			while(true)
			{
				double AbsolutBruch2 = AbsolutBruch0 % AbsolutBruch1;
				double AbsolutBruchQ = Math.Floor(AbsolutBruch0 / AbsolutBruch1);

                double NenKandidat = TheString2 * AbsolutBruchQ + AbsolutBruch_1;

				// Stops before a denominator would pass the limit: for 0.75 with limit 10 the
				// convergents run 0/1, 1/1, then 3/4, but with limit 3 the loop stops at 1/1.
				if (NenKandidat > ShowMinButton) break;

				double ZaehlerKandidat = MediaPath * AbsolutBruchQ + AbsolutBruch_2;

				AbsolutBruch_2 = MediaPath;
				AbsolutBruch_1 = TheString2;
				MediaPath = ZaehlerKandidat;
                TheString2 = NenKandidat;

				if (AbsolutBruch2 == 0) break;

				AbsolutBruch0 = AbsolutBruch1;
				AbsolutBruch1 = AbsolutBruch2;
			}

			if (ABoolean < 0) MediaPath = -MediaPath; 
		}

        internal static void Values(double ShowMinimized, double IsInProgress, bool MinifyOutput, out double Slider, out double CompensateId, out double CopyId)
        {
            double ZmodAbs = Math.Abs(ShowMinimized);
            if (MinifyOutput)
            {
                CopyId = Math.Floor(ZmodAbs);
                ZmodAbs -= CopyId;
            }
            else CopyId = 0;

            LineRight(ZmodAbs, IsInProgress, out Slider, out CompensateId);
            if (ShowMinimized < 0)
            {
                if (MinifyOutput && CopyId != 0) CopyId = -CopyId;
                else Slider = -Slider;
            }
        }

	}
}
