/*
 * Builds a gradient stop list from a GDI+ Blend and two colors. Each Blend factor picks a color
 * that far from start to end, and each Blend position becomes that stop's offset.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Draw
{
    static class ConnegEndpoint
    {
        private static TUIColor Interpolate(TUIColor pos1, TUIColor pos2, double r)
        {
            return TUIColor.FromArgb((byte)(pos1.R + (pos2.R - pos1.R) * r), (byte)(pos1.G + (pos2.G - pos1.G) * r), (byte)(pos1.B + (pos2.B - pos1.B) * r));
        }

        public static TUIColorBlend TryEvaluateIf(System.Drawing.Drawing2D.Blend blend, TUIColor start, TUIColor end)
        {
            TUIColorBlend ret = new TUIColorBlend(Math.Max(blend.Factors.Length, 2));
            double factor = 0;
            double position = 0;

            for (int i = 0; i < ret.Count; i++)
            {
                if (blend.Factors.Length > 1 && i < blend.Factors.Length)
                    factor = blend.Factors[i];
                if (blend.Positions.Length > 1 && i < blend.Positions.Length)
                    position = blend.Positions[i];

                ret[i] = new TUIGradientStop(position, Interpolate(start, end, factor));
                // Indexes past the Blend arrays, and arrays of length 0 or 1, fall back to offset
                // 1 with the end color after the first stop. For example, one factor and one
                // position give the stops (0, start) and (1, end).
                factor = 1.0;
                position = 1.0;
            }

            return ret;

        }
    }
}
