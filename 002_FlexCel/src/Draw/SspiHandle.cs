using System;
using System.Drawing.Drawing2D;
using FlexCel.Core;

#if (MONOTOUCH)
#endif

namespace FlexCel.Draw
{
    internal static class SspiHandle
    {

        private static TUIColor Interpolate(TUIColor Values4, TUIColor StringProperty, double OldNode)
        {
            return TUIColor.FromArgb(
                (byte)(Values4.A + (StringProperty.A - Values4.A) * OldNode),
                (byte)(Values4.R + (StringProperty.R - Values4.R) * OldNode),
                (byte)(Values4.G + (StringProperty.G - Values4.G) * OldNode),
                (byte)(Values4.B + (StringProperty.B - Values4.B) * OldNode));

        }

        public static TUIColorBlend AssignSeats(Blend WhenEmpty, TUIColor Projects, TUIColor BackgroundFill)
        {
            TUIColorBlend Result = new TUIColorBlend(Math.Max(WhenEmpty.Factors.Length, 2));
            double Fac = 0;
            double Pos = 0;
            for (int i = 0; i < Result.Count; i++)
            {
                if (WhenEmpty.Factors.Length > 1 && i < WhenEmpty.Factors.Length) Fac = WhenEmpty.Factors[i];
                if (WhenEmpty.Positions.Length > 1 && i < WhenEmpty.Positions.Length) Pos = WhenEmpty.Positions[i];

                Result[i] = new TUIGradientStop(Pos, Interpolate(Projects, BackgroundFill, Fac));
                Fac = 1;
                Pos = 1;

            }
            return Result;
        }
    }
}
